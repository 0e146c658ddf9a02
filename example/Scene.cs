// The engine's part: builds what the game's scene would hold, every object and inspector reference
// the scripts use, prefabs included, with blank placeholder art (materials, textures and clips
// with nothing in them). The single-player arena runs along z: the paddle at z = -6, the goal at
// z = 8; in versus play Player1 is at z = -6 and Player2 at z = 6, facing each other.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityStandardAssets.ImageEffects;

public static class Scene
{
    /// <summary>
    /// The three camera spots. ServerView sits behind Player1's end at z -13, and ClientView
    /// mirrors it behind Player2 at z 13.
    /// </summary>
    public static readonly Vector3 MenuView = new Vector3(0, 12, -25);
    public static readonly Vector3 ServerView = new Vector3(0, 7, -13);
    public static readonly Vector3 ClientView = new Vector3(0, 7, 13);

    /// <summary>
    /// The position given is a world position; the tag defaults to Untagged.
    /// </summary>
    static GameObject Obj(string name, Vector3 position, GameObject parent, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        if (parent != null)
            go.transform.parent = parent.transform;
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Colliders default to solid and without bounce. Paddle, ball, goal and walls pass 1 for full
    /// bounce.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false, float bounciness = 0)
    {
        BoxCollider c = go.AddComponent<BoxCollider>();
        c.size = size;
        c.isTrigger = trigger;
        c.bounciness = bounciness;
        return c;
    }

    static Rigidbody Body(GameObject go, float mass, bool gravity, bool kinematic = false, float drag = 0)
    {
        Rigidbody r = go.AddComponent<Rigidbody>();
        r.mass = mass;
        r.useGravity = gravity;
        r.isKinematic = kinematic;
        r.drag = drag;
        return r;
    }

    /// <summary>
    /// Each material is named after the object plus its index, so a ball prefab named "Ball" gets
    /// "Ball0" and "Ball1".
    /// </summary>
    static MeshRenderer Mesh(GameObject go, int materials, Color color)
    {
        MeshRenderer r = go.AddComponent<MeshRenderer>();
        r.materials = new Material[materials];
        for (int i = 0; i < materials; i++)
            r.materials[i] = new Material { color = color, name = go.name + i };
        return r;
    }

    /// <summary>
    /// Each label gets its own object. Passing active false hides it until a script turns it on.
    /// </summary>
    static TextMesh Text(string name, Vector3 position, GameObject parent, string text, bool active = true)
    {
        GameObject go = Obj(name, position, parent);
        go.SetActive(active);
        TextMesh t = go.AddComponent<TextMesh>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// The clip carries only a name and a length in seconds.
    /// </summary>
    static AudioSource Audio(GameObject go, string clip, float length)
    {
        AudioSource a = go.AddComponent<AudioSource>();
        a.clip = new AudioClip(clip, length);
        return a;
    }

    /// <summary>
    /// The result's forward axis points from the first point toward the second.
    /// </summary>
    static Quaternion Facing(Vector3 from, Vector3 to) { return Quaternion.LookRotation(to - from); }

    /// <summary>
    /// Taken out of the scene by the engine, the object only acts through its copies.
    /// </summary>
    static GameObject Prefab(GameObject root)
    {
        Engine.MakePrefab(root);
        return root;
    }

    // An effect: particles that go after a second, with a piece of debris flung off.
    static GameObject Effect(string name)
    {
        // The root sits at the origin; copies go wherever the Instantiate call places them.
        GameObject fx = Obj(name, Vector3.zero, null);
        fx.AddComponent<EllipsoidParticleEmitter>();
        fx.AddComponent<DestroyTimerScript>().waitTime = 1;
        GameObject debris = Obj("Debris", Vector3.zero, fx);
        Body(debris, 1, true);
        AddForceScript push = debris.AddComponent<AddForceScript>();
        // The debris carries three forces and one torque vector for AddForceScript to use.
        push.force = new[] { new Vector3(0, 300, 0), new Vector3(100, 250, 50), new Vector3(-100, 250, -50) };
        push.torque = new[] { new Vector3(5, 0, 5) };
        debris.AddComponent<DestroyTimerScript>().waitTime = 1.5f;
        return Prefab(fx);
    }

    static GameObject Shot(string name, float speed, GameObject explosion)
    {
        // The shot is tagged Damage and has a thin, tall trigger box, 0.2 by 2 by 0.2.
        GameObject shot = Obj(name, Vector3.zero, null, "Damage");
        Box(shot, new Vector3(0.2f, 2, 0.2f), true);
        Projectile p = shot.AddComponent<Projectile>();
        p.speed = speed;
        p.explosion = new[] { explosion };
        return Prefab(shot);
    }

    static GameObject BallPrefab(string name, bool multiplayerMode)
    {
        // The ball has no gravity and a bounciness of 1, so it keeps its speed off walls and
        // paddles.
        GameObject go = Obj(name, Vector3.zero, null, "Ball");
        Body(go, 1, false);
        Box(go, new Vector3(0.5f, 0.5f, 0.5f), false, 1);
        Ball ball = go.AddComponent<Ball>();
        ball.multiplayerMode = multiplayerMode;
        ball.ren = Mesh(go, 2, Color.white);
        ball.tRen = go.AddComponent<TrailRenderer>();
        // Each ball prefab gets its own three effect prefabs named after it, such as "BallHitWall"
        // and "MultiplayerBallHitWall".
        ball.ballHitEffectPlayer = Effect(name + "HitPlayer");
        ball.ballHitEffectWall = Effect(name + "HitWall");
        ball.destroyEffect = Effect(name + "Poof");
        ball.pushSpeed = new Vector3(0, 0, 600);
        ball.positiveColor = new Color(0, 1, 0.5f);
        ball.negativeColor = new Color(1, 0.5f, 0);
        ball.p2Color = new Color(1, 0, 1);
        // Only the multiplayer ball is networked.
        if (multiplayerMode)
            go.AddComponent<NetworkView>();
        return Prefab(go);
    }

    static GameObject Enemy(string name, bool networked)
    {
        GameObject go = Obj(name, Vector3.zero, null, "Enemy");
        Body(go, 1, true);
        Box(go, new Vector3(0.8f, 0.8f, 0.8f)).center = new Vector3(0, 0.1f, 0);
        // The body box is centred at y 0.1 with a half height of 0.4, so its bottom is at -0.3.
        // The detector at -0.45 spans -0.55 to -0.35 and sticks out below it.
        Box(Obj("FloorDetector", new Vector3(0, -0.45f, 0), go), new Vector3(0.6f, 0.2f, 0.6f));
        Audio(go, "fall", 8);
        EnemyScript e = go.AddComponent<EnemyScript>();
        e.cannon = Obj("Cannon", new Vector3(0, 0.2f, 0), go).transform;
        // The muzzle sits 1.6 ahead of the cannon, tilted 90 degrees about x.
        e.shootLoc = Obj("ShootLoc", new Vector3(0, 0.2f, 1.6f), e.cannon.gameObject).transform;
        e.shootLoc.localRotation = Quaternion.Euler(90, 0, 0);
        // Enemy shots use speed 10, half the paddle's 20.
        e.projectile = Shot(name + "Shot", 10, Effect(name + "ShotExplosion"));
        e.landingEffect = Obj("LandingEffect", Vector3.zero, go).AddComponent<EllipsoidParticleEmitter>();
        e.explosionEffect = Effect(name + "Explosion");
        e.mr = Mesh(go, 2, Color.white);
        e.lightID = 1;
        e.color1 = new Color(0, 1, 0);
        e.color2 = new Color(1, 1, 0);
        e.color3 = new Color(1, 0, 0);
        // Only the versus enemies carry a NetworkView and a MovementUpdate.
        if (networked)
        {
            go.AddComponent<NetworkView>();
            go.AddComponent<MovementUpdate>();
        }
        return Prefab(go);
    }

    static Player Paddle(string name, Vector3 position, Quaternion rotation, GameObject parent, GameScript game)
    {
        GameObject go = Obj(name, position, parent, "Player");
        // The rotation must be set before the TransformPoint calls below, which turn local offsets
        // into world positions with it.
        go.transform.rotation = rotation;
        // The paddle has mass 100 and drag 5, and it floats without gravity.
        Body(go, 100, false, false, 5);
        Box(go, new Vector3(2, 1, 0.5f), false, 1);
        Audio(go, "shot", 0.3f);
        Player p = go.AddComponent<Player>();
        p.speed = 180000;
        p.game = game;
        p.pmesh = Mesh(go, 2, Color.white);
        p.healthRen = new[] { Mesh(Obj("HealthLight1", position, go), 1, new Color(0, 1, 0)), Mesh(Obj("HealthLight2", position, go), 1, new Color(0, 1, 0)) };
        p.healthBar = Obj("HealthBar", position, go);
        p.energyBar = Obj("EnergyBar", position, go);
        // For Player1 at z -6 the trigger lands at z -5. For Player2, turned 180 degrees at z 6,
        // it lands at z 5, so both face the centre.
        p.pushTrigger = Obj("PushTrigger", go.transform.TransformPoint(new Vector3(0, 0, 1)), go);
        Box(p.pushTrigger, new Vector3(2.4f, 1, 1.5f), true);
        // Its own body, so that a shot entering the push zone is not also a hit on the paddle.
        Body(p.pushTrigger, 1, false, true);
        p.pushEffect = Obj("PushEffect", position, go).AddComponent<EllipsoidParticleEmitter>();
        Audio(p.pushEffect.gameObject, "push", 0.4f);
        // The shot point is 3.3 ahead of the paddle: z -2.7 for Player1 and z 2.7 for Player2.
        p.shootLocation = Obj("ShootLocation", go.transform.TransformPoint(new Vector3(0, 0, 3.3f)), go).transform;
        p.shootLocation.localRotation = Quaternion.Euler(90, 0, 0);
        p.projectile = Shot(name + "Shot", 20, Effect(name + "ShotExplosion"));
        p.explosionEffect = Effect(name + "Explosion");
        p.hurtEffect = new Texture2D(1, 1) { name = "hurt" };
        p.healthColor1 = Color.red;
        p.healthColor2 = new Color(0, 1, 0);
        p.defaultColor = Color.white;
        p.secondColor = new Color(0, 1, 1);
        // Only the exact name "Player2" sets isPlayer2. "Player" and "Player1" both set isPlayer1.
        if (name == "Player2")
            p.isPlayer2 = true;
        else
            p.isPlayer1 = true;
        // Every paddle gets a NetworkView, the single-player one included.
        go.AddComponent<NetworkView>();
        return p;
    }

    // Floor, side walls and their lights.
    static MeshRenderer[] Arena(GameObject parent)
    {
        // The floor is 1 high and centred at y -0.5, so its top is at y 0.
        Box(Obj("Floor", new Vector3(0, -0.5f, 0), parent, "Floor"), new Vector3(40, 1, 40));
        // The side walls stand at x -4.5 and 4.5. Each is 30 long and fully bouncy.
        Box(Obj("WallLeft", new Vector3(-4.5f, 1.5f, 0), parent), new Vector3(0.5f, 3, 30), false, 1);
        Box(Obj("WallRight", new Vector3(4.5f, 1.5f, 0), parent), new Vector3(0.5f, 3, 30), false, 1);
        MeshRenderer[] lights = new MeshRenderer[4];
        for (int i = 0; i < 4; i++)
            lights[i] = Mesh(Obj("WallLight" + (i + 1), new Vector3(i < 2 ? -4.5f : 4.5f, 3, i % 2 == 0 ? -5 : 5), parent), 1, Color.white);
        return lights;
    }

    static MeshRenderer PaintBoard(string name, Vector3 position, GameObject parent)
    {
        GameObject board = Obj(name, position, parent, "Paint");
        // The board is a thin 6 by 3 panel tagged Paint.
        board.AddComponent<MeshCollider>().size = new Vector3(6, 3, 0.1f);
        MeshRenderer r = Mesh(board, 1, Color.white);
        // Each board gets its own 64 by 32 texture, named after the board.
        r.material.mainTexture = new Texture2D(64, 32) { name = name + "Texture" };
        return r;
    }

    static DestroyTrigger Drain(Vector3 position, GameObject parent, GameScript game, bool multiplayerMode)
    {
        GameObject go = Obj("DestroyTrigger", position, parent);
        // The drain is a wide trigger, 40 across, 10 high and 2 deep.
        Box(go, new Vector3(40, 10, 2), true);
        DestroyTrigger d = go.AddComponent<DestroyTrigger>();
        d.game = game;
        d.multiplayerMode = multiplayerMode;
        return d;
    }

    public static void Build()
    {
        // The GameManager comes first, so that its Update runs first in every frame.
        GameObject manager = Obj("GameManager", new Vector3(0, 0.5f, 0), null);
        // The manager is turned 180 degrees about y.
        manager.transform.rotation = Quaternion.Euler(0, 180, 0);
        GameScript game = manager.AddComponent<GameScript>();
        manager.AddComponent<AudioSource>().loop = true;
        manager.AddComponent<AudioLowPassFilter>().cutoffFrequency = 22000;
        manager.AddComponent<NetworkView>();
        game.ac = true;

        GameObject cam = Obj("Main Camera", MenuView, null, "MainCamera");
        // The main camera starts at the menu view, looking at the origin.
        cam.transform.rotation = Facing(MenuView, Vector3.zero);
        cam.AddComponent<Camera>();
        cam.AddComponent<Animator>();
        cam.AddComponent<CameraShake>();
        CameraScript camera = cam.AddComponent<CameraScript>();
        camera.paint = cam.AddComponent<PaintScript>();
        cam.AddComponent<NetworkView>();
        game.blur = cam.AddComponent<Blur>();
        game.blur.enabled = false;
        camera.camLocation1 = Obj("CamLocation1", ServerView, null).transform;
        // Each location looks 2 units past the centre from its own end.
        camera.camLocation1.rotation = Facing(ServerView, new Vector3(0, 0, 2));
        camera.camLocation2 = Obj("CamLocation2", ClientView, null).transform;
        camera.camLocation2.rotation = Facing(ClientView, new Vector3(0, 0, -2));
        // The split-screen cameras sit at the same two views and stay inactive until used.
        game.cam1 = Obj("cam1", ServerView, null);
        game.cam2 = Obj("cam2", ClientView, null);
        foreach (GameObject split in new[] { game.cam1, game.cam2 })
        {
            split.AddComponent<Camera>();
            split.AddComponent<CameraShake>();
            split.SetActive(false);
        }

        game.menuBackground = Obj("MenuBackground", Vector3.zero, null);
        game.menuBackground2 = Obj("MenuBackground2", Vector3.zero, null);
        game.menuBackground2.SetActive(false);
        game.Menubackgroudchangeexplosion = Obj("MenuExplosion", Vector3.zero, null).AddComponent<EllipsoidParticleEmitter>();
        game.waitTxt = Text("WaitText", new Vector3(0, 3, 0), null, "Waiting for a player", false).gameObject;
        // The address label is a child of WaitText, so it shows and hides with it.
        Text("IPAddress", new Vector3(0, 2, 0), game.waitTxt, "");
        game.calculationText1 = Text("CountdownText1", new Vector3(0, 3, -3), null, "", false);
        game.calculationText2 = Text("CountdownText2", new Vector3(0, 3, 3), null, "", false);
        game.skycam = Obj("SkyboxCamera", Vector3.zero, null).AddComponent<SkyboxRotation>();
        game.splitScreenLight = Obj("SplitScreenLight", new Vector3(0, 10, 0), null).AddComponent<Light>();
        game.splitScreenLight.enabled = false;
        // This is the same filter added to the manager at the top of Build.
        game.lowPass = manager.GetComponent<AudioLowPassFilter>();
        game.amg = new AudioMixerGroup { name = "Music" };
        game.music = new[] { new AudioClip("music1", 120), new AudioClip("music2", 120) };
        // The countdown sounds are in the order 3, 2, 1.
        game.calculationSounds = new[] { new AudioClip("count3", 0.8f), new AudioClip("count2", 0.8f), new AudioClip("count1", 0.8f) };
        game.guiskin = new GUISkin();
        game.scoreColor2 = new Color(1, 0.8f, 0);
        game.wallColor1 = new Color(0.1f, 0.1f, 0.1f);
        game.wallColor2 = new Color(0, 0.6f, 1);
        game.imgColor1 = new Color(0, 0.6f, 1);
        game.explosionEffect = new[] { Effect("ScoreExplosion"), Effect("GoalExplosion1"), Effect("GoalExplosion2") };
        game.ball = BallPrefab("Ball", false);
        game.multiplayerBall = BallPrefab("MultiplayerBall", true);

        // Single player.
        GameObject single = game.singleplayerGame = Obj("singleplayerGame", Vector3.zero, null);
        game.wallLights = Arena(single);
        // Named "Player", this paddle gets isPlayer1.
        Player player = Paddle("Player", new Vector3(0, 0.5f, -6), Quaternion.identity, single, game);
        GameObject goal = Obj("Goal", new Vector3(0, 1, 8), single);
        // The single-player goal is a solid, bouncy box; the versus goals below are triggers.
        Box(goal, new Vector3(9, 3, 1), false, 1);
        Mesh(goal, 1, Color.white);
        GoalScript goalScript = goal.AddComponent<GoalScript>();
        goalScript.l = Obj("GoalLight", new Vector3(0, 3, 8), goal).AddComponent<Light>();
        // The goal light starts dark.
        goalScript.l.intensity = 0;
        goalScript.goalColorEffect = new Color(0, 1, 0.5f);
        GameObject station = Obj("Spacestation", new Vector3(0, 6, 14), single);
        Spacestation spacestation = station.AddComponent<Spacestation>();
        spacestation.ren = new MeshRenderer[6];
        for (int i = 0; i < 6; i++)
            spacestation.ren[i] = Mesh(Obj("StationRing" + i, new Vector3(0, 6, 14), station), 6, new Color(0.2f, 0.2f, 0.3f));
        spacestation.cFloat = new float[24];
        spacestation.goalColor = new Color(0, 1, 0.5f);
        goalScript.station = spacestation;
        // The drain sits at z -10, behind the paddle at z -6.
        DestroyTrigger drain = Drain(new Vector3(0, 0, -10), single, game, false);
        game.scoreMesh = Text("ScoreLabel", new Vector3(0, 4, 8), single, "0");
        Mesh(game.scoreMesh.gameObject, 1, Color.white);
        game.timerLabel = Text("TimerLabel", new Vector3(3, 4, 8), single, "0:00.00");
        // The array has six slots. Slots 0 and 1 belong to single play, and the versus section
        // fills 2 to 5 later, so the array must exist first.
        game.explosionLocation = new[]
        {
            Obj("ExplosionLocation1", new Vector3(-3, 1, 8), single).transform,
            Obj("ExplosionLocation2", new Vector3(3, 1, 8), single).transform,
            null, null, null, null
        };
        GameObject spawner = Obj("ObjectSpawner", new Vector3(0, 5, 2), single);
        ObjectSpawner objects = spawner.AddComponent<ObjectSpawner>();
        objects.game = game;
        GameObject ballObject = Obj("BallObject", Vector3.zero, null, "Object");
        Body(ballObject, 1, true);
        Box(ballObject, new Vector3(0.6f, 0.6f, 0.6f));
        ObjectScript ballScript = ballObject.AddComponent<ObjectScript>();
        // The spawned object refers to the ball prefab itself.
        ballScript.ball = game.ball;
        ballScript.speed = new Vector3(0, 0, -200);
        ballScript.maxMagnitude = 2;
        ballScript.collisionEffect = Effect("Dust");
        // The object becomes a prefab only after it is fully configured, so copies get every field
        // set above.
        objects.obj1 = new[] { Prefab(ballObject) };
        GameObject rock = Obj("Rock1", Vector3.zero, null, "Object");
        Body(rock, 1, true);
        Box(rock, Vector3.one, false, 0.3f);
        ObjectScript rockScript = rock.AddComponent<ObjectScript>();
        rockScript.pushable = true;
        rockScript.speed = new Vector3(0, 0, -400);
        rockScript.maxMagnitude = 4;
        rockScript.pushSpeed = new Vector3(0, 0, 800);
        objects.obj2 = new[] { Prefab(rock) };
        // The single-player spawner gets the non-networked enemy prefabs.
        objects.obj3 = new[] { Enemy("EnemyCannon", false), Enemy("EnemyCannon2", false) };

        // The cleaner crane beside the arena: its magnet two levels above MagnetMesh.
        GameObject robot = Obj("CleanerRobot", new Vector3(9, 4, 0), single);
        // The crane is kinematic, so it is moved by script rather than pushed by physics.
        Body(robot, 50, false, true);
        CleanerRobot cleaner = robot.AddComponent<CleanerRobot>();
        // Only this drain, the one behind the paddle, knows the crane.
        drain.cleaner = cleaner;
        cleaner.movingSpeed = 2;
        cleaner.movingSpeedMagnet = 2;
        cleaner.magnetSystem = Obj("MagnetSystem", new Vector3(9, 4, 0), robot).transform;
        GameObject arm = Obj("MagnetArm", new Vector3(9, 3.5f, 0), cleaner.magnetSystem.gameObject);
        Box(Obj("MagnetMesh", new Vector3(9, 3, 0), arm), new Vector3(1, 0.3f, 1));
        GameObject pull = Obj("MagnetGravity", new Vector3(9, 3, 0), arm);
        // The pull object is at y 3, and its centre offset of -1.5 puts the box centre at y 1.5.
        // With height 3.4 it spans y -0.2 to 3.2, reaching down past the floor top at 0.
        BoxCollider pullZone = Box(pull, new Vector3(2, 3.4f, 2), true);
        pullZone.center = new Vector3(0, -1.5f, 0);
        cleaner.sg = pull.AddComponent<SphericalGravity>();
        // The magnet's pull starts switched off.
        cleaner.sg.active = false;
        cleaner.sg.acceleration = 30;
        // A 0.5 box at y 0.25 rests exactly on the floor top.
        GameObject trash = Obj("Trash", new Vector3(7, 0.25f, 3), single, "Trash");
        Body(trash, 1, true);
        Box(trash, new Vector3(0.5f, 0.5f, 0.5f));
        // The trash is the crane's only target at the start.
        cleaner.target.Add(trash.transform);
        // Under the crane's start, where it releases the trash.
        Drain(new Vector3(9, 0.5f, 0), single, game, false).GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        // The board sits at z 10.5, behind the goal at z 8.
        PaintBoard("Paint", new Vector3(0, 4.5f, 10.5f), single);
        single.SetActive(false);

        // Versus play, split screen or networked.
        GameObject versus = game.multiplayerGame = Obj("multiplayerGame", Vector3.zero, null);
        game.wallLights2 = Arena(versus);
        Paddle("Player1", new Vector3(0, 0.5f, -6), Quaternion.identity, versus, game);
        // Turned 180 degrees, Player2 faces -z, toward Player1.
        Paddle("Player2", new Vector3(0, 0.5f, 6), Quaternion.Euler(0, 180, 0), versus, game);
        foreach (bool forPlayer1 in new[] { true, false })
        {
            // GoalP1 is at z 8 on Player2's side, and GoalP2 is at z -8 on Player1's side. Each
            // has a drain 2 beyond it, at z 10 and -10.
            GameObject g = Obj(forPlayer1 ? "GoalP1" : "GoalP2", new Vector3(0, 1, forPlayer1 ? 8 : -8), versus);
            Box(g, new Vector3(9, 3, 1), true);
            GoalScript s = g.AddComponent<GoalScript>();
            s.multiplayerMode = true;
            s.goalFP1 = forPlayer1;
            s.goalFP2 = !forPlayer1;
            g.AddComponent<NetworkView>();
            Drain(new Vector3(0, 0, forPlayer1 ? 10 : -10), versus, game, true);
        }
        game.scorePillar1 = Text("ScorePillar1", new Vector3(-5, 3, 0), versus, "0");
        game.scorePillar2 = Text("ScorePillar2", new Vector3(5, 3, 0), versus, "0");
        // These fill the four slots left empty in the single-player section.
        game.explosionLocation[2] = Obj("ExplosionLocation3", new Vector3(-3, 1, 8), versus).transform;
        game.explosionLocation[3] = Obj("ExplosionLocation4", new Vector3(3, 1, 8), versus).transform;
        game.explosionLocation[4] = Obj("ExplosionLocation5", new Vector3(-3, 1, -8), versus).transform;
        game.explosionLocation[5] = Obj("ExplosionLocation6", new Vector3(3, 1, -8), versus).transform;
        // Each spawn is 2 from the centre. Spawn1 at z -2 is turned to face -z, toward Player1,
        // while Spawn2 keeps the identity rotation and faces +z toward Player2.
        game.ballSpawn = new[]
        {
            Obj("BallSpawn1", new Vector3(0, 0.5f, -2), versus).transform,
            Obj("BallSpawn2", new Vector3(0, 0.5f, 2), versus).transform
        };
        game.ballSpawn[0].rotation = Quaternion.Euler(0, 180, 0);
        // Only obj3 is set on this spawner, with the networked enemies.
        ObjectSpawner powerUps = Obj("ObjectSpawner", new Vector3(0, 5, 0), versus).AddComponent<ObjectSpawner>();
        powerUps.multiplayerMode = true;
        powerUps.game = game;
        powerUps.obj3 = new[] { Enemy("EnemyCannonNet", true), Enemy("EnemyCannonNet2", true) };
        // The camera keeps one paint board for each end of the versus arena.
        camera.tex1 = PaintBoard("PaintBoard1", new Vector3(0, 4.5f, 10.5f), versus);
        camera.tex2 = PaintBoard("PaintBoard2", new Vector3(0, 4.5f, -10.5f), versus);
        versus.SetActive(false);

        // Decorations.
        GameObject decoration = Obj("Decoration", new Vector3(-8, 6, 6), null);
        Body(decoration, 1, false);
        DecorationScript drift = decoration.AddComponent<DecorationScript>();
        drift.target = Obj("DecorationTarget", new Vector3(-7, 7, 8), null).transform;
        drift.speed = 1;
        // The satellite tracks whatever carries the MainCamera tag.
        Obj("Satellite", new Vector3(8, 8, 12), null).AddComponent<LookAtScript>().targetTag = "MainCamera";
        GetColor lamp = Mesh(Obj("WallLamp", new Vector3(-5, 3, 0), null), 2, Color.white).gameObject.AddComponent<GetColor>();
        // The lamp follows WallLight1 of the single-player arena, material index 1.
        lamp.target = game.wallLights[0];
        lamp.mID = 1;
        Obj("FPSDisplay", Vector3.zero, null).AddComponent<FPSDisplay>();
        Obj("TouchToMouse", Vector3.zero, null).AddComponent<TouchToMouse>();
        Obj("GameJolt", Vector3.zero, null).AddComponent<GamejoltScript>();
    }
}
