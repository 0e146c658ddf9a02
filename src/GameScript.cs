/*
 * Runs a ball game's front end and match flow from one component: immediate-mode menus in OnGUI,
 * per-frame state in Update, and timed callbacks started with InvokeRepeating. A match begins when
 * a menu button or a new network connection starts Calculation, whose once-a-second ticks play a
 * three-step countdown and then spawn a ball, start music and set gameStarted. Update then raises
 * the ball speed cap and wall light color, and sets gameOver when balls reaches zero. In
 * singleplayer a game over also fades in blur and a low-pass filter. Scores are kept in
 * PlayerPrefs and, when the downloaded version matches, in an online text store, both as
 * underscore-terminated name;score;time records that Update ranks one per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameScript : MonoBehaviour
{
    /// <summary>
    /// Menu flags are tested in OnGUI's else-if chain in this order, so only the first one that is
    /// set gets drawn; clearing all of them shows the in-game view.
    /// </summary>
    public bool showMenu = true;
    public bool showMultiplayerMenu=false;
    public bool showSettings = false;
    public bool showCredits = false;

    /// <summary>
    /// Keeps the multiplayer path in Update from starting the Calculation countdown again on every
    /// frame once a connection exists.
    /// </summary>
    bool canStart = true;
    public bool gameStarted=false;
    public bool gameOver=false;
    public bool multiplayer=false;
    public bool splitscreen=false;
    public bool showGJLeaderboards=false;

    public GameObject cam1;
    public GameObject cam2;
    public GameObject singleplayerGame;
    public GameObject multiplayerGame;
    public GameObject menuBackground;
    public GameObject menuBackground2;

    public string playerName = String.Empty;
    /// <summary>
    /// Stored 12 below the shown value: the label, saved records and submitted scores all use
    /// scores + 12, so the starting -12 shows as 0 and each scoring event adds one.
    /// </summary>
    public int scores=-12;

    public GUIStyle nameStyle;

    /// <summary>
    /// Set to true to score a point; Update consumes it the same frame, adding one to scores and
    /// spawning two explosions.
    /// </summary>
    public bool score=false;

    public int pScores1;
    public int pScores2;
    public TextMesh scorePillar1;
    public TextMesh scorePillar2;

    /// <summary>
    /// Defaults for the Host and Join fields; OnGUI's TryParse writes 0 into these when the typed
    /// text is not a number.
    /// </summary>
    public int listenPort = 1732;
    public string remoteIP = "127.0.0.1";
    public int remotePort = 1732;

    private string listOfScoresString;
    /// <summary>
    /// Parallel lists filled from the local records, where index i in each list belongs to the same
    /// record; Update drains them one entry per frame into listOfScores.
    /// </summary>
    public List<string> nameList;
    public List<int> scoreList;
    public List<string> timeList;

    /// <summary>
    /// Next free slot in listOfScores and, plus one, the rank printed for it.
    /// </summary>
    int listElement = 0;
    private int[] sL;
    private string[] listOfScores;
    private int selectedScore;

    /// <summary>
    /// Online counterparts of the local score fields, filled by LoadOnlineScores and ranked the
    /// same way.
    /// </summary>
    public string listOfScoresStringO;
    public List<string> nameListO;
    public List<int> scoreListO;
    public List<string> timeListO;

    int listElementO = 0;
    private int[] sLO;
    private string[] listOfScoresO;
    /// <summary>
    /// Cleared after one Save so a second click cannot append the same record twice before the
    /// scene reloads.
    /// </summary>
    private bool showSaveButton = true;


    public bool onlineScores = false;
    public bool saveToOnline = false;
    public bool useOnlineScores = false;
    public bool deleteScores = false;
    public bool deleteOnlineScores = false;

    public GameObject[] explosionEffect;
    public Transform[] explosionLocation;
    /// <summary>
    /// Last score value drawn; when it differs from scores, the score label pops and flashes.
    /// </summary>
    private int oldScores = 0;
    public TextMesh timerLabel;
    public TextMesh scoreMesh;
    MeshRenderer scoreRen;
    /// <summary>
    /// Scale of the score label; it jumps to 1.5 on a change and shrinks by 0.8 per second, so it
    /// takes about 0.6 s to get back to 1.
    /// </summary>
    private float scoreLabelSize = 1;
    Color scoreColor1;
    public Color scoreColor2;

    /// <summary>
    /// Live ball count; this class only reads it, and when it is zero during a started game Update
    /// sets gameOver.
    /// </summary>
    public int balls=0;

    AudioSource au;

    public AudioClip[] music;
    public UnityEngine.Audio.AudioMixerGroup amg;
    /// <summary>
    /// Countdown step in Calculation: values 0 to 2 pick a countdown clip, and 3 starts the match.
    /// </summary>
    private int soundNumber = 0;
    public AudioClip[] calculationSounds;

    public TextMesh calculationText1;
    public TextMesh calculationText2;
    /// <summary>
    /// Blend from scoreColor1 to scoreColor2 on the score label; set to 1 on a change, it decays by
    /// 0.9 per second, so the flash fades in about 1.1 s.
    /// </summary>
    float cFloat = 0.5f;
    /// <summary>
    /// Alpha of the countdown digits; increaseO raises it to 1 at 2.3 per second (about 0.43 s),
    /// then decreaseO lowers it back to 0, so one pulse fits inside each one-second tick.
    /// </summary>
    float ctOpacity;
    bool increaseO;
    bool decreaseO;

    public GameObject waitTxt;

    /// <summary>
    /// Speed cap value; reset to 5 whenever Update spawns a ball, and raised by increasingSpeed per
    /// second while a game runs until it reaches 14. At increasingSpeed 1 the climb from 5 takes
    /// about 9 s.
    /// </summary>
    public float maxMagnitude=5f;
    public float increasingSpeed = 1;
    public GameObject ball;
    public GameObject multiplayerBall;
    public int maxBallAmount = 1;
    public GUIStyle scoreboardList;
    private Vector2 scrollPosition;
    public Transform[] ballSpawn;
    public MeshRenderer[] wallLights;
    public MeshRenderer[] wallLights2;
    public float colorIntensity = 0;
    public Color wallColor1;
    public Color wallColor2;

    private int oldSecond=0;
    /// <summary>
    /// Compared with playTime2 in Update when ac is set. playTime advances by 0.001 each time the
    /// wall clock's second changes, and playTime2 by 0.001 on each GameSecond call; if they drift
    /// apart by more than 0.003, Update halts the game and disables this component.
    /// </summary>
    public float playTime = 0;
    public float playTime2 = 0;
    /// <summary>
    /// Set from the multiplayer menu toggle, or on clients by the first UpdateTimer RPC; it turns
    /// pMinutes and pSeconds into a countdown that ends the match at 0:00.
    /// </summary>
    bool limitedTime =false;
    /// <summary>
    /// Shared clock fields: singleplayer counts them up as a stopwatch in PlayedTime, with
    /// pMseconds in hundredths, while a timed multiplayer match counts them down in GameTimer from
    /// pMinutes:pSeconds.
    /// </summary>
    public int pMinutes=1;
    public int pMseconds=0;
    public int pSeconds=0;
    public GUIStyle timerStyle;
    public SkyboxRotation skycam;
    public GUISkin guiskin;

    public bool ac=false;

    public Blur blur;
    public float blurIterations = 0;
    public AudioLowPassFilter lowPass;

    public EllipsoidParticleEmitter Menubackgroudchangeexplosion;

    public Light splitScreenLight;

    public GUIStyle tutorialImg;
    public KeyCode moveLeft;
    public KeyCode moveRight;
    public KeyCode push;
    public KeyCode shoot;
    /// <summary>
    /// Key names shown on the settings buttons, kept in step with the KeyCode fields they label.
    /// </summary>
    string cButton1;
    string cButton2;
    string cButton3;
    string cButton4;
    /// <summary>
    /// Set by a settings button so the binding waits for the next key press; SetControl clears it
    /// once a key arrives.
    /// </summary>
    bool setControl1;
    bool setControl2;
    bool setControl3;
    bool setControl4;

    public bool player2Controls = false;
    public KeyCode moveLeft2;
    public KeyCode moveRight2;
    public KeyCode push2;
    public KeyCode shoot2;
    string cButton1P2;
    string cButton2P2;
    string cButton3P2;
    string cButton4P2;
    bool setControl1P2;
    bool setControl2P2;
    bool setControl3P2;
    bool setControl4P2;

    Rect hyperLinkRect;
    string hyperLink1 = "http://www.game-music.example/";

    private string versionURL="https://downloads.example/version.txt";

    /// <summary>
    /// Compared for exact text equality with the downloaded version file; only a match enables the
    /// online scoreboard.
    /// </summary>
    public string version = "0.01";
    public string newestVersion;
    /// <summary>
    /// Passed with each signed-in score submission in Save.
    /// </summary>
    private int scoreTable = 80682;

    public bool isSignedIn;
    public Image img1;
    public Color imgColor1;

	void Start ()
	{
	    // Checks for a signed-in user now, and again after 2 s and 6 s through GJSignIn and
	    // GJSignIn2.
	    isSignedIn = GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null;
        StartCoroutine(GJSignIn(2));
        
        au = GetComponent<AudioSource>();
        // Empty when no record has been saved, which skips the parsing below and leaves
        // listOfScores null.
        listOfScoresString = PlayerPrefs.GetString("scores");


        Debug.Log(listOfScoresString);

        if (ac)
        {
            // Calls GameSecond every second, starting at once.
            InvokeRepeating("GameSecond", 0, 1);
        }

        // Restores the quality level that the settings menu saved.
        if (PlayerPrefs.HasKey("QLevel"))
        {
            QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("QLevel"));
        }
        scoreRen = scoreMesh.GetComponent<MeshRenderer>();
        // Base color for the score flash lerp in Update.
        scoreColor1 = scoreRen.material.color;

        // Bindings are stored as KeyCode names written by SetControl, so Enum.Parse turns them
        // back into the same key. Missing keys fall back to the arrow keys for player one and to
        // A, D, S, W for player two.
        if (PlayerPrefs.HasKey("moveLeft"))
        {
            moveLeft = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("moveLeft"));
            cButton1 = moveLeft.ToString();
        }
        else
        {
            moveLeft = KeyCode.LeftArrow;
            cButton1 = KeyCode.LeftArrow.ToString();
        }
        if(PlayerPrefs.HasKey("moveRight"))
        {
            moveRight = (KeyCode) Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("moveRight"));
            cButton2 = moveRight.ToString();
        }
        else
        {
            moveRight = KeyCode.RightArrow;
            cButton2 = KeyCode.RightArrow.ToString();
        }
        if (PlayerPrefs.HasKey("push"))
        {
            push = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("push"));
            cButton3 = push.ToString();
        }
        else
        {
            push = KeyCode.UpArrow;
            cButton3 = KeyCode.UpArrow.ToString();
        }
        if (PlayerPrefs.HasKey("shoot"))
        {
            shoot = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("shoot"));
            cButton4 = shoot.ToString();
        }
        else
        {
            shoot = KeyCode.DownArrow;
            cButton4 = KeyCode.DownArrow.ToString();
        }

        if (PlayerPrefs.HasKey("moveLeft2"))
        {
            moveLeft2 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("moveLeft2"));
            cButton1P2 = moveLeft2.ToString();
        }
        else
        {
            moveLeft2 = KeyCode.A;
            cButton1P2 = KeyCode.A.ToString();
        }
        if (PlayerPrefs.HasKey("moveRight2"))
        {
            moveRight2 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("moveRight2"));
            cButton2P2 = moveRight2.ToString();
        }
        else
        {
            moveRight2 = KeyCode.D;
            cButton2P2 = KeyCode.D.ToString();
        }
        if (PlayerPrefs.HasKey("push2"))
        {
            push2 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("push2"));
            cButton3P2 = push2.ToString();
        }
        else
        {
            push2 = KeyCode.S;
            cButton3P2 = KeyCode.S.ToString();
        }
        if (PlayerPrefs.HasKey("shoot2"))
        {
            shoot2 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("shoot2"));
            cButton4P2 = shoot2.ToString();
        }
        else
        {
            shoot2 = KeyCode.W;
            cButton4P2 = KeyCode.W.ToString();
        }

        // Local records have the same "name;score;time_" form as the online ones.
        if (listOfScoresString.Length > 0)
        {
            // Drops the final '_' terminator before splitting. Example:
            // "p1;15;0:12.34_p2;9;0:08.00_" gives two entries, and each one splits on ';' into
            // name, score and time.
            string[] entries = listOfScoresString.Substring(0, listOfScoresString.Length - 1).Split('_');
            // Sized to the record count so Update's one-per-frame ranking fills each slot exactly
            // once.
            listOfScores = new string[entries.Length];
            foreach (string entry in entries)
            {
                string[] fields = entry.Split(';');
                nameList.Add(fields[0]);
                scoreList.Add(int.Parse(fields[1]));
                timeList.Add(fields[2]);
            }
        }
        // The version check runs last and decides whether the online scores are fetched at all.
        StartCoroutine(GetVersion());
    }

    IEnumerator LoadOnlineScores()
    {
        WWW www = new WWW("https://docs.google.com/document/export?format=txt&id=YOUR_DOCUMENT_ID");
        // Suspends the coroutine until the download finishes.
        yield return www;
        listOfScoresStringO = www.text;
        // Undoes SaveScoreOnline, which sends spaces as '-'; as a result, any '-' in a stored name
        // or time reads back as a space.
        listOfScoresStringO = listOfScoresStringO.Replace("-", " ");
        if (listOfScoresStringO.Length > 0)
        {
            // Same record layout and trailing terminator as the local string parsed in Start.
            string[] entries = listOfScoresStringO.Substring(0, listOfScoresStringO.Length - 1).Split('_');
            listOfScoresO = new string[entries.Length];

            for (int i = 0; i < entries.Length; i++)
            {
                string[] fields = entries[i].Split(';');
                nameListO.Add(fields[0]);
                scoreListO.Add(int.Parse(fields[1]));
                timeListO.Add(fields[2]);
            }
        }
    }


    IEnumerator SaveScoreOnline(string data)
    {
        // Spaces become '-' so the record can travel in the query string; LoadOnlineScores
        // reverses this.
        data = data.Replace(" ", "-");
        WWW www = new WWW("https://script.google.com/macros/s/YOUR_SCRIPT_ID/dev?txt=" + data);
        yield return www;
        // Reloads the first scene only after the request completes, which also rebuilds all score
        // lists from scratch.
        Application.LoadLevel(0);
    }

    IEnumerator DeleteOnlineScores()
    {
        // Sends the clear command to the same endpoint that stores records, then reloads so the
        // menu shows the emptied board.
        WWW www = new WWW("https://script.google.com/macros/s/YOUR_SCRIPT_ID/dev?txt=clear");
        yield return www;
        Application.LoadLevel(0);
    }

    IEnumerator GetVersion()
    {
        WWW www = new WWW(versionURL);
        yield return www;
        newestVersion = www.text;

        // Any mismatch, including a failed download, leaves useOnlineScores false, which hides the
        // online toggle and the Save online option.
        if (version == newestVersion)
        {
            
            useOnlineScores = true;
            StartCoroutine(LoadOnlineScores());
        }

    }
    IEnumerator GJSignIn(float wait)
    {
        yield return new WaitForSeconds(wait);

        // Retried only while no user has been found; GJSignIn2 makes one final check 4 s later.
        if (!isSignedIn)
        {
            isSignedIn = GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null;
            StartCoroutine(GJSignIn2(4));
        }
    }
    IEnumerator GJSignIn2(float wait)
    {
        yield return new WaitForSeconds(wait);

        if (!isSignedIn)
        {
            isSignedIn = GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null;
        }
    }


    /// <summary>
    /// Moves the highest remaining score into the next display slot as "rank. name   score / time"
    /// and removes that record from all three parallel lists. IndexOf and Remove both act on the
    /// first occurrence of the maximum, so tied scores come out in stored order. Example: scores
    /// [9, 15] give "1. p2   15 / ..." on one frame and "2. p1   9 / ..." on the next.
    /// </summary>
    void AddToList(int[] intArray)
    {
        listOfScores[listElement] = (listElement + 1) + ". " + nameList[scoreList.IndexOf(scoreList.Max())] + "   " + scoreList.Max()+ " / " + timeList[scoreList.IndexOf(scoreList.Max())];
        // The time and name are removed before the score, because their index is found through
        // scoreList and could no longer be found once the score is gone.
        timeList.RemoveAt(scoreList.IndexOf(scoreList.Max()));
        nameList.RemoveAt(scoreList.IndexOf(scoreList.Max()));
        scoreList.Remove(scoreList.Max());
        listElement++;
    }

    /// <summary>
    /// Same ranking step as AddToList, applied to the online lists.
    /// </summary>
    void AddToOnlineList(int[] intArray)
    {
        listOfScoresO[listElementO] = (listElementO + 1) + ". " + nameListO[scoreListO.IndexOf(scoreListO.Max())] + "   " + scoreListO.Max()+" / "+timeListO[scoreListO.IndexOf(scoreListO.Max())];
        timeListO.RemoveAt(scoreListO.IndexOf(scoreListO.Max()));
        nameListO.RemoveAt(scoreListO.IndexOf(scoreListO.Max()));
        scoreListO.Remove(scoreListO.Max());
        listElementO++;
    }

    void Update ()
    {

        // Adopts the signed-in user's name as the default text for the save field, only while that
        // field is empty.
        if (isSignedIn && playerName == string.Empty)
        {
            playerName = GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser.Name;
        }

        if (ac)
        {
            // Ticks once for each change of the wall-clock second while a game runs.
            if (DateTime.Now.Second != oldSecond && gameStarted)
            {
                oldSecond = DateTime.Now.Second;

                playTime += 0.001f;
            }
            // Drift beyond 0.003 in either direction, three ticks, stops both game roots, the
            // countdown, the sky rotation and the music, then disables this component so Update
            // stops running.
            if (playTime2 < playTime - 0.003f)
            {
                singleplayerGame.SetActive(false);
                multiplayerGame.SetActive(false);
                CancelInvoke("Calculation");
                calculationText1.gameObject.SetActive(false);
                calculationText2.gameObject.SetActive(false);
                skycam.speed = 0;
                au.Stop();
                enabled = false;
            }
            if (playTime2 > playTime + 0.003f)
            {
                singleplayerGame.SetActive(false);
                multiplayerGame.SetActive(false);
                CancelInvoke("Calculation");
                calculationText1.gameObject.SetActive(false);
                calculationText2.gameObject.SetActive(false);
                skycam.speed = 0;
                au.Stop();
                enabled = false;
            }
        }



        if (!multiplayer)
        {
            // Host and Join only start the network connection; the switch to the multiplayer game
            // happens here once this peer is a server or a client.
            if (Network.isServer || Network.isClient)
            {
                multiplayerGame.SetActive(true);
                showMultiplayerMenu = false;
                multiplayer = true;
            }
        }


        if (multiplayer)
        {
            // Both peers start their own countdown the first time a connection exists; canStart
            // limits this to once.
            if (!gameStarted && Network.connections.Length > 0 && canStart) {
                InvokeRepeating("Calculation",1,1);
                canStart = false;
            }
            if (Network.isServer)
            {
                // Only the server spawns networked balls. A ball appears each frame while balls
                // stays below maxBallAmount, at one of the first two spawn points with x shifted
                // by up to 3 units either way.
                if (balls < maxBallAmount && gameStarted)
                {
                    int randomBall = UnityEngine.Random.Range(0, 2);
                    Vector3 spawnLocation = new Vector3(ballSpawn[randomBall].position.x + UnityEngine.Random.Range(-3f,3f),ballSpawn[randomBall].position.y,ballSpawn[randomBall].position.z);
                    Network.Instantiate(multiplayerBall, spawnLocation, ballSpawn[randomBall].rotation, 0);
                    maxMagnitude = 5;
                }

                // While the host waits for a peer, the wait text shows this machine's address.
                if (Network.connections.Length == 0)
                {
                    if (!waitTxt.activeSelf)
                    {
                        waitTxt.transform.FindChild("IPAddress").GetComponent<TextMesh>().text = "IP: " +
                                                                                                 Network.player.
                                                                                                     ipAddress.ToString();
                        waitTxt.SetActive(true);
                    }
                }
                else
                {
                    if (waitTxt.activeSelf)
                    {
                        waitTxt.SetActive(false);
                    }
                }
            }

            // Splitscreen has no server, so it spawns ordinary local balls with the same placement
            // rule.
            if (splitscreen && balls < maxBallAmount && gameStarted)
            {
                int randomBall = UnityEngine.Random.Range(0, 2);
                Vector3 spawnLocation = new Vector3(ballSpawn[randomBall].position.x + UnityEngine.Random.Range(-3f, 3f), ballSpawn[randomBall].position.y, ballSpawn[randomBall].position.z);
                Instantiate(ball, spawnLocation, ballSpawn[randomBall].rotation);
                maxMagnitude = 5;
            }

            scorePillar1.text = pScores1.ToString();
            scorePillar2.text = pScores2.ToString();
        }

        // The delete flags set by the menu are consumed here, one frame later and outside OnGUI.
        if (deleteOnlineScores)
        {
            StartCoroutine(DeleteOnlineScores());
            deleteOnlineScores = false;
        }
        if (deleteScores)
        {
            PlayerPrefs.DeleteKey("scores");
            Application.LoadLevel(0);
            deleteScores = false;
        }
        // Ranks one record per frame while any remain, so a board of N records fills over N
        // frames.
        if (nameList.Count > 0)
        {
            sL = new int[scoreList.Count];
            for (int i = 0; i < scoreList.Count; i++)
            {
                sL[i] = scoreList[i];
            }
            AddToList(sL);
        }

        if (nameListO.Count > 0)
        {
            sLO = new int[scoreListO.Count];
            for (int i = 0; i < scoreListO.Count; i++)
            {
                sLO[i] = scoreListO[i];
            }
            AddToOnlineList(sLO);
        }

        if (score)
        {
            scores += 1;
            Instantiate(explosionEffect[0], explosionLocation[0].position, explosionLocation[0].rotation);
            Instantiate(explosionEffect[0], explosionLocation[1].position, explosionLocation[1].rotation);
            score = false;
        }
        // Restarts the label pop and the color flash whenever the score changed since the last
        // frame.
        if (oldScores != scores)
        {

            scoreMesh.text = (scores+12).ToString();
            scoreLabelSize = 1.5f;
            cFloat = 1;
            oldScores = scores;
        }
        if (scoreLabelSize > 1)
        {
            scoreLabelSize -= 0.8f*Time.deltaTime;
        }
        if (cFloat > 0)
        {
            cFloat -= 0.9f*Time.deltaTime;
        }
        scoreMesh.transform.localScale = new Vector3(scoreLabelSize, scoreLabelSize, 1);
        scoreRen.material.color = Color.Lerp(scoreColor1, scoreColor2, cFloat);

        if (gameStarted)
        {
            if (maxMagnitude < 14)
            {
                maxMagnitude += (Time.deltaTime * increasingSpeed);
            }

            // Wall lights brighten to full at 1.5 per second, taking about 0.67 s, when a game
            // starts and again after a game over clears.
            if (colorIntensity < 1 && !gameOver)
            {
                colorIntensity += Time.deltaTime * 1.5f;
                wallLights[0].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[1].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[2].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[3].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
            }
            // In multiplayer the second set of wall lights follows the same intensity.
            if (multiplayer && !gameOver)
            {
                wallLights2[0].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights2[1].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights2[2].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights2[3].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
            }
        }
        // A started game with no balls left is over; the check below clears gameOver again if a
        // ball appears.
        if (gameStarted && !gameOver && balls == 0)
        {
            gameOver = true;
        }
        if (gameOver)
        {
            if (colorIntensity > 0)
            {
                colorIntensity -= Time.deltaTime * 1.5f;
                wallLights[0].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[1].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[2].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
                wallLights[3].material.color = Color.Lerp(wallColor1, wallColor2, colorIntensity);
            }
            if (!multiplayer)
            {
                // Clamps the cutoff to 8000 first, then lowers it by 5000 per second to a floor of
                // 700, so muffling the music takes about 1.5 s.
                if (lowPass.cutoffFrequency > 8000)
                {
                    lowPass.cutoffFrequency = 8000;
                }
                if (lowPass.cutoffFrequency > 700)
                {
                    lowPass.cutoffFrequency -= Time.deltaTime*5000;
                }
                if (lowPass.cutoffFrequency < 700)
                {
                    lowPass.cutoffFrequency = 700;
                }

                if (!blur.enabled)
                {
                    blur.enabled = true;
                }

                // blurIterations accumulates seconds and its rounded value is added on every
                // frame, so the blur grows faster over time: nothing for roughly the first half
                // second, then one per frame, then two per frame after about 1.5 s.
                if (blur.iterations < 30)
                {
                    blurIterations += Time.deltaTime;
                    blur.iterations += Mathf.RoundToInt(blurIterations);
                }
            }

        }
        if (balls > 0 && gameOver)
        {
            gameOver = false;
        }

        // Runs the fade pulse that Calculation starts on each countdown tick: up to full opacity,
        // then back down to zero.
        if (increaseO)
        {
            ctOpacity += 2.3f*Time.deltaTime;
            calculationText1.color = new Color(calculationText1.color.r, calculationText1.color.g, calculationText1.color.b, ctOpacity);
            // Both digits take the first text's RGB so they fade as one color.
            calculationText2.color = new Color(calculationText1.color.r, calculationText1.color.g, calculationText1.color.b, ctOpacity);

            if (ctOpacity >= 1)
            {
                decreaseO = true;
                increaseO = false;
            }
        }
        if (decreaseO)
        {
            ctOpacity -= 2.3f*Time.deltaTime;
            calculationText1.color = new Color(calculationText1.color.r, calculationText1.color.g, calculationText1.color.b, ctOpacity);
            calculationText2.color = new Color(calculationText1.color.r, calculationText1.color.g, calculationText1.color.b, ctOpacity);

            if (ctOpacity <= 0)
            {
                decreaseO = false;
            }
        }

        if (Network.isServer || Network.isClient || splitscreen)
        {
            // Ends a timed versus or splitscreen match when the countdown reaches 0:00; this state
            // also makes OnGUI show the Menu button for that case.
            if (limitedTime && pMinutes == 0 && pSeconds == 0 && gameStarted)
            {
                CancelInvoke("GameTimer");
                gameOver = true;
                gameStarted = false;
            }
        }

        // Stops the singleplayer stopwatch so the timer label, and the time saved with the score,
        // freeze at the moment of game over.
        if (gameOver && gameStarted && !multiplayer && IsInvoking("PlayedTime"))
        {
            CancelInvoke("PlayedTime");
        }

        if (showGJLeaderboards)
        {
            // Looks the button up by its instance name until it exists, then tints it with
            // imgColor1 on every frame.
            if (img1 == null)
            {
                if (GameObject.Find("TableButton(Clone)") != null)
                {
                    img1 = GameObject.Find("TableButton(Clone)").GetComponent<Image>();
                }
            }
            else
            {
                img1.color = imgColor1;
            }
        }
        
    }

    /// <summary>
    /// Immediate-mode GUI, drawn and handled anew on every GUI event; a button returns true only in
    /// the event where it was clicked.
    /// </summary>
    void OnGUI()
    {
        GUI.skin = guiskin;
        // Every menu control is 300 wide and centered horizontally.
        float x = Screen.width / 2 - 150;

        if (showMenu)
        {
            if (GUI.Button(new Rect(x, 100, 300, 40), "Singleplayer"))
            {
                menuBackground.SetActive(false);
                menuBackground2.SetActive(false);
                singleplayerGame.SetActive(true);
                showMenu = false;
                // Starts the countdown ticks; the fourth tick starts the game.
                InvokeRepeating("Calculation", 1, 1);
            }
            if (GUI.Button(new Rect(x, 150, 300, 40), "Multiplayer"))
            {
                menuBackground.SetActive(false);
                menuBackground2.SetActive(true);
                Menubackgroudchangeexplosion.Emit();
                showMenu = false;
                showMultiplayerMenu = true;
            }
            if (GUI.Button(new Rect(x, 200, 300, 40), "Settings"))
            {
                showMenu = false;
                showSettings = true;
            }
            if (GUI.Button(new Rect(x, 250, 300, 40), "Credits"))
            {
                showMenu = false;
                showCredits = true;
            }
            if (GUI.Button(new Rect(x, 300, 300, 40), "Leaderboards"))
            {
                GameJolt.UI.Manager.Instance.ShowLeaderboards();
                showMenu = false;
                showGJLeaderboards = true;
            }

            if (useOnlineScores)
            {
                onlineScores = GUI.Toggle(new Rect(x, 350, 300, 30), onlineScores, "Online scores");
            }
            // Shows the online list only when it is both chosen and available; the empty fallback
            // covers a chosen list that was never filled.
            string[] shownScores = (onlineScores && useOnlineScores ? listOfScoresO : listOfScores) ?? new string[0];
            // Content height is 30 per row, so the 200-high view scrolls once there are more than
            // six records.
            scrollPosition = GUI.BeginScrollView(new Rect(x, 390, 300, 200), scrollPosition, new Rect(0, 0, 280, shownScores.Length * 30));
            selectedScore = GUI.SelectionGrid(new Rect(0, 0, 280, shownScores.Length * 30), selectedScore, shownScores, 1, scoreboardList);
            GUI.EndScrollView();
            if (GUI.Button(new Rect(x, 600, 300, 30), "Delete scores"))
            {
                if (onlineScores && useOnlineScores)
                {
                    deleteOnlineScores = true;
                }
                else
                {
                    deleteScores = true;
                }
            }
        }
        else if (showMultiplayerMenu)
        {
            limitedTime = GUI.Toggle(new Rect(x, 100, 300, 30), limitedTime, "Limited time");
            // Splitscreen runs both players on one machine with two cameras and no network. It
            // still sets multiplayer, so Update's multiplayer branch and the second set of wall
            // lights apply.
            if (GUI.Button(new Rect(x, 140, 300, 40), "Splitscreen"))
            {
                splitscreen = true;
                multiplayer = true;
                multiplayerGame.SetActive(true);
                cam1.SetActive(true);
                cam2.SetActive(true);
                splitScreenLight.enabled = true;
                menuBackground2.SetActive(false);
                showMultiplayerMenu = false;
                InvokeRepeating("Calculation", 1, 1);
            }
            // TryParse writes 0 into listenPort when the field does not hold a number.
            int.TryParse(GUI.TextField(new Rect(x, 200, 140, 30), listenPort.ToString()), out listenPort);
            if (GUI.Button(new Rect(x + 160, 200, 140, 30), "Host"))
            {
                menuBackground2.SetActive(false);
                // Allows one incoming connection; Update picks up the new server state and
                // switches to the multiplayer game.
                Network.InitializeServer(1, listenPort, false);
            }
            remoteIP = GUI.TextField(new Rect(x, 250, 300, 30), remoteIP);
            int.TryParse(GUI.TextField(new Rect(x, 290, 140, 30), remotePort.ToString()), out remotePort);
            if (GUI.Button(new Rect(x + 160, 290, 140, 30), "Join"))
            {
                menuBackground2.SetActive(false);
                Network.Connect(remoteIP, remotePort);
            }
            if (GUI.Button(new Rect(x, 340, 300, 40), "Back"))
            {
                menuBackground2.SetActive(false);
                menuBackground.SetActive(true);
                showMultiplayerMenu = false;
                showMenu = true;
            }
        }
        else if (showSettings)
        {
            for (int i = 0; i < QualitySettings.names.Length; i++)
            {
                if (GUI.Button(new Rect(x, 100 + i * 35, 300, 30), QualitySettings.names[i]))
                {
                    QualitySettings.SetQualityLevel(i);
                    PlayerPrefs.SetInt("QLevel", i);
                }
            }
            // The control buttons start below the quality buttons: with six quality levels this is
            // 110 + 6 × 35 = 320.
            float y = 110 + QualitySettings.names.Length * 35;
            player2Controls = GUI.Toggle(new Rect(x, y, 300, 30), player2Controls, "Player 2");
            if (!player2Controls)
            {
                ControlButton(new Rect(x, y + 40, 300, 30), "Move left: " + cButton1, ref setControl1);
                ControlButton(new Rect(x, y + 75, 300, 30), "Move right: " + cButton2, ref setControl2);
                ControlButton(new Rect(x, y + 110, 300, 30), "Push: " + cButton3, ref setControl3);
                ControlButton(new Rect(x, y + 145, 300, 30), "Shoot: " + cButton4, ref setControl4);
            }
            else
            {
                ControlButton(new Rect(x, y + 40, 300, 30), "Move left: " + cButton1P2, ref setControl1P2);
                ControlButton(new Rect(x, y + 75, 300, 30), "Move right: " + cButton2P2, ref setControl2P2);
                ControlButton(new Rect(x, y + 110, 300, 30), "Push: " + cButton3P2, ref setControl3P2);
                ControlButton(new Rect(x, y + 145, 300, 30), "Shoot: " + cButton4P2, ref setControl4P2);
            }
            // All eight bindings are polled on every event, whatever the Player 2 toggle shows. A
            // binding left waiting therefore still captures a key after the toggle flips, and one
            // key press binds every binding that is waiting at that time.
            moveLeft = SetControl(moveLeft, ref setControl1, ref cButton1, "moveLeft");
            moveRight = SetControl(moveRight, ref setControl2, ref cButton2, "moveRight");
            push = SetControl(push, ref setControl3, ref cButton3, "push");
            shoot = SetControl(shoot, ref setControl4, ref cButton4, "shoot");
            moveLeft2 = SetControl(moveLeft2, ref setControl1P2, ref cButton1P2, "moveLeft2");
            moveRight2 = SetControl(moveRight2, ref setControl2P2, ref cButton2P2, "moveRight2");
            push2 = SetControl(push2, ref setControl3P2, ref cButton3P2, "push2");
            shoot2 = SetControl(shoot2, ref setControl4P2, ref cButton4P2, "shoot2");
            if (GUI.Button(new Rect(x, y + 190, 300, 40), "Back"))
            {
                showSettings = false;
                showMenu = true;
            }
        }
        else if (showCredits)
        {
            GUI.Label(new Rect(x, 100, 300, 30), "Music");
            hyperLinkRect = new Rect(x, 140, 300, 30);
            // Opens the credited music link in the browser.
            if (GUI.Button(hyperLinkRect, hyperLink1))
            {
                Application.OpenURL(hyperLink1);
            }
            if (GUI.Button(new Rect(x, 190, 300, 40), "Back"))
            {
                showCredits = false;
                showMenu = true;
            }
        }
        else if (showGJLeaderboards)
        {
            if (GUI.Button(new Rect(x, Screen.height - 60, 300, 40), "Back"))
            {
                showGJLeaderboards = false;
                showMenu = true;
            }
        }
        else
        {
            if (singleplayerGame.activeSelf)
            {
                if (gameStarted)
                {
                    // Example: 1 minute, 5 seconds and 7 hundredths reads 1:05.07; Save stores
                    // this text as the record's time.
                    timerLabel.text = string.Format("{0}:{1:00}.{2:00}", pMinutes, pSeconds, pMseconds);
                }
                else
                {
                    // Until the countdown finishes, a full-screen box shows the tutorial image.
                    GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", tutorialImg);
                }
            }
            if (multiplayer && limitedTime)
            {
                GUI.Label(new Rect(Screen.width / 2 - 50, 10, 100, 40), string.Format("{0}:{1:00}", pMinutes, pSeconds), timerStyle);
            }

            if (gameOver && !multiplayer)
            {
                // Names are capped at 20 characters.
                playerName = GUI.TextField(new Rect(x, 200, 300, 40), playerName, 20, nameStyle);
                if (useOnlineScores)
                {
                    saveToOnline = GUI.Toggle(new Rect(x, 250, 300, 30), saveToOnline, "Save online");
                }
                if (showSaveButton && GUI.Button(new Rect(x, 290, 300, 40), "Save"))
                {
                    // The shown score, and the elapsed time as the timer label reads it.
                    string entry = playerName + ";" + (scores + 12) + ";" + timerLabel.text + "_";
                    // Appends to the existing record string; Start parses it on the next load.
                    PlayerPrefs.SetString("scores", PlayerPrefs.GetString("scores") + entry);
                    showSaveButton = false;
                    if (isSignedIn)
                    {
                        // Submits the shown score to the leaderboard for signed-in users; the
                        // callback only logs the outcome.
                        GameJolt.API.Scores.Add(scores + 12, (scores + 12).ToString(), scoreTable, "", scoreAddedCallback);
                    }
                    if (saveToOnline && useOnlineScores)
                    {
                        // The online save reloads the scene itself once its request completes;
                        // otherwise the reload happens at once.
                        StartCoroutine(SaveScoreOnline(entry));
                    }
                    else
                    {
                        Application.LoadLevel(0);
                    }
                }
                if (GUI.Button(new Rect(x, 340, 300, 40), "Menu"))
                {
                    Application.LoadLevel(0);
                }
            }
            // A timed versus game is over once its timer has run down and stopped the game.
            if (multiplayer && limitedTime && !gameStarted && pMinutes == 0 && pSeconds == 0)
            {
                if (GUI.Button(new Rect(x, 340, 300, 40), "Menu"))
                {
                    // Closes the network session before returning to the first scene.
                    Network.Disconnect();
                    Application.LoadLevel(0);
                }
            }
        }
    }

    /// <summary>
    /// Draws a binding button; a click only marks that binding as waiting, and SetControl captures
    /// the key on a later key event.
    /// </summary>
    void ControlButton(Rect position, string text, ref bool waiting)
    {
        if (GUI.Button(position, text))
        {
            waiting = true;
        }
    }

    /// <summary>
    /// While waiting, the next key pressed becomes the binding: its label and the pref Start reads.
    /// </summary>
    KeyCode SetControl(KeyCode key, ref bool waiting, ref string label, string prefName)
    {
        // Any key event counts, key down or key up, and the pref is written at once, so the new
        // binding survives a restart.
        if (waiting && Event.current.isKey)
        {
            key = Event.current.keyCode;
            label = key.ToString();
            PlayerPrefs.SetString(prefName, label);
            waiting = false;
        }
        return key;
    }

    IEnumerator SetGameOver(float wait)
    {
        yield return new WaitForSeconds(wait);
        gameOver = true;
    }
    /// <summary>
    /// A client that loses its server returns to the first scene.
    /// </summary>
    void OnDisconnectedFromServer()
    {
        Application.LoadLevel(0);
    }
    /// <summary>
    /// Only the host acts: when the peer leaves, it closes its server and returns to the first
    /// scene.
    /// </summary>
    void OnPlayerDisconnected()
    {
        if (Network.isServer)
        {
            Network.Disconnect();
            Application.LoadLevel(0);
        }
    }

    /// <summary>
    /// Countdown tick, run every second by InvokeRepeating. Each of the first three calls shows the
    /// digit text for this player's side, plays the next countdown clip and displays 3, 2, then 1.
    /// The fourth call spawns the first ball, picks a random looping track, starts the timer or the
    /// stopwatch, sets gameStarted and cancels its own repeating call.
    /// </summary>
    void Calculation()
    {
        if (multiplayer)
        {
            if (splitscreen)
            {
                calculationText1.gameObject.SetActive(true);
                calculationText2.gameObject.SetActive(true);
            }
            else if (Network.isServer)
            {
                calculationText1.gameObject.SetActive(true);
            }
            else
            {
                calculationText2.gameObject.SetActive(true);
            }
        }
        else
        {
            calculationText1.gameObject.SetActive(true);
        }
        // Stops the previous clip so each tick's sound starts cleanly; looping is turned back on
        // only for the music.
        au.loop = false;
        au.Stop();
        if (soundNumber < 3)
        {

            au.clip = calculationSounds[soundNumber];
            au.Play();
            soundNumber += 1;
        }
        else
        {
            // Networked games spawn the first ball only on the server, and Network.Instantiate
            // gives the client its copy.
            if (Network.isServer && !gameOver)
            {

                Network.Instantiate(multiplayerBall, transform.position, transform.rotation, 0);
            }
            if (!Network.isServer && !Network.isClient)
            {
                if (splitscreen)
                {
                    if (!gameOver)
                    {
                        Instantiate(ball, transform.position, transform.rotation);
                    }
                }
                else
                {
                    // In singleplayer the ball is also added to the balls list of the object named
                    // Player.
                    var b = Instantiate(ball, transform.position, transform.rotation) as GameObject;
                    GameObject.Find("Player").GetComponent<Player>().balls.Add(b.transform);
                }
            }

            if (limitedTime)
            {
                // Only the server and splitscreen run the countdown timer; clients receive its
                // values through UpdateTimer.
                if (Network.isServer || splitscreen)
                {
                    InvokeRepeating("GameTimer", 1, 1);
                }
            }

            au.clip = music[UnityEngine.Random.Range(0, music.Length)];
            au.Play();

            au.loop = true;
            au.outputAudioMixerGroup = amg;

            gameStarted = true;
            showMenu = false;
            calculationText1.gameObject.SetActive(false);
            calculationText2.gameObject.SetActive(false);

            if (gameStarted)
            {
                if (singleplayerGame.activeSelf)
                {
                    pMinutes = 0;
                    pSeconds = 0;
                    pMseconds = 0;
                    InvokeRepeating("PlayedTime", 0.01f,0.01f);
                }
            }

            CancelInvoke("Calculation");
        }
        // The text is 4 - soundNumber after the increment: the first tick shows 3 and the third
        // shows 1.
        calculationText1.text = (4-soundNumber).ToString();
        calculationText2.text = (4-soundNumber).ToString();
        // Restarts the fade pulse from fully transparent.
        ctOpacity = 0;
        decreaseO = false;
        increaseO = true;

    }

    /// <summary>
    /// Second clock for the drift check in Update; like playTime, it advances only while a game
    /// runs.
    /// </summary>
    void GameSecond()
    {
        if (gameStarted)
        {
            playTime2 += 0.001f;
        }
    }

    /// <summary>
    /// Counts down once per second, so 1:00 becomes 0:59, and changes nothing at 0:00; Update then
    /// sees both values at zero and ends the match.
    /// </summary>
    void GameTimer()
    {
        if (pSeconds > 0)
        {
            pSeconds--;
        }
        else if(pMinutes > 0)
        {
            pMinutes--;
            pSeconds = 59;
        }

        if (Network.isServer)
        {
            // The server pushes every new value to the client so both display the same time.
            GetComponent<NetworkView>().RPC("UpdateTimer", RPCMode.Others, pMinutes, pSeconds);
        }

    }

    /// <summary>
    /// Stopwatch step every 0.01 s: pMseconds carries into seconds after 99, and seconds carry into
    /// minutes after 59, so 0:59.99 becomes 1:00.00.
    /// </summary>
    void PlayedTime()
    {
        pMseconds++;
        if (pMseconds > 99)
        {
            pSeconds++;
            pMseconds = 0;
        }
        if (pSeconds > 59)
        {
            pMinutes++;
            pSeconds = 0;
        }
    }

    /// <summary>
    /// Client-side receiver for the server's timer; the first call also turns on limitedTime, so
    /// the client shows the timer and can end the match itself.
    /// </summary>
    [RPC]
    void UpdateTimer(int min, int sec)
    {
        pMinutes = min;
        pSeconds = sec;
        if(!limitedTime)
        {
            limitedTime = true;
        }
    }

    /// <summary>
    /// Logs whether the leaderboard submission from Save succeeded.
    /// </summary>
    private static Action<bool> scoreAddedCallback = delegate(bool success)
    {
        Debug.Log(string.Format("Score Add {0}.", success ? "Successful" : "Failed"));
    };

    private static Action<bool> onlineScoreAddedCallback = delegate(bool success) 
    {
       Debug.Log(string.Format("Score Add {0}.", success ? "Successful" : "Failed"));
    };
}
