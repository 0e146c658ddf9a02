/*
 * Plays singleplayer matches and checks the countdown sounds, scoring, paddle keys, enemy shots,
 * the spawner timers, the game-over effects, score saving and the camera ease. StartMatch, Lose
 * and the frame helpers set up each case, then time is advanced before asserting. Objects made at
 * run time are found by the engine's (Clone) suffix.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SinglePlayerTests
{
    [Fact]
    public void TheCountdownPlaysItsSoundsThenTheBallScoresOffThePaddle()
    {
        GameScript game = World.Load();
        World.Click("Singleplayer");
        AudioSource music = game.GetComponent<AudioSource>();
        // The countdown must reach "3" with music playing within 2 seconds, and then step to its
        // count1 clip.
        Assert.True(World.RunUntil(() => game.calculationText1.text == "3" && music.isPlaying, 2));
        Assert.Equal("count3", music.clip.name);
        Assert.True(World.RunUntil(() => music.clip.name == "count1", 3));
        Assert.True(World.RunUntil(() => GameObject.Find("Ball(Clone)") != null, 2));
        Player player = World.Find<Player>("Player");
        Assert.True(World.RunUntil(() => game.scoreMesh.text == "1", 10));
        Assert.False(World.Find<Ball>("Ball(Clone)").positive);
        // The score mesh must still be enlarged past 1.4 when the score reads 1.
        Assert.True(game.scoreMesh.transform.localScale.x > 1.4f);
        Assert.InRange(World.Find<GoalScript>("Goal").l.intensity, 3, 4);
        Assert.True(World.Find<Spacestation>("Spacestation").cFloat[0] > 0);
        Assert.Single(player.balls);
    }

    [Fact]
    public void ThePaddleMovesShootsAndPushesOnItsKeys()
    {
        World.StartMatch();
        Player player = World.Find<Player>("Player");
        Input.SetKey(KeyCode.RightArrow, true);
        World.Run(0.3f);
        Input.SetKey(KeyCode.RightArrow, false);
        Assert.True(player.transform.position.x > 0.3f);

        World.Tap(KeyCode.DownArrow);
        // Ranges leave a small margin above 85 after the shot and 55 after the push.
        Assert.InRange(player.energy, 85, 85.2f);
        Assert.NotNull(GameObject.Find("PlayerShot(Clone)"));
        World.Tap(KeyCode.UpArrow);
        Assert.InRange(player.energy, 55, 55.3f);
        Assert.Equal("Push", player.pushTrigger.tag);
        World.Run(0.4f);
        Assert.Equal("Untagged", player.pushTrigger.tag);
    }

    /// <summary>
    /// Fires the first obj3 enemy's projectile from 2.5 units ahead in z, turned -90 degrees about
    /// x. A push is tapped first when asked for.
    /// </summary>
    static void Shoot(Player target, bool push)
    {
        EnemyScript enemy = World.Find<ObjectSpawner>("ObjectSpawner").obj3[0].GetComponent<EnemyScript>();
        Vector3 at = target.transform.position + new Vector3(0, 0, 2.5f);
        if (push)
            World.Tap(KeyCode.UpArrow);
        Object.Instantiate(enemy.projectile, at, Quaternion.Euler(-90, 0, 0));
        World.Run(0.5f);
    }

    [Fact]
    public void AnEnemyShotCostsHealthUnlessAPushBlocksIt()
    {
        World.StartMatch();
        Player player = World.Find<Player>("Player");
        Shoot(player, true);
        Assert.Equal(100, player.health);
        Shoot(player, false);
        // An unblocked shot costs 4.935 health, compared to three decimals.
        Assert.Equal(100 - 4.935f, player.health, 3);
    }

    [Fact]
    public void EnemiesFallLandAimAndShootAndAShotEnemyScores()
    {
        GameScript game = World.StartMatch();
        Player player = World.Find<Player>("Player");
        ObjectSpawner spawner = World.Find<ObjectSpawner>("ObjectSpawner");
        // The ball is removed so that only the enemy and its shots act on the player.
        Object.Destroy(GameObject.Find("Ball(Clone)"));
        GameObject enemy = (GameObject)Object.Instantiate(spawner.obj3[0], new Vector3(0, 4, -1), Quaternion.identity);
        Rigidbody body = enemy.GetComponent<Rigidbody>();
        // Dropped from y 4, the enemy must turn kinematic below y 1 within 3 seconds, which is
        // taken as having landed.
        Assert.True(World.RunUntil(() => body.isKinematic, 3));
        Assert.True(enemy.transform.position.y < 1);
        Assert.True(World.RunUntil(() => GameObject.Find("EnemyCannonShot(Clone)") != null, 4));
        Assert.True(World.RunUntil(() => player.health < 100, 3));

        int before = game.scores;
        World.Tap(KeyCode.DownArrow);
        World.Run(0.5f);
        World.Tap(KeyCode.DownArrow);
        Assert.True(World.RunUntil(() => enemy == null, 1));
        World.Run(0.1f);
        Assert.Equal(before + 1, game.scores);
    }

    [Fact]
    public void TheSpawnerDropsRocksBallObjectsAndCannonsOnItsTimers()
    {
        World.Load();
        ObjectSpawner spawner = World.Find<ObjectSpawner>("ObjectSpawner");
        // The maximum spawn rates are lowered before the match starts, so each spawn kind appears
        // within the short waits below.
        spawner.spawnRateMax = 2;
        spawner.spawnRateMax2 = 3;
        spawner.spawnRateMax3 = 4;
        World.Click("Singleplayer");
        Assert.True(World.RunUntil(() => GameObject.Find("BallObject(Clone)") != null, 2.1f));
        Assert.True(World.RunUntil(() => GameObject.Find("Rock1(Clone)") != null, 1.5f));
        Assert.InRange(GameObject.Find("Rock1(Clone)").transform.localScale.x, 0.1f, 0.4f);
        Assert.True(World.RunUntil(() => Object.FindObjectsOfType<EnemyScript>().Length > 0, 1.5f));
    }

    [Fact]
    public void AShotBallObjectBecomesABallOfThePlayer()
    {
        World.StartMatch();
        Player player = World.Find<Player>("Player");
        GameObject prefab = World.Find<ObjectSpawner>("ObjectSpawner").obj1[0];
        Object.Instantiate(prefab, new Vector3(0, 0.3f, 0), Quaternion.identity);
        World.Tap(KeyCode.DownArrow);
        Assert.True(World.RunUntil(() => player.balls.Count == 2, 1));
        Assert.Null(GameObject.Find("BallObject(Clone)"));
    }

    [Fact]
    public void LosingTheLastBallOrAllHealthEndsTheGame()
    {
        GameScript game = World.StartMatch();
        World.Lose(game);
        Assert.Equal(0, game.balls);
        World.Run(2);
        Assert.True(game.blur.enabled);
        // The cutoff is compared with 700, where the filter starts at 5000.
        Assert.Equal(700, game.lowPass.cutoffFrequency);
        Assert.Equal(game.wallColor1, game.wallLights[0].material.color);
        Assert.Contains("Save", World.Drawn());

        game = World.StartMatch();
        World.Find<Player>("Player").health = 0;
        World.Run(0.1f);
        Assert.True(game.gameOver);
        Assert.Contains("Save", World.Drawn());
    }

    static void LoseAndSave(string name, int shownScore)
    {
        GameScript game = World.StartMatch(false);
        // Stored scores are 12 less than shown ones, so a shown 3 is stored as -9. The steps give
        // the GUI a frame after typing and after saving.
        game.scores = shownScore - 12;
        World.Lose(game);
        GUI.Type(0, name);
        Engine.Step();
        World.Click("Save");
        Engine.Step();
    }

    [Fact]
    public void SavedScoresAreListedBestFirstAndDeleteEmptiesThem()
    {
        World.Load();
        LoseAndSave("Ann", 3);
        // Each saved record is name;score;m:ss.ss followed by an underscore.
        Assert.Matches(@"^Ann;3;0:0\d\.\d\d_$", PlayerPrefs.GetString("scores"));
        LoseAndSave("Bob", 7);
        World.Run(0.1f);
        string[] list = GUI.controls.Where(c => c.kind.StartsWith("Entry")).Select(c => c.text).ToArray();
        Assert.Equal(2, list.Length);
        Assert.Matches(@"^1\. Bob   7 / 0:0\d\.\d\d$", list[0]);
        Assert.StartsWith("2. Ann   3 / ", list[1]);

        World.Click("Delete scores");
        World.Run(0.1f);
        Assert.False(PlayerPrefs.HasKey("scores"));
        Assert.DoesNotContain(GUI.controls, c => c.kind.StartsWith("Entry"));
    }

    [Fact]
    public void TheCameraEasesToItsPlaceOnceTheMenuClosesAndSettlesAfterAShake()
    {
        World.Load();
        Transform cam = Camera.main.transform;
        World.Run(0.5f);
        Assert.Equal(Scene.MenuView, cam.position);
        World.Click("Singleplayer");
        World.Run(3);
        Assert.True(Vector3.Distance(cam.position, Scene.ServerView) < 0.01f);

        // The shake must move the camera off ServerView after 0.2 seconds and let it return within
        // 0.01 after 1.5 more.
        cam.GetComponent<CameraShake>().DoShake(0.5f, 1);
        World.Run(0.2f);
        Assert.True(Vector3.Distance(cam.position, Scene.ServerView) > 0.01f);
        World.Run(1.5f);
        Assert.True(Vector3.Distance(cam.position, Scene.ServerView) < 0.01f);
    }
}
