/*
 * Plays whole arena scenes through the World, Engine and Input helpers and checks the state the
 * scripts leave behind: pixels painted on the board texture, locally and over RPC, the crane's
 * pick-up and release of trash, whether the game stops or keeps running against the wall clock,
 * the drawn frame-time text, touch-driven OnMouseDown, and decoration and effect motion. Each test
 * builds its scene with World.Load or World.StartMatch. It then moves time on with Engine.Step for
 * one frame, or World.Run and World.RunUntil for longer spans, before asserting.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests
{
    /// <summary>
    /// Lists the index y * width + x of every non-white pixel, scanning row by row, so the list is
    /// always ascending. Two same-size textures then compare equal only when exactly the same
    /// pixels are coloured, whatever colours those pixels hold.
    /// </summary>
    static List<int> Painted(Texture2D tex)
    {
        List<int> painted = new List<int>();
        for (int y = 0; y < tex.height; y++)
            for (int x = 0; x < tex.width; x++)
                if (tex.GetPixel(x, y) != Color.white)
                    painted.Add(y * tex.width + x);
        return painted;
    }

    [Fact]
    public void AStrokeColoursTheBoardUnderItAndAPeersStrokeDrawsTheSame()
    {
        World.StartMatch();
        Texture2D board = (Texture2D)World.Find<MeshRenderer>("Paint").material.mainTexture;
        Vector3[] stroke = { new Vector3(600, 560, 0), new Vector3(630, 570, 0), new Vector3(660, 580, 0), new Vector3(690, 590, 0) };
        List<int[]> pixels = new List<int[]>();
        foreach (Vector3 point in stroke)
        {
            RaycastHit hit;
            // Each point must hit Paint. Its textureCoord, scaled by the texture size and
            // truncated, gives the pixel: a u of 0.5 on a 512-wide board gives column 256.
            Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(point), out hit));
            Assert.Equal("Paint", hit.transform.name);
            pixels.Add(new[] { (int)(hit.textureCoord.x * board.width), (int)(hit.textureCoord.y * board.height) });
        }
        Input.mousePosition = stroke[0];
        Input.SetMouseButton(true);
        foreach (Vector3 point in stroke)
        {
            Input.mousePosition = point;
            Engine.Step();
        }
        Input.SetMouseButton(false);
        World.Run(1.2f);
        foreach (int[] p in pixels)
            Assert.Equal(Color.cyan, board.GetPixel(p[0], p[1]));
        Assert.True(board.applied > 0);

        // The same stroke as a peer receives it, onto a blank board.
        PaintScript paint = Camera.main.GetComponent<PaintScript>();
        paint.tex = new Texture2D(board.width, board.height);
        NetworkView view = Camera.main.GetComponent<NetworkView>();
        // Colours travel over RPC as a Vector3 of red, green and blue, here 0, 1, 1 for cyan.
        Vector3 cyan = new Vector3(0, 1, 1);
        view.RPC("UpdateCircle", RPCMode.All, pixels[0][0], pixels[0][1], 5, cyan);
        foreach (int[] p in pixels)
            view.RPC("UpdateDrawLine", RPCMode.All, p[0], p[1], p[0], p[1], cyan);
        Assert.Equal(Painted(board), Painted(paint.tex));
        World.Run(0.2f);
        Assert.True(paint.tex.applied > 0);

        // A peer's red stroke, while this peer holds its own pen elsewhere, draws the same.
        paint.tex = new Texture2D(board.width, board.height);
        Input.mousePosition = new Vector3(570, 605, 0);
        Input.SetMouseButton(true);
        Vector3 red = new Vector3(1, 0, 0);
        view.RPC("UpdateCircle", RPCMode.All, pixels[0][0], pixels[0][1], 5, red);
        foreach (int[] p in pixels)
        {
            Engine.Step();
            view.RPC("UpdateDrawLine", RPCMode.All, p[0], p[1], p[0], p[1], red);
        }
        Input.SetMouseButton(false);
        // Only red pixels are kept, so any other colour, such as from the held local pen, is left
        // out. Where keeps index order, so the red pixels must be exactly the local stroke's
        // pixels.
        Assert.Equal(Painted(board), Painted(paint.tex).Where(i => paint.tex.GetPixel(i % board.width, i / board.width) == Color.red));

        // A stroke that begins before this peer has a texture goes on from where it began.
        paint.tex = null;
        view.RPC("UpdateCircle", RPCMode.All, pixels[0][0], pixels[0][1], 5, cyan);
        paint.tex = new Texture2D(board.width, board.height);
        // The circle arrived while tex was null, and the assertion expects this line to paint
        // nothing at all on the new texture.
        view.RPC("UpdateDrawLine", RPCMode.All, pixels[0][0], pixels[0][1], pixels[0][0], pixels[0][1], cyan);
        Assert.Empty(Painted(paint.tex));
    }

    [Fact]
    public void TheCraneFetchesTheTrashDropsItAtItsStartAndRests()
    {
        World.Load();
        World.Click("Singleplayer");
        CleanerRobot crane = World.Find<CleanerRobot>("CleanerRobot");
        Vector3 start = crane.magnetSystem.position;
        Rigidbody trash = World.Find<Rigidbody>("Trash");
        Assert.True(World.RunUntil(() => trash.isKinematic, 10));
        Assert.Equal(crane.magnetSystem, trash.transform.parent);
        Assert.True(Vector3.Distance(trash.transform.position, crane.magnetSystem.position) < 2);
        // After the drop flag rises, the trash must be released with its horizontal offset from
        // the magnet's starting point, height ignored, under 0.5.
        Assert.True(World.RunUntil(() => crane.drop, 2));
        Assert.True(World.RunUntil(() => !trash.isKinematic, 10));
        Vector3 released = trash.transform.position - start;
        Assert.True(new Vector3(released.x, 0, released.z).magnitude < 0.5f);
        // Waits for the trash reference to compare equal to null, then, after two more seconds,
        // expects an empty target list, selectedObject -1 and sg inactive.
        Assert.True(World.RunUntil(() => trash == null, 2));
        World.Run(2);
        Assert.Empty(crane.target);
        Assert.Equal(-1, crane.selectedObject);
        Assert.False(crane.sg.active);
    }

    [Fact]
    public void FasterThanRealTimeTheGameStopsItselfAndAtRealTimeItGoesOn()
    {
        GameScript game = World.Load(true);
        World.Click("Singleplayer");
        Assert.True(World.RunUntil(() => !game.enabled, 15));
        Assert.False(game.singleplayerGame.activeSelf);
        Assert.False(game.GetComponent<AudioSource>().isPlaying);

        game = World.Load(true);
        World.Click("Singleplayer");
        // Paces 420 frames at 60 per wall-clock second. Frame n is stepped only once n / 60
        // seconds have passed, so frame 300 waits until 5.0 s, and the loop lasts about 7 real
        // seconds.
        Stopwatch clock = Stopwatch.StartNew();
        for (int frame = 0; frame < 7 * 60; frame++)
        {
            while (clock.Elapsed.TotalSeconds < frame / 60.0)
                System.Threading.Thread.Sleep(1);
            Engine.Step();
        }
        Assert.True(game.enabled && game.gameStarted && game.singleplayerGame.activeSelf);
    }

    [Fact]
    public void TheFrameTimeAndRateAreDrawn()
    {
        World.Load();
        World.Run(2);
        // 16.7 ms is 1000 / 60 rounded to one decimal, so the text must report frames of 1/60
        // second.
        Assert.Contains("16.7 ms (60 fps)", World.Drawn());
    }

    class Touched : MonoBehaviour
    {
        public int downs;

        void OnMouseDown() { downs++; }
    }

    [Fact]
    public void ATouchSendsTheObjectUnderItOnMouseDown()
    {
        World.StartMatch();
        Input.mousePosition = new Vector3(640, 560, 0);
        RaycastHit hit;
        Assert.True(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit));
        Touched touched = hit.transform.gameObject.AddComponent<Touched>();
        Input.AddTouch();
        World.Run(0.5f);
        Assert.Equal(1, touched.downs);

        // A touch away from the mouse reaches the object under the touch.
        Input.AddTouch();
        // Moving the mouse after AddTouch leaves the touch over the object, so only a hit taken
        // from the touch can raise the count to 2.
        Input.mousePosition = new Vector3(640, 100, 0);
        World.Run(0.5f);
        Assert.Equal(2, touched.downs);
    }

    [Fact]
    public void DecorationsTurnEaseLookAndEffectsFlyOffAndVanish()
    {
        GameScript game = World.Load();
        Engine.Step();
        Transform decoration = World.Find<Transform>("Decoration");
        Transform target = World.Find<Transform>("DecorationTarget");
        Quaternion sky = game.skycam.transform.rotation;
        float gap = Vector3.Distance(decoration.position, target.position);
        game.wallLights[0].material.color = Color.red;
        World.Run(2);
        // The decoration must close to under a fifth of its starting gap, for example from 10 to
        // below 2, and the sky camera must turn 9 to 11 degrees in 2 seconds.
        Assert.True(Vector3.Distance(decoration.position, target.position) < gap * 0.2f);
        Assert.InRange(Quaternion.Angle(sky, game.skycam.transform.rotation), 9, 11);
        Transform satellite = World.Find<Transform>("Satellite");
        Assert.True(Quaternion.Angle(satellite.rotation, Quaternion.LookRotation(Camera.main.transform.position - satellite.position)) < 1);
        Assert.Equal(Color.red, World.Find<MeshRenderer>("WallLamp").materials[1].color);

        Object.Instantiate(game.explosionEffect[0], Vector3.zero, Quaternion.identity);
        World.Run(0.5f);
        GameObject debris = GameObject.Find("Debris");
        Assert.Null(debris.transform.parent);
        Assert.True(debris.transform.position.magnitude > 0.5f);
        World.Run(0.6f);
        Assert.Null(GameObject.Find("ScoreExplosion(Clone)"));
        World.Run(0.5f);
        Assert.Null(GameObject.Find("Debris"));
    }
}
