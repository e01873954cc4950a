// The host's part, standing in for Unity: builds MainScene from blank placeholders, runs the frames and turns typed
// commands into the player's taps and button presses, then prints one line of what the screen shows.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Game seconds per frame. Every handled command runs one frame of 0.02 s and wait runs more,
    /// so 50 frames make one second.
    /// </summary>
    public const float Step = 0.02f;
    /// <summary>
    /// Build copies this into PlayerPrefs' sibling PlayerP2PNet.p2pAddress, so Main must set it
    /// from --peer before Build runs. It stays empty when --peer is absent.
    /// </summary>
    public static string peerAddress = "";
    public static int peerPort = 7777;

    /// <summary>
    /// Passing false to SetParent keeps the new object's local position at zero under its parent.
    /// </summary>
    static GameObject Child(string mName, GameObject mParent)
    {
        GameObject mObj = new GameObject(mName);
        mObj.transform.SetParent(mParent.transform, false);
        return mObj;
    }

    static T Add<T>(string mName, GameObject mParent) where T : Component, new()
    {
        return Child(mName, mParent).AddComponent<T>();
    }

    /// <summary>
    /// Engine.Asset keeps this object out of the scene, so the component added here gets no Awake,
    /// Start or Update until Instantiate copies it into the scene.
    /// </summary>
    static GameObject Prefab<T>(string mName) where T : Component, new()
    {
        GameObject mObj = Engine.Asset(mName);
        mObj.AddComponent<T>();
        return mObj;
    }

    /// <summary>
    /// Items filters on the itemType set here: the stick is 0, the block 1 and the stone 2. Each
    /// clone of these prefabs copies the value.
    /// </summary>
    static GameObject Item(string mName, int mType)
    {
        GameObject mObj = Prefab<BlockManager>(mName);
        mObj.GetComponent<BlockManager>().itemType = mType;
        return mObj;
    }

    /// <summary>Loads MainScene with its data folder and runs its first frame.</summary>
    public static void Build(string mDataPath)
    {
        // PlayerPrefs.Save writes its file into this folder, so the folder must exist. Creating it
        // does nothing if it is already there.
        Directory.CreateDirectory(mDataPath);
        // This is set before any component is added, because each AddComponent below runs Awake at
        // once, and PlayerPrefs loads the file under this path the next time a key is read.
        Application.persistentDataPath = mDataPath;
        // Destroys the root objects of any earlier scene and drops pending coroutines and delayed
        // destroys, so the objects made below start in an empty scene.
        SceneManager.LoadScene("MainScene");
        GameObject mGame = new GameObject("GameController");
        // Every manager shares one object. Each AddComponent runs Awake immediately, so the static
        // instance fields are set for the lines below. Start waits for the frame at the end of
        // Build, when every field here is filled in.
        MainController mMain = mGame.AddComponent<MainController>();
        GlobalGameHelper mHelper = mGame.AddComponent<GlobalGameHelper>();
        mGame.AddComponent<ScoreManager>();
        SoundManager mSound = mGame.AddComponent<SoundManager>();
        PlayerP2PNet mNet = mGame.AddComponent<PlayerP2PNet>();
        mNet.p2pAddress = peerAddress;
        mNet.p2pPort = peerPort;
        PlayerController mPlayer = mGame.AddComponent<PlayerController>();

        mHelper.colors = new Color[] { new Color(0.3f, 0.6f, 0.4f), new Color(0.8f, 0.5f, 0.2f) };
        mSound.soundSource = Add<AudioSource>("Sound", mGame);
        mSound.musicSource = Add<AudioSource>("Music", mGame);
        mSound.tapAudio = new AudioClip { name = "tap" };
        mSound.errorAudio = new AudioClip { name = "error" };
        mSound.gameOver = new AudioClip { name = "gameOver" };
        mSound.gameOverSuccess = new AudioClip { name = "gameOverSuccess" };
        mSound.beginMusic = new AudioClip { name = "beginMusic" };
        mSound.gameMusic = new AudioClip { name = "gameMusic" };

        GameObject mCanvas = new GameObject("Canvas");
        // Twelve pages, Page0 to Page11. Show reports the indices of the active ones.
        mMain.gamePages = Enumerable.Range(0, 12).Select(i => Child("Page" + i, mCanvas)).ToArray();
        // Index 0 is the Play panel that Menu checks, and index 1 is the continue panel.
        // MainController.GamePrepare(n) shows panel n-1 and hides the other.
        mMain.preparePanels = new GameObject[] { Child("PreparePlay", mCanvas), Child("PrepareContinue", mCanvas) };
        // Only Page0 and the Play panel stay on, so the first Show prints pages 0 and Menu is
        // true.
        foreach (GameObject mPage in mMain.gamePages.Skip(1).Concat(mMain.preparePanels.Skip(1))) mPage.SetActive(false);
        mPlayer.scoreTxt = Add<Text>("Score", mCanvas);
        mPlayer.levelTxt = Add<Text>("Level", mCanvas);
        mPlayer.hintTotalText = Add<Text>("HintTotal", mCanvas);
        mPlayer.helpText = Add<Text>("HelpText", mCanvas);
        mPlayer.helpFinger = Add<Image>("HelpFinger", mCanvas);
        mPlayer.bgPanel0 = Add<Image>("BgPanel0", mCanvas).gameObject;
        mPlayer.bgPanel1 = Child("BgPanel1", mCanvas);
        mPlayer.hintStorePanel = Child("HintStore", mCanvas);
        mPlayer.hintBtn = Add<Button>("HintBtn", mCanvas);
        mPlayer.hintBtn.image = mPlayer.hintBtn.gameObject.AddComponent<Image>();
        Add<Image>("Image", mPlayer.hintBtn.gameObject);

        mPlayer.gameCameraMain = Add<Camera>("Main Camera", mGame);
        // mGame sits at the origin, so the world position (0, 12, 0) is also the camera's local
        // position.
        mPlayer.gameCameraMain.transform.position = new Vector3(0, 12, 0);
        mPlayer.groundParent = new GameObject("Ground");
        mPlayer.planetParent = new GameObject("Planets");
        mPlayer.gameStartTrees = new GameObject[] { new GameObject("StartTree0"), new GameObject("StartTree1") };
        mPlayer.levelTreesPrefab = new GameObject[] { Engine.Asset("Tree0"), Engine.Asset("Tree1") };
        mPlayer.planetPrefab = Prefab<MeshRenderer>("Planet");
        mPlayer.planetPrefab2 = Prefab<MeshRenderer>("Planet2");
        mPlayer.blockPrefab = Item("Block", 1);
        mPlayer.stonePrefab = Item("Stone", 2);
        mPlayer.stoneEffectPrefab = Prefab<ParticleSystem>("StoneEffect").GetComponent<ParticleSystem>();
        mPlayer.stickPrefab = Item("Stick", 0);
        // Stick prefab children: Body, and Status holding an inactive Shield. Clones copy children
        // and their active flags, so each new stick starts with the shield hidden.
        Child("Body", mPlayer.stickPrefab);
        Add<MeshRenderer>("Shield", Child("Status", mPlayer.stickPrefab)).gameObject.SetActive(false);

        // Registers Stick_0 to Stick_9 under these paths for Resources.Load. A path that isn't
        // registered loads as null.
        for (int i = 0; i < 10; i++) Engine.AddResource("3rd/Stick/Stick_" + i, Prefab<Animator>("Stick_" + i));
        Engine.AddResource("Selrelia/Game/HelpMarkPrefab", Prefab<SpriteRenderer>("HelpMark"));
        Engine.AddResource("Selrelia/Images/Btn/SpeedFast", new Sprite { name = "SpeedFast" });
        Engine.AddResource("Selrelia/Images/Btn/SpeedNormal", new Sprite { name = "SpeedNormal" });
        // The first frame runs Start for every live behaviour, now that all the fields above are
        // wired, then Update, coroutines and tweens.
        Engine.Frame(Step);
    }

    /// <summary>The Play, world and two-player buttons are on the prepare screen, open at the start.</summary>
    static bool Menu()
    {
        // GamePrepare(2) hides this panel while the continue prompt is up, so play, world and p2p
        // do nothing then.
        return MainController.instance.preparePanels[0].activeSelf;
    }

    /// <summary>Runs one command as the player's touch or button press and returns what the screen shows.</summary>
    public static string Run(string mCommand)
    {
        // Splitting drops repeated spaces, so "  wait   2 " gives wait and 2. An empty command
        // gives no words, FirstOrDefault yields null and the default branch answers.
        string[] mWords = mCommand.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        PlayerController mPlayer = PlayerController.instance;
        MainController mMain = MainController.instance;
        switch (mWords.FirstOrDefault())
        {
            case "play":
                // The press reaches Input only in the frame run at the end of Run, after GamePlay
                // has had its chance to start the game.
                Engine.Press();
                if (Menu()) mMain.GamePlay();
                break;
            case "world":
                // The world number is the second word. int.Parse throws on a missing or
                // non-numeric value, and nothing here catches it.
                if (Menu()) mMain.GameChooseWorld(int.Parse(mWords[1]));
                break;
            case "hint":
                // Acts only as a real click could: the button must be enabled and shown through
                // all its parents.
                if (mPlayer.hintBtn.enabled && mPlayer.hintBtn.gameObject.activeInHierarchy) mPlayer.GameHintBtnClicked();
                break;
            case "buyhint":
                if (mPlayer.hintStorePanel.activeInHierarchy) mPlayer.HintStoreBuyWithCoin();
                break;
            case "closestore":
                mPlayer.hintStorePanel.SetActive(false);
                break;
            case "continue":
                // Continue and giveup need panel 1, the one GamePrepare(2) opens.
                if (mMain.preparePanels[1].activeSelf) mMain.GameContinue();
                break;
            case "giveup":
                if (mMain.preparePanels[1].activeSelf) mMain.GameGiveUp();
                break;
            case "p2p":
                if (Menu()) PlayerP2PNet.instance.GameP2PStart();
                break;
            case "tap":
                // GameOneTap runs at once. The press also makes Input.GetMouseButtonDown(0) true
                // in the frame run at the end of Run.
                Engine.Press();
                mPlayer.GameOneTap();
                break;
            case "wait":
                // t starts at one step, so "wait 1" runs about 49 frames here (float sums can
                // shift this by one). With the frame after the switch, that is about one second.
                // "wait 0.02" runs only that last frame.
                for (float t = Step; t < float.Parse(mWords[1]); t += Step) Engine.Frame(Step);
                break;
            default:
                // Returns before the frame below, so an unknown command leaves game time
                // unchanged.
                return "unknown command: " + mCommand;
        }
        // Every handled command advances one frame before the screen is read, even when its check
        // stopped the action.
        Engine.Frame(Step);
        return Show();
    }

    /// <summary>The blocks (1) or stones (2) on the ground.</summary>
    public static BlockManager[] Items(int mType)
    {
        // Only direct children of groundParent count. Children without a BlockManager give null
        // and fail the first test, and items whose itemStatus is -1 are left out.
        Transform mGround = PlayerController.instance.groundParent.transform;
        return Enumerable.Range(0, mGround.childCount).Select(i => mGround.GetChild(i).GetComponent<BlockManager>())
            .Where(b => b && b.itemType == mType && b.itemStatus != -1).ToArray();
    }

    public static string Show()
    {
        PlayerController mPlayer = PlayerController.instance;
        MainController mMain = MainController.instance;
        // Joins the active page indices with commas, then adds store when the hint store's own
        // flag is on. For example, pages 0 and 5 with the store open give 0,5,store.
        string mPages = string.Join(",", Enumerable.Range(0, 12).Where(i => mMain.gamePages[i].activeSelf)) + (mPlayer.hintStorePanel.activeSelf ? ",store" : "");
        // stick shows the stick object's local position to two decimals, or - when there is none
        // or it was destroyed.
        return string.Format("state {0} | score {1} | level {2} | hints {3} | pages {4} | prepare {5} | stones {6} | stick {7}",
            mMain.gameIsRunning, mPlayer.scoreTxt.text, mPlayer.levelTxt.text.Trim(), mPlayer.hintTotalText.text, mPages,
            mMain.gameIsPrepared, Items(2).Length, mPlayer.stickObject ? mPlayer.stickObject.transform.localPosition.ToString() : "-");
    }

    public static void Main(string[] mArgs)
    {
        // Options are matched by exact text anywhere in the arguments. --data and --port take the
        // next argument, which must exist, and the data folder defaults to data.
        int mData = Array.IndexOf(mArgs, "--data");
        int mPeer = Array.IndexOf(mArgs, "--peer");
        int mPort = Array.IndexOf(mArgs, "--port");
        if (mPeer >= 0) peerAddress = mPeer + 1 < mArgs.Length && !mArgs[mPeer + 1].StartsWith("--") ? mArgs[mPeer + 1] : "127.0.0.1";
        if (mPort >= 0) peerPort = int.Parse(mArgs[mPort + 1]);
        Build(mData >= 0 ? mArgs[mData + 1] : "data");
        Console.WriteLine(Show());
        string mLine;
        while ((mLine = Console.ReadLine()) != null)
        {
            // Blank lines run no frame. The loop ends when ReadLine returns null at the end of
            // input.
            if (mLine.Trim().Length > 0) Console.WriteLine(Run(mLine));
        }
    }
}
