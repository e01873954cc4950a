/*
 * Runs one round of a tap game in which a character model (the stick) circles a pivot point on the
 * ground, and each tap reverses the spin and moves the pivot to the mirror point across the stick.
 * GameStart clears the old scene, picks the stick, and sets MainController.gameIsRunning after
 * building one of two layouts: an endless 2x2 tile grid, scattered with hash-placed blocks and
 * stones in local world-0 rounds, or a chain of small planet tiles with a score target in other
 * worlds. Update advances the orbit each frame, ends endless rounds when the stick leaves the map,
 * bounces it off planet edges in level rounds, and moves drifting blocks. GameOver is started from
 * Update or when ScoreManager reports the target reached; it plays the end animation, saves level
 * progress and may offer a continue that GameRestart resumes. Hints, bought with coins, grant a
 * timed shield through GamePowerUp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.IO;

public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// 0 runs a local round; any positive value hands movement, taps and game over to
    /// PlayerP2PNet's network state, and GameStart then draws no blocks or stones locally.
    /// </summary>
    public int gameMode = 0;

    /// <summary>
    /// Continues earned this round. GameOver offers a continue only while this exceeds
    /// gameContinueTotalNow, the number already used, which GameRestart raises. GameStart resets
    /// both to 0.
    /// </summary>
    public float gameContinueTotal { get; private set; }

    public float gameContinueTotalNow { get; private set; }
    
    public Text scoreTxt;
    public Text levelTxt;
    public GameObject[] gameStartTrees;
    public GameObject[] levelTreesPrefab;
    public GameObject stickPrefab;
    public GameObject planetPrefab;
    public GameObject planetPrefab2;
    public GameObject stonePrefab;
    public GameObject blockPrefab;
    public GameObject planetParent;
    public Camera gameCameraMain;
    public ParticleSystem stoneEffectPrefab;
    public string gameMode0Hash = string.Empty;
    #region Stick Attr
    /// <summary>
    /// Side length of each level-mode planet tile. It sets the spacing of the planet chain, the
    /// square that blocks and stones are scattered in, and the half-size test in Update that keeps
    /// the stick on a planet.
    /// </summary>
    private int planet2Size = 8;
    public GameObject stickObject;
    /// <summary>
    /// Cooldown for the off-planet error sound: Update raises it by one after playing the sound and
    /// counts it down by frame time.
    /// </summary>
    private float stickErrorTimer = 0;
    private int gameDrawLevel = 0;
    /// <summary>
    /// In endless and network rounds, the Min/Max X and Z values form the rectangle the stick must
    /// stay inside, and Update ends the round outside it. The widths size the area
    /// GameDrawGetRandPos scatters into. GameStart overwrites all of them.
    /// </summary>
    private float gameDrawMinZ = -5, gameDrawMaxZ = 5, gameDrawMinX = -5, gameDrawMaxX = 5, gameDrawXWidth = 40, gameDrawZWidth = 40, gameDrawLastZ = 0;
    /// <summary>
    /// Counts of blocks, stones and planets to draw; GameStart recomputes them each round from the
    /// mode and level.
    /// </summary>
    private int gameDrawBlockTotal = 20,gameDrawStoneTotal=10,gameDrawPlanetTotal=3;
    public Color[] blockColors;
    /// <summary>
    /// Each spawned block or stone is appended and keeps its index as itemTag. Entries are not
    /// removed when their objects are destroyed, so tags keep matching list indices.
    /// </summary>
    private List<BlockManager> blockManagerList=new List<BlockManager> ();
    private List<BlockManager> stoneManagerList = new List<BlockManager>();
    private Texture[] blockTexture = new Texture[5];
    private int blockTextureType=0;

    /// <summary>
    /// Sign of the stick's angular speed, -1 or +1. It is flipped by each tap and by a bounce off a
    /// planet edge.
    /// </summary>
    private int stickSpeedDirection = -1;
    /// <summary>
    /// Angular speed in radians per second used by the orbit step in Update.
    /// </summary>
    private float stickSpeed = 1;
    /// <summary>
    /// Distance between the stick and its pivot stickRadiusCenterPos; a tap moves the pivot but
    /// keeps this distance.
    /// </summary>
    private float stickRadius = 1;
    private Vector3 stickRadiusCenterPos = Vector3.zero;
    #endregion

    #region Game Level Attr
    /// <summary>
    /// Level state is static so other scripts and later instances can read it. A levelTarget of 0
    /// means an endless round with no score goal.
    /// </summary>
    public static int levelTarget = 0;
    public static int level = 0;
    public static int levelMax = 0;
    public static int world = 0;
    /// <summary>
    /// Number of starts of the highest reached level. It is read from and written back to
    /// GlobalHelper's level data and feeds the continue allowance.
    /// </summary>
    public static int levelMaxPlayTimes = 0;
    public int gameOverType = 0;//0 not achevie 1 and passed
    #endregion
    #region Game Hint Attr
    public Text hintTotalText;
    /// <summary>
    /// Coin cost of one hint in HintStoreBuyWithCoin.
    /// </summary>
    public static int hintPrice = 10;
    public GameObject hintStorePanel;
    public Image hintCoinBar, hintVideoBar, hintStoreBar;
    public Button hintBtn;
    /// <summary>
    /// Resting position of the hint button, saved in Start so GameStart can snap it back after the
    /// intro slide.
    /// </summary>
    private Vector2 hintBtnStartPos = Vector2.zero;
    public static int hintIsUsed = 0;
    #endregion
    #region Game Bg Object
    public GameObject bgPanel0;
    public GameObject bgPanel1;
    public GameObject groundParent;
    private float bgColorTime = 0;
    #endregion
    #region Game Help
    private bool helpIsShowing = false;
    /// <summary>
    /// Tutorial step index; GameOneTap advances it and stops drawing markers from step 5 on.
    /// </summary>
    private int helpStep = 0;
    private float helpStepOneMover = 0;
    public Image helpFinger;
    public Text helpText;
    /// <summary>
    /// Marker drawn at the newest pivot during the tutorial; each tap fades out and destroys the
    /// previous one.
    /// </summary>
    private GameObject helpStepMark;
    #endregion
    /// <summary>
    /// File emptied by GameOver; the path is built once in Start from the world number at that
    /// time.
    /// </summary>
    private string gameSaveDataPath = string.Empty;

    private int stickId = 0;
    /// <summary>
    /// Model index used this round. GameGetStickId chooses it, and it names the Resources prefab
    /// Stick_&lt;id&gt;.
    /// </summary>
    public int stickNowId = 0;
    /// <summary>
    /// Pieces of the comma-separated StickUnlocked preference. The default ",0," splits into three
    /// pieces, with an empty one on each side of 0.
    /// </summary>
    private String[] stickIdArray;
    /// <summary>
    /// Shuffled positions into stickIdArray for random mode. GameGetStickId walks it one step per
    /// call and rebuilds it after its last entry.
    /// </summary>
    private int[] stickRandomArray;
    /// <summary>
    /// Stick used in the previous round. Starting below -1 makes the first network round pick a
    /// stick even when the network status would otherwise skip the choice.
    /// </summary>
    private int stickLastId = -2;

    private string stickUnlocked=string.Empty;
    /// <summary>
    /// Position in stickRandomArray; -1 forces the first random pick to build the array.
    /// </summary>
    private int stickRandomId = -1;

    public static PlayerController instance;
    /// <summary>
    /// Prefix of every hashed string used to place map objects, so the same seed and draw order
    /// reproduce the same map.
    /// </summary>
    public string levelSeeds = string.Empty;
    /// <summary>
    /// Score points needed per extra continue beyond the first. The GameStart default of 10000
    /// keeps extra continues out of reach.
    /// </summary>
    private float gameContinueTotalRate;
    /// <summary>
    /// Upper bound for gameContinueTotal this round.
    /// </summary>
    private int gameContinueTotalMax = 1;
    /// <summary>
    /// Static so they outlive an instance: the last level started and how many times in a row it
    /// was started this session.
    /// </summary>
    private static int gameContinueLastLevel = -1, gameContinueLastLevelPlayTimes = 0;
    /// <summary>
    /// Length of a hint power-up; the shield fade, the button drain and the wait all use it.
    /// </summary>
    private float gamePowerUpMaxTime = 20;//second

    void Awake()
    {
        // Keeps a single controller: a second copy destroys its own GameObject at once, and the
        // first stays as instance.
        if (instance)
        {
            DestroyImmediate (gameObject);
        }
        else
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Setup order matters. AddHint(0) shows the stored hint count without writing it. Level
        // data must be read before the save path uses world. stickIdArray must exist before
        // GameGetStickId or GameContinueCanUseCoin run.
        bgPanel0.GetComponent<Image>().color = GlobalGameHelper.instance.colors[GlobalGameHelper.colorId];
        hintStorePanel.transform.localScale = Vector3.one;
        hintStorePanel.SetActive(false);
        hintBtnStartPos = hintBtn.transform.localPosition;
        AddHint(0);
        GameGetLevelData();
        gameSaveDataPath = Application.persistentDataPath + "/LevelWorld_" + world.ToString() + ".txt";
        stickUnlocked = PlayerPrefs.GetString("StickUnlocked", ",0,");
        stickIdArray = stickUnlocked.Split(',');
        // From here on, score changes from ScoreManager arrive in GameScoreUpdated.
        ScoreManager.ScoreUpdated = GameScoreUpdated;
    }
    /// <summary>
    /// At a score of 3 or more, the continue count is set back to 1. In level mode it is then
    /// raised by one for every gameContinueTotalRate points above 5 and capped at
    /// gameContinueTotalMax. Example: rate 1.7, max 3, score 9 gives floor(4/1.7)=2 extra, so 3.
    /// Below 3 the count keeps the value GameStart gave it. Reaching levelTarget marks success and
    /// starts GameOver.
    /// </summary>
    private void GameScoreUpdated(int mScore)
    {
        if (mScore >= 3)
        {
            gameContinueTotal = 1;
        }
        if (scoreTxt)
        {
            if (levelTarget > 0)
            {
                // Level mode shows the points still needed rather than the score.
                scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString();
                if (gameContinueTotal >= 1)
                {
                    int mNow = Mathf.FloorToInt((mScore - 5) / gameContinueTotalRate);
                    if (mNow > 0)
                    {
                        gameContinueTotal += mNow;
                    }
                    if (gameContinueTotal > gameContinueTotalMax)
                    {
                        gameContinueTotal = gameContinueTotalMax;
                    }
                }
            }
            else
            {
                scoreTxt.text = mScore.ToString();
            }
            if (levelTarget > 0 && mScore >= levelTarget)
            {
                gameOverType = 1;
                StartCoroutine(GameOver());
            }
        }
    }

    /// <summary>
    /// LevelDataRead supplies the level, the highest level and the play count for the saved world,
    /// and the level is raised to at least 1. levelSeeds is rebuilt from world, level and pack, so
    /// each combination draws the same map every time.
    /// </summary>
    public void GameGetLevelData()
    {
        world = PlayerPrefs.GetInt("World", 0);
        int[] mLevel = GlobalHelper.LevelDataRead(world);
        level = mLevel[0];levelMax = mLevel[1];levelMaxPlayTimes = mLevel[2];
        if (level < 1) level = 1;
        levelSeeds=string.Format("world: {0}, level {1}, packId {2} ", world, level, GlobalGameHelper.levelPackId);
    }

    /// <summary>
    /// 是否能使用硬币继续游戏
    /// </summary>
    /// <returns></returns>
    public bool GameContinueCanUseCoin()
    {
        // Needs more than three pieces in stickIdArray (the default list has exactly three) and at
        // least one coin unit.
        if (stickIdArray.Length > 3 && GlobalHelper.GetCoins() >= GlobalGameHelper.coinUnit())
        {
            return true;
        }
        return false;
    }

    public int GameGetStickId()
    {
        // A stored StickId of -1 means random; any other value is used as is. In random mode with
        // an empty StickUnlocked, stickNowId keeps its previous value.
        stickId = PlayerPrefs.GetInt("StickId", 0);
        if (stickId == -1)
        {
            if (stickUnlocked != string.Empty)
            {
                // A list shorter than the default three pieces falls back to stick 0 and saves
                // that choice.
                if (stickIdArray.Length < 3)
                {
                    stickNowId = stickId = 0;
                    PlayerPrefs.SetInt("StickId", 0);
                    PlayerPrefs.Save();
                }
                else
                {
                    // Random mode walks an array built from positions 1 to Length-2 of
                    // stickIdArray, which leaves out the first and last pieces. The array is
                    // rebuilt once its last entry has been used.
                    if (stickRandomId < 0 || stickRandomId >= (stickRandomArray.Length - 1))
                    {
                        stickRandomArray = GlobalHelper.RandomGetArray(1, stickIdArray.Length - 2, stickIdArray.Length - 2);
                        stickRandomId = 0;
                    }
                    else
                    {
                        stickRandomId++;
                    }
                    stickNowId = int.Parse(stickIdArray[stickRandomArray[stickRandomId]]);
                }
                
            }
        }
        else
        {
            stickNowId = stickId;
        }
        return stickNowId;
    }

    #region Game Object Draw
    /// <summary>
    /// 绘制棒棒糖
    /// </summary>
    private GameObject GameDrawOneStick()
    {
        // The model is parented under the prefab's first child. Later Animator lookups go through
        // Find("Body").GetChild(0), so they reach this model when that child is Body. Root motion
        // is off because Update sets the position itself, and the stick starts one radius from the
        // origin pivot.
        GameObject mObj = Instantiate(stickPrefab);
        GameObject mBody = Instantiate(Resources.Load<GameObject>("3rd/Stick/Stick_" + stickNowId.ToString()));
        mBody.transform.SetParent(mObj.transform.GetChild(0), false);
        mBody.GetComponent<Animator>().applyRootMotion = false;
        mObj.transform.SetParent(groundParent.transform, false);
        stickObject = mObj;
        stickObject.transform.localPosition = new Vector3(stickRadius, 0, 0);
        return mObj;
    }

    /// <summary>
    /// 移动摄像头
    /// </summary>
    /// <param name="mIsUpdated">移动到Stick位置</param>
    private void GameDrawCameraPos(bool mIsUpdated = false)
    {
        // Only x and z change, so the camera's height and rotation are kept. With mIsUpdated, the
        // stick's local x and z become the camera's world x and z; without it, the camera returns
        // to x=0, z=0. A missing stick leaves the camera where it is.
        Vector3 oldPos = gameCameraMain.transform.position;
        if (mIsUpdated)
        {
            if (stickObject)
            {
                oldPos.z = stickObject.transform.localPosition.z;
                oldPos.x = stickObject.transform.localPosition.x;
            }

        }
        else
        {
            oldPos.x = 0;
            oldPos.z = 0;
        }
        gameCameraMain.transform.position = oldPos;
    }

    /// <summary>
    /// 绘制游戏地图
    /// </summary>
    /// <returns></returns>
    public IEnumerator GameDrawMap()
    {
        // Waiting a frame lets the children GameStart destroyed, whose Destroy is deferred to the
        // end of the frame, disappear before new blocks are added.
        yield return null;//delay one frame
        float mMathSize = 10000;
        for (int i = 0; i < gameDrawBlockTotal; i++)
        {
            Vector3 mPos = GameDrawGetRandPos();
            mPos.y = 0.08f;
            GameObject mObj = Instantiate(blockPrefab);
            mObj.transform.SetParent(groundParent.transform, false);
            BlockManager mManager = mObj.GetComponent<BlockManager>();
            // itemTag is the block's index in blockManagerList.
            mManager.itemTag = blockManagerList.Count;
            blockManagerList.Add(mManager);
            mObj.transform.localPosition = mPos;
            float mMax = Mathf.Max(Mathf.Abs(mPos.x), Mathf.Abs(mPos.z));
            mManager.itemActionDirection = -1;
            // Blocks farther than 20 units from the centre on either axis may drift. mMax becomes
            // gameDrawLevel plus five times that distance, and the hash modulo 10000*mMax, divided
            // by 10000, gives a rate in [0, mMax) with four decimals. Only rates above 100 move:
            // the direction is the integer part mod 4, and the speed grows with rate/mMax.
            // Example: gameDrawLevel 500 and x=30 give mMax 650, and a rate of 325.5 gives
            // direction 1 (+x) at speed 0.25 + 0.5008*2 ≈ 1.25.
            if (mMax > 20)
            {
                mMax = (gameDrawLevel) + mMax * 5;
                // gameDrawMapId still holds the value just used for this block's position, so the
                // drift hash belongs to the same block.
                float mBlockMoveRate = GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMap mBlockMoveRate " + gameDrawMapId.ToString()) % (int)(mMathSize * mMax) / mMathSize;
                if (mBlockMoveRate > 100)
                {
                    mManager.itemActionDirection = (int)(mBlockMoveRate) % 4;
                    mManager.itemActionSpeed = 0.25f + mBlockMoveRate / mMax * (1 + gameDrawLevel / 500f);
                }
            }
        }
        
        // Stones come after the blocks, each one frame later, and continue the same gameDrawMapId
        // sequence.
        GameDrawStones(gameDrawStoneTotal);
        yield return null;
    }
    /// <summary>
    /// Counter mixed into each hashed position string. GameStart resets it to 0, so a given seed
    /// yields the same sequence of positions.
    /// </summary>
    int gameDrawMapId = 0;
    /// <summary>
    /// 绘制随机地砖基座
    /// </summary>
    /// <returns></returns>
    private Vector3 GameDrawGetRandPos()
    {
        // x falls in [-XWidth/2, XWidth/2) and z in the same span shifted 10 units forward. The
        // hash modulo 10000*width, divided by 10000, keeps four decimals. Example: widths of 70
        // give x in [-35, 35) and z in [-25, 45).
        gameDrawMapId++;
        Vector3 mPos = new Vector3();
        float mMathSize = 10000;
        float mMinX = -gameDrawXWidth / 2;
        float mMinZ = -gameDrawZWidth / 2 + 10;
        mPos.x = mMinX + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMap X " + gameDrawMapId.ToString()) % (int)(mMathSize * gameDrawXWidth) / mMathSize;
        mPos.z = mMinZ + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMap Z " + gameDrawMapId.ToString()) % (int)(mMathSize * gameDrawZWidth) / mMathSize;
        float mMathMin = 3.5f;
        // Points within 3.5 of the origin on both axes are pushed 3.5 further out on each axis,
        // keeping the area around the starting stick free. Example: (1, -2) becomes (4.5, -5.5).
        if (Mathf.Abs(mPos.x) < mMathMin && Mathf.Abs(mPos.z) < mMathMin)
        {
            if (mPos.x < 0)
                mPos.x -= mMathMin;
            else
                mPos.x += mMathMin;

            if (mPos.z < 0)
                mPos.z -= mMathMin;
            else
                mPos.z += mMathMin;
        }
        return mPos;
    }

    /// <summary>
    /// 绘制砖头列表
    /// </summary>
    /// <param name="mTotal"></param>
    private void GameDrawStones(int mTotal)
    {
        // Counts the stones already listed, so it only tops up to mTotal. Each new stone appears
        // one frame later in its own coroutine, so stoneManagerList grows after this method
        // returns.
        int mTotalNow = stoneManagerList.Count;
        while (mTotalNow < mTotal)
        {
            mTotalNow++;
            StartCoroutine(GameDrawOneStone());
        }
    }

    /// <summary>
    /// 绘制砖头
    /// </summary>
    /// <returns></returns>
    private IEnumerator GameDrawOneStone(Vector3 mPos=default(Vector3))
    {
        yield return null;
        // A zero vector, the default, means a random spot is chosen; a stone requested exactly at
        // the origin is placed randomly too.
        if (mPos == Vector3.zero) mPos = GameDrawGetRandPos();
        mPos.y = 0.62f;
        GameObject mBlock = Instantiate(stonePrefab);
        mBlock.transform.SetParent(groundParent.transform, false);
        BlockManager mBlockManager = mBlock.GetComponent<BlockManager>();
        // itemTag is the index in stoneManagerList, which GameDrawDestroyStone receives as mId.
        mBlockManager.itemTag = stoneManagerList.Count;
        stoneManagerList.Add(mBlockManager);
        mBlock.transform.localPosition = mPos;
        yield return null;
    }

    /// <summary>
    /// 移除物品
    /// </summary>
    /// <param name="mId"></param>
    public void GameDrawDestroyStone(int mId,bool mIsScore)
    {
        // When mId is out of range or the stone is already gone, the visuals are skipped, but
        // scored hits are still reported to PlayerP2PNet in network mode. The list entry stays in
        // place so other stones keep matching indices, and the burst effect removes itself after 6
        // seconds.
        if (mId < stoneManagerList.Count && stoneManagerList[mId] && stoneManagerList[mId].gameObject)
        {
            stoneManagerList[mId].itemStatus = -1;//0 normal 1 powerup -1 destory
            ParticleSystem mParticle = Instantiate(stoneEffectPrefab);
            mParticle.transform.SetParent(groundParent.transform,false);
            mParticle.transform.localPosition = stoneManagerList[mId].transform.localPosition;
            Destroy(mParticle.gameObject, 6);
            Destroy(stoneManagerList[mId].gameObject);
        }
        if (mIsScore && gameMode > 0)
        {
            PlayerP2PNet.instance.GameP2PScoreUpdated(ScoreManager.instance.Score,mId);
        }
    }

    /// <summary>
    /// 创建关卡地图
    /// </summary>
    /// <returns></returns>
    private IEnumerator GameDrawMapLevel()
    {
        //clear map
        yield return null;
        // Old planets are destroyed here. The WaitForEndOfFrame below lets them leave the
        // hierarchy, so GetChild(i) afterwards indexes only the new planets in creation order.
        for (int i = 0; i < planetParent.transform.childCount;i++ )
        {
            Destroy(planetParent.transform.GetChild(i).gameObject); 
        }

        //draw planet
        int mDirection = 0;//0,north 1,east 2,west 3,south
        int mLastDirection = mDirection;
        Vector3 lastPos = Vector3.zero;
        int[] mPlanetBlockTotal = new int[gameDrawPlanetTotal];
        int[] mPlanetBlockId = new int[gameDrawPlanetTotal];
        // One tree prefab is chosen per level from the seed.
        int mTreeId = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel Tree ") % levelTreesPrefab.Length);
        for (int i = 0; i < gameDrawPlanetTotal; i++)
        {
            mPlanetBlockTotal[i] = 0;
            mPlanetBlockId[i] = i;
            GameObject obj = Instantiate(planetPrefab2);
            obj.transform.SetParent(planetParent.transform, false);
            obj.GetComponent<MeshRenderer>().material.color = GlobalGameHelper.instance.colors[GlobalGameHelper.colorId];
            if (i > 0)
            {
                // The choices never include south (2). After east only north or east can follow,
                // and after west only north or west, so no planet lands on an earlier one.
                int mDirectionTotal = 3;
                int[] mDirectionIndex = new int[]{ 0, 1, 3 };
                if (mDirection == 1)
                {
                    mDirectionTotal = 2;
                }
                else if (mDirection == 3)
                {
                    mDirectionTotal = 2;
                    mDirectionIndex[1] = 3;
                }
                int mChooseDirection = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel Direction " + i.ToString()) % mDirectionTotal);
                mDirection = mDirectionIndex[mChooseDirection];
                if (mDirection == 0)
                {
                    lastPos.z += planet2Size;
                }
                else if (mDirection == 1)
                {
                    lastPos.x += planet2Size;
                }
                else if(mDirection==3)
                {
                    lastPos.x -= planet2Size;
                }
                /* 画树 */
                if (i > 1 && mLastDirection == mDirection)
                {
                    Vector3 mPos = lastPos;
                    mPos.y = 0f;
                    if (mDirection == 0)
                    {
                        mPos.z -= planet2Size / 2;
                    }
                    else if (mDirection == 1)
                    {
                        mPos.x -= planet2Size / 2;
                    }
                    else if (mDirection == 3)
                    {
                        mPos.x += planet2Size / 2;
                    }
                    GameObject mTree = Instantiate(levelTreesPrefab[mTreeId]);
                    mTree.transform.SetParent(groundParent.transform, false);
                    mTree.transform.localPosition = mPos;
                }
            }
            obj.transform.localPosition = lastPos;
            mLastDirection = mDirection;
        }
        //add block
        yield return new WaitForEndOfFrame();//wait untill planet is drew
        float mMathSize = 10000;
        //ignore first point
        mPlanetBlockId[0] = gameDrawPlanetTotal - 1;
        int mPlanetBlockCanDrawTotal = gameDrawPlanetTotal - 1;
        for (int i = 0; i < (gameDrawBlockTotal); i++)
        {
            // Each block picks a planet from the pool and lands at a hashed offset inside that
            // planet's square. When a planet reaches 12 blocks, it is swap-removed: the last
            // pooled id takes its slot and the pool shrinks by one.
            int mPlanetChooseIndex = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel choose one planet " + i.ToString()) % mPlanetBlockCanDrawTotal);
            Vector3 mPos = Vector3.zero;
            mPos.y = 0.08f;
            float mMinX = -planet2Size / 2;
            float mMinZ = -planet2Size / 2;
            mPos.x = mMinX + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel block X " + i.ToString()) % (int)(mMathSize * planet2Size) / mMathSize;
            mPos.z = mMinZ + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel block Z " + i.ToString()) % (int)(mMathSize * planet2Size) / mMathSize;
            Vector3 mPlanetPos = planetParent.transform.GetChild(mPlanetBlockId[mPlanetChooseIndex]).localPosition;
            mPos.x += mPlanetPos.x;mPos.z += mPlanetPos.z;

            GameObject mObj = Instantiate(blockPrefab);
            mObj.transform.SetParent(groundParent.transform, false);
            BlockManager mManager = mObj.GetComponent<BlockManager>();
            mManager.itemTag = blockManagerList.Count;
            mManager.itemActionDirection = -1;
            blockManagerList.Add(mManager);
            mObj.transform.localPosition = mPos;
            mPlanetBlockTotal[mPlanetBlockId[mPlanetChooseIndex]]++;
            if (mPlanetBlockTotal[mPlanetBlockId[mPlanetChooseIndex]] >= 12)
            {
                mPlanetBlockId[mPlanetChooseIndex] = mPlanetBlockId[mPlanetBlockCanDrawTotal-1];
                mPlanetBlockCanDrawTotal--;
            }
        }
        //add stone
        float mStoneDrawSize = planet2Size - 0.5f;
        for (int i = 0; i < (gameDrawStoneTotal); i++)
        {
            // The index is hash mod (total-1), with 0 replaced by the last planet, so stones also
            // avoid the start planet.
            int mPlanetChooseIndex = (int)(GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel choose stone planet " + i.ToString()) % (gameDrawPlanetTotal-1));
            if (mPlanetChooseIndex == 0) mPlanetChooseIndex = gameDrawPlanetTotal - 1;
            Vector3 mPos = Vector3.zero;
            float mMinX = -mStoneDrawSize / 2;
            float mMinZ = -mStoneDrawSize / 2;
            mPos.x = mMinX + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel stone X " + i.ToString()) % (int)(mMathSize * mStoneDrawSize) / mMathSize;
            mPos.z = mMinZ + GlobalHelper.RandomXXHashGetCode(levelSeeds + " DrawMapLevel  stone Z " + i.ToString()) % (int)(mMathSize * mStoneDrawSize) / mMathSize;
            Vector3 mPlanetPos = planetParent.transform.GetChild(mPlanetChooseIndex).localPosition;
            mPos.x += mPlanetPos.x; mPos.z += mPlanetPos.z;

            StartCoroutine(GameDrawOneStone(mPos));
        }
        yield return null;
    }
    #endregion

    /// <summary>
    /// 初始胡游戏
    /// </summary>
    public void GameStart()
    {
        // Does nothing unless gameIsRunning is below 1, so a round that is running or waiting for
        // its first tap is not restarted.
        if (MainController.instance.gameIsRunning < 1)
        {
            /* 刷新游戏关卡信息 */
            if (gameMode == 0)
            {
                // Local rounds reload level data, so a level advanced by GameOver is picked up.
                GameGetLevelData();
            }
            /* 准备界面 */
            MainController.instance.GamePrepareHide();
            MainController.instance.GamePrepareHide(0);
            MainController.instance.GamePrepareShow(2);
            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gamePageId = -1;
            gameOverType = 0;
            /* 选择小木棒 */
            if (gameMode == 0 || PlayerP2PNet.gameStatus == 0 || stickLastId < -1)
            {
                /* 判断是使用选中还是RANDOM */
                stickNowId = GameGetStickId();
            }
            stickLastId = stickNowId;

            ScoreManager.instance.Reset();//INIT
            bool mIsScore = true;
            /* 检查地图 */
            for (int i = 0; i < groundParent.transform.childCount; i++)
            {
                // Clears everything drawn in the previous round (blocks, stones, trees, stick);
                // the objects go at the end of the frame.
                Destroy(groundParent.transform.GetChild(i).gameObject);
            }
            /* 绘制地图Map */
            if (world == 0||gameMode>0)
            {
                /* P2P模式 */
                levelTxt.text = " ";
                scoreTxt.text = "0";
                if (gameMode == 0)
                {
                    // Local endless rounds get a new random seed string each time, so their maps
                    // differ.
                    levelSeeds = string.Format("{0:F10}", UnityEngine.Random.Range(0f, 9f));
                }
                /* 设置游戏绘制参数 */
                gameDrawStoneTotal = 200; gameDrawBlockTotal = 300; gameDrawLevel = 500;
                levelTarget = 0;
                gameDrawPlanetTotal = 2;
                hintBtn.gameObject.SetActive(false);
                // With 2 tiles per side the scatter area is 70 by 70.
                gameDrawXWidth = gameDrawPlanetTotal * 40 - 10;
                gameDrawZWidth = gameDrawXWidth;
                /* 绘制初始planet */
                for (int i = 0; i < planetParent.transform.childCount; i++)
                {
                    Destroy(planetParent.transform.GetChild(i).gameObject);
                }
                // Tiles sit 40 apart, starting at (-20, -10). The bounds below reach 20 past the
                // outer tile centres, giving x in [-40, 40] and z in [-30, 50] for a 2x2 grid.
                Vector3 mPos = new Vector3(-gameDrawPlanetTotal * 20 + 20, 0, -gameDrawPlanetTotal * 20 + 30);
                Vector3 mPos2 = new Vector3(0, -0.05f, 0);
                for (int i = 0; i < gameDrawPlanetTotal; i++)
                {
                    for (int j = 0; j < gameDrawPlanetTotal; j++)
                    {
                        GameObject mObj = Instantiate(planetPrefab);
                        mObj.transform.SetParent(planetParent.transform, false);
                        mPos2.x = mPos.x + i * 40;
                        mPos2.z = mPos.z + j * 40;
                        mObj.transform.localPosition = mPos2;
                        mObj.GetComponent<MeshRenderer>().material.color = GlobalGameHelper.instance.colors[GlobalGameHelper.colorId];
                    }
                }
                gameDrawMinZ = mPos.z - 20;
                gameDrawMaxZ = gameDrawMinZ + gameDrawPlanetTotal * 40;
                gameDrawMinX = mPos.x - 20;
                gameDrawMaxX = gameDrawMinX + gameDrawPlanetTotal * 40;
            }
            else
            {
                /* World-Level模式 */
                levelTxt.text = string.Format("{0:D2}-{1:D2}", world, level);
                //配置节点目标
                levelTarget = (int)(5 + 0.5f * level * (401 - level) / 800);
                // Targets rise from 5 at level 1 to 23 at level 100, since (int)(5 +
                // 0.5*100*301/800) = 23. Stones are 10 + 2*target, blocks are a share of the
                // stones that grows with level, and there is one planet per four stones. Level 100
                // gives 56 stones, 46 blocks and 14 planets.
                gameDrawStoneTotal = 10 + 2 * levelTarget;
                gameDrawBlockTotal = (int)((0.5f + (level) / 300f) * gameDrawStoneTotal);
                gameDrawPlanetTotal = Mathf.CeilToInt(gameDrawStoneTotal / 4f);
                gameDrawLevel = level * 10;
                scoreTxt.text = (levelTarget - ScoreManager.instance.Score).ToString();
                hintBtn.gameObject.SetActive(true);
                GameHintBtnCheckTotal();
                hintBtn.transform.DOKill();
                hintBtn.transform.localPosition = hintBtnStartPos;
                // On world 1, level 2 the hint button slides in from the centre to its resting
                // spot.
                if (world == 1 && level == 2)
                {
                    hintBtn.transform.localPosition = Vector2.zero;
                    hintBtn.transform.DOLocalMove(hintBtnStartPos, 1).SetDelay(0.5f);
                }
            }
            /* 绘制Stick */
            groundParent.transform.localPosition = Vector3.zero;
            // The lists are emptied here; new entries come from the draw coroutines started below.
            blockManagerList.Clear();
            stoneManagerList.Clear();
            stickSpeedDirection = -1;
            // Level rounds spin faster as the level rises, at 2 + level/500 rad/s (2.2 at level
            // 100).
            stickSpeed = levelTarget>0?2+level/500f:2;
            stickRadius = 2;
            stickRadiusCenterPos = Vector3.zero;
            GameDrawOneStick();
            // The stick plays its run animation when playing locally or once the network game is
            // active; otherwise it waits at (0.5, 0, 0).
            if (PlayerP2PNet.gameStatus > 0 || gameMode == 0)
            { /* game action */
                stickObject.transform.Find("Body").GetChild(0).GetComponent<Animator>().SetFloat("Speed_f", 5);
            }
            else
            {
                stickObject.transform.localPosition = new Vector3(0.5f, 0, 0);
            }
            //改变摄像头
            GameDrawCameraPos(true);
            gameDrawLastZ = gameDrawMaxZ;
            gameDrawMapId = 0;
            if (gameMode == 0)
            {
                if (world == 0)
                {
                    StartCoroutine(GameDrawMap());
                }
                else
                {
                    StartCoroutine(GameDrawMapLevel());
                }
                gameStartTrees[0].SetActive(true);
                gameStartTrees[1].SetActive(false);
            }
            else
            {
                gameStartTrees[0].SetActive(false);
                gameStartTrees[1].SetActive(true);
            }

            // Update only treats a mouse press as the start tap while btnClicked is zero or below.
            GlobalGameHelper.btnClicked = 5;
            MainController.instance.gameIsRunning = 1;


            gameContinueTotal = 0;
            gameContinueTotalNow = 0;
            gameContinueTotalMax = 1;
            gameContinueTotalRate = 10000;
            // Level worlds allow one continue plus one per 20 levels, plus one per 10 earlier
            // starts of this level. Those starts are the stored count for the highest level, or
            // else this session's run on the same level. The rate spreads the extra continues over
            // scores up to 60% of the target. Example: level 40, target 14 and max 3 give a rate
            // of (8.4-5)/2 = 1.7.
            if (world > 0)
            {
                gameContinueTotalMax = 1 + Mathf.FloorToInt(level / 20f);
                int mLevelPlayTimes = 0;
                if (level == levelMax)
                {
                    mLevelPlayTimes = levelMaxPlayTimes;
                }
                else if (level == gameContinueLastLevel)
                {
                    mLevelPlayTimes = gameContinueLastLevelPlayTimes;
                }
                else
                {
                    // A different level resets the session run count before it is incremented
                    // below.
                    gameContinueLastLevelPlayTimes = 0;
                }
                gameContinueLastLevel = level;
                gameContinueLastLevelPlayTimes++;
                if (levelTarget >= 5)
                {
                    gameContinueTotalMax += Mathf.FloorToInt(mLevelPlayTimes / 10f);
                    if (gameContinueTotalMax > 1)
                    {
                        float mRate = levelTarget * 0.6f - 5;
                        if (mRate < 0)
                        {
                            gameContinueTotalRate = 1;
                        }
                        else
                        {
                            gameContinueTotalRate = mRate / (gameContinueTotalMax - 1);
                            if (gameContinueTotalRate < 1)
                            {
                                gameContinueTotalRate = 1;
                            }
                        }
                    }
                }
            }

            // mIsScore is set true above, so every start adds one to levelMaxPlayTimes and saves
            // the level data.
            if (mIsScore)
            {
                levelMaxPlayTimes++;
                GlobalHelper.LevelDataSet(world, level, levelMax, levelMaxPlayTimes, true);
            }

            //set banner ad
            if (GlobalHelper.AdIsDisable() == 0)
            {
                // The banner shows only after more than 50 plays and not when playTimesNow is -1.
                if (GlobalHelper.playTimes > 50 && GlobalHelper.playTimesNow != -1)
                {
                    GlobalHelper.AdShowBanner();
                }
                else
                {
                    GlobalHelper.AdHideBanner();
                } 
            }
            // Network rounds run at once. New players with fewer than 6 plays, or an active
            // tutorial, get the help overlay. Those and all other local rounds wait in state 2
            // until Update turns the first tap into state 1.
            if (gameMode > 0)
            {
                MainController.instance.gameIsRunning = 1;
                MainController.instance.GamePrepareShow(11);
            }
            else if (GlobalHelper.GetPlayTimes() < 6 || GlobalHelper.playTimesNow == -1 || helpIsShowing)
            { //tips
                ShowHelp(0);
                helpFinger.gameObject.SetActive(false);
                MainController.instance.GamePrepareShow(7);
                MainController.instance.gameIsRunning = 2;
            }
            else
            {
                MainController.instance.gameIsRunning = 2;
            }
        }
    }

    /// <summary>
    /// Continues the same round after a failure and counts one continue as used. The pivot goes
    /// back to the origin with the stick one radius away, the animator is revived, and the state is
    /// set straight to running without waiting for a tap. Map, score and objects stay as they were.
    /// </summary>
    public void GameRestart()
    {
        if (MainController.instance.gameIsRunning < 1)
        {
            gameContinueTotalNow++;
            MainController.instance.GamePrepareHide();
            MainController.instance.GamePrepareShow(0);
            MainController.instance.GamePrepareShow(2);
            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gameIsRunning = 1;
            MainController.instance.gamePageId = -1;
            GlobalGameHelper.btnClicked = 5;
            stickRadiusCenterPos = Vector3.zero;
            stickObject.transform.localPosition = new Vector3(stickRadius, 0, 0);
            //改变摄像头
            GameDrawCameraPos(true);
            Animator mAnimator = stickObject.transform.Find("Body").GetChild(0).GetComponent<Animator>();
            mAnimator.SetBool("Death_b", false);
            mAnimator.SetBool("Idle_Default", true);
            mAnimator.SetFloat("Speed_f", 5);
            if (levelTarget > 0)
            {
                hintBtn.gameObject.SetActive(true);
            }
            //set banner ad
            if (GlobalHelper.AdIsDisable() == 0) GlobalHelper.AdHideBanner();

            if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
            {
                SoundManager.instance.ResumeMusic();
            }
        }
    }

    /// <summary>
    /// 初始化提示按钮状态
    /// </summary>
    private void GameHintBtnCheckTotal()
    {
        // Shows the fast icon when hints are stored (or in world 0 below level 5) and the normal
        // icon otherwise, then resets the button's fill and tint.
        Image mImage = hintBtn.transform.Find("Image").GetComponent<Image>();
        if ((world == 0 && level < 5) || PlayerPrefs.GetInt("HintTotal") > 0)
        {
            mImage.sprite = Resources.Load<Sprite>("Selrelia/Images/Btn/SpeedFast");
        }
        else
        {
            mImage.sprite = Resources.Load<Sprite>("Selrelia/Images/Btn/SpeedNormal");
        }
        GameHintBtnReset();
    }
    /// <summary>
    /// 初始化提示按钮
    /// </summary>
    private void GameHintBtnReset()
    {
        // Kills the fill tween of a running power-up before restoring full fill, a 20% white tint
        // and clickability.
        hintBtn.image.DOKill();
        Color mColor = Color.white;
        mColor.a = 0.2f;
        hintBtn.image.color = mColor;
        hintBtn.image.fillAmount = 1;
        hintBtn.enabled = true;
    }

    /// <summary>
    /// power up
    /// </summary>
    /// <returns></returns>
    public IEnumerator GamePowerUp()
    {
        // The button is disabled and drains over gamePowerUpMaxTime, while the shield fades from
        // yellow to clear and the stick's BlockManager holds itemStatus 1. Afterwards, shield and
        // status are cleared only if the same stick still exists, since GameStart may have
        // replaced it meanwhile.
        GameHintBtnCheckTotal();
        hintBtn.enabled = false;
        Transform mShield = stickObject.transform.Find("Status").GetChild(0);
        mShield.gameObject.SetActive(true);
        Material mMaterial = mShield.GetComponent<MeshRenderer>().material;
        mMaterial.color = Color.yellow;
        Color mEndColor = Color.yellow;mEndColor.a = 0;

      mMaterial.DOColor(mEndColor, gamePowerUpMaxTime);
        hintBtn.image.DOFillAmount(0, gamePowerUpMaxTime);
        stickObject.GetComponent<BlockManager>().itemStatus = 1;
        GameObject mStickObject = stickObject;
        yield return new WaitForSeconds(gamePowerUpMaxTime);
        GameHintBtnReset();
        if (mStickObject == stickObject && mStickObject!=null)
        {
            mShield.gameObject.SetActive(false);
            mStickObject.GetComponent<BlockManager>().itemStatus = 0;
        }
        yield return null;
    }

    /// <summary>
    /// </summary>
    /// <param name="mAddTotal"></param>
    public void AddHint(int mAddTotal)
    {
        // Adds mAddTotal to the stored HintTotal and writes only when the amount is non-zero, so
        // AddHint(0) just refreshes the label and the button icon.
        int mHintTotal = PlayerPrefs.GetInt("HintTotal");
        mHintTotal += mAddTotal;
        if (mAddTotal != 0)
        {
            PlayerPrefs.SetInt("HintTotal", mHintTotal);
            PlayerPrefs.Save();
        }
        hintTotalText.text = mHintTotal.ToString();
        GameHintBtnCheckTotal();
    }

    /// <summary>
    /// 提示按钮: 使用一个提示, 没有则打开商店
    /// </summary>
    public void GameHintBtnClicked()
    {
        // Uses one hint and starts the timed power-up, or opens the store panel when none are
        // left. While that panel is open, Update stops moving the stick in local mode.
        if (PlayerPrefs.GetInt("HintTotal") > 0)
        {
            AddHint(-1);
            StartCoroutine(GamePowerUp());
        }
        else
        {
            hintStorePanel.SetActive(true);
        }
    }

    /// <summary>
    /// 用硬币购买一个提示
    /// </summary>
    public void HintStoreBuyWithCoin()
    {
        // With too few coins nothing happens and the store panel stays open.
        if (GlobalHelper.GetCoins() >= hintPrice)
        {
            GlobalHelper.AddCoins(-hintPrice);
            AddHint(1);
            hintStorePanel.SetActive(false);
        }
    }

    /// <summary>
    /// 开启help
    /// </summary>
    /// <param name="mStep"></param>
    public void ShowHelp(int mStep=1)
    {
        // Step 0 restarts the tutorial count.
        helpIsShowing = true;
        if (mStep == 0) helpStep = 0;
        ShowHelpStep(mStep);
    }

    /// <summary>
    /// -1 advances to the next step; any other value jumps to that step.
    /// </summary>
    private void ShowHelpStep(int mStep)
    {
        if (mStep == -1)
        {
            helpStep++;
            mStep = helpStep;
        }
        else
        {
            helpStep = mStep;
        }
    }
    #region Game Event
    /// <summary>
    /// Empties the save file at gameSaveDataPath; File.WriteAllText creates the file if it does not
    /// exist.
    /// </summary>
    void GameSaveDataClear()
    {
        File.WriteAllText(gameSaveDataPath, string.Empty);
    }
    /// <summary>
    /// Tap down
    /// </summary>
    public void GameOneTap()
    {
        // Taps count only while a round is running or waiting, and in network mode only at status
        // 1.
        if (MainController.instance.gameIsRunning > 0)
        {
            if (gameMode == 0 || PlayerP2PNet.gameStatus == 1)
            {
                SoundManager.instance.PlaySound(SoundManager.instance.tapAudio, false, true);
                stickSpeedDirection *= -1;
                // The new pivot is the old one mirrored through the stick, 2*stick - old, so the
                // stick stays one radius away and now circles the other way around a new centre.
                // Example: pivot (0,0,0) and stick (2,0,0) give pivot (4,0,0).
                stickRadiusCenterPos = (stickObject.transform.localPosition - stickRadiusCenterPos) * 2 + stickRadiusCenterPos;
                /* 游戏说明 */
                if (helpIsShowing && helpStep < 6)
                {
                    if (helpStepMark)
                    {
                        helpStepMark.GetComponent<SpriteRenderer>().DOFade(0, 3);
                        DestroyObject(helpStepMark, 3);
                    }
                    if (helpStep < 5)
                    {
                        Vector3 mPointPos = stickRadiusCenterPos;mPointPos.y = 0.1f;
                        helpStepMark = Instantiate(Resources.Load<GameObject>("Selrelia/Game/HelpMarkPrefab"));
                        helpStepMark.transform.SetParent(groundParent.transform, false);
                        helpStepMark.transform.localPosition = mPointPos;
                        Color mColor = Color.white;
                        mColor.a = 1 - helpStep * 0.15f;
                        helpStepMark.GetComponent<SpriteRenderer>().color = mColor;
                        if (stickSpeedDirection < 0)
                        {
                            mPointPos.x = 1;
                            mPointPos.y = -1;
                            mPointPos.z = 1;
                            helpStepMark.transform.localScale = mPointPos;
                        }
                    }
                    helpStep++;
                }
            }
        }
    }


    void Update()
    {
        // Re-registers the singleton if it was cleared, and does nothing outside MainScene or
        // before MainController exists.
        if (!instance)
        {
            instance = this;
        }
        if (!MainController.instance||SceneManager.GetActiveScene().name != "MainScene") return;
        //检查游戏状态
        if (MainController.instance.gameIsRunning > 0)
        {
            //move
            if ((gameMode == 0 && !hintStorePanel.activeSelf) || (PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5))
            {
                // Orbit step: Atan2 gives the stick's angle around the pivot,
                // speed*direction*deltaTime is added, and the stick is placed back at stickRadius
                // from the pivot. Example: speed 2 and a 0.02 s frame turn it 0.04 rad. The yaw
                // follows the angle, plus 180 degrees for a positive direction. This also runs in
                // waiting state 2.
                Vector3 mPos = stickObject.transform.localPosition;
                Vector3 mPosOld = mPos;
                Vector2 vector = new Vector2(mPos.x - stickRadiusCenterPos.x, mPos.z - stickRadiusCenterPos.z);
                float mAngle = Mathf.Atan2(vector.y, vector.x);
                float mAngleChange = (stickSpeed * stickSpeedDirection) * Time.deltaTime + mAngle;
                mPos.x = stickRadiusCenterPos.x + Mathf.Cos(mAngleChange) * (stickRadius);
                mPos.z = stickRadiusCenterPos.z + Mathf.Sin(mAngleChange) * (stickRadius);
                stickObject.transform.localPosition = mPos;
                stickObject.transform.localEulerAngles = new Vector3(0, -mAngleChange * Mathf.Rad2Deg + (stickSpeedDirection > 0 ? 180 : 0), 0);
                //改变摄像头
                GameDrawCameraPos(true);
                /* 检查stick位置 */
                if (levelTarget == 0)
                {
                    // Endless rounds end as soon as the stick leaves the map rectangle. GameOver
                    // sets gameIsRunning to -1 before its first yield, so later frames do not
                    // start it again.
                    if (mPos.x > gameDrawMaxX || mPos.x < gameDrawMinX || mPos.z > gameDrawMaxZ || mPos.z < gameDrawMinZ)
                    {
                        StartCoroutine(GameOver());
                    }
                }
                else if (MainController.instance.gameIsRunning == 1)
                {
                    // Level rounds: if the new position lies on no planet square (half-size 4),
                    // the move is undone and the spin reversed, so the stick bounces back from the
                    // edge. After the error sound plays, it waits about a second before it can
                    // play again.
                    float mHalfSize = planet2Size / 2;
                    bool mIsOnPlanet = false;
                    for (int i = 0; i < gameDrawPlanetTotal; i++)
                    {
                        Vector3 mPlanetPos = planetParent.transform.GetChild(i).localPosition;
                        if (Mathf.Abs(mPos.x - mPlanetPos.x) < mHalfSize && Mathf.Abs(mPos.z - mPlanetPos.z) < mHalfSize)
                        {
                            mIsOnPlanet = true;
                            break;
                        }

                    }
                    if (!mIsOnPlanet)
                    {
                        stickSpeedDirection *= -1;
                        stickObject.transform.localPosition = mPosOld;
                        if (stickErrorTimer <= 0)
                        {
                            SoundManager.instance.PlaySound(SoundManager.instance.errorAudio, false, true);
                            stickErrorTimer++;
                        }
                    }
                }
            }

            if (stickErrorTimer > 0)
            {
                stickErrorTimer -= Time.deltaTime;
            }

            //检查按钮按下
            if (GlobalGameHelper.btnClicked <= 0)
            {
                // A press in a waiting state (any value above 1) starts play. State 2 starts music
                // according to soundMusicType, and other states resume it; then help overlay 7 is
                // hidden and the state becomes 1.
                if (Input.GetMouseButtonDown(0))
                {
                    /* 项目如果是准备 点击运行游戏 */
                    if (MainController.instance.gameIsRunning > 1)
                    {
                        if (MainController.instance.gameIsRunning == 2)
                        {
                            if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
                            {
                                if (SoundManager.instance.soundMusicType == 1)
                                {
                                    if (!SoundManager.instance.IsMusicOn())
                                    {
                                        SoundManager.instance.Stop();
                                        SoundManager.instance.PlayMusic(SoundManager.instance.beginMusic);
                                    }
                                }
                                else
                                {
                                    SoundManager.instance.Stop();
                                    SoundManager.instance.PlayMusic(SoundManager.instance.gameMusic);
                                }
                            }
                        }
                        else
                        {
                            if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType > 0)
                            {
                               SoundManager.instance.ResumeMusic();
                            }
                        }
                        MainController.instance.GamePrepareHide(7);
                        MainController.instance.gameIsRunning = 1;
                    }
                }
            }
            # region
            if (MainController.instance.gameIsRunning == 1 && (gameMode == 0 || PlayerP2PNet.gameStatus >= 1 && PlayerP2PNet.gameStatus <= 5))
            {
                // Drifting blocks, in endless rounds only, move along their direction at
                // itemActionSpeed and reverse every 2 seconds, since mNextDirection maps 0↔2 and
                // 1↔3. The timer restarts at 2 minus its value, which is zero or slightly
                // negative, so the overshoot lengthens the next leg.
                if (levelTarget == 0)
                {
                    int[] mNextDirection = new int[] { 2, 3, 0, 1 };
                    float mTimer = 2f;
                    for (int i = 0; i < blockManagerList.Count; i++)
                    {
                        BlockManager mManager = blockManagerList[i];
                        if (mManager.itemActionDirection > -1)
                        {
                            if (mManager.itemActionTimer >= mTimer)
                            {
                                mManager.itemActionDirection = mNextDirection[mManager.itemActionDirection];
                                mManager.itemActionTimer = mTimer - mManager.itemActionTimer;
                            }
                            mManager.itemActionTimer += Time.deltaTime;
                            Vector3 mPos = mManager.transform.localPosition;
                            float mChangePos = mManager.itemActionSpeed * Time.deltaTime;
                            switch (mManager.itemActionDirection)
                            {
                                case 0:
                                    mPos.z += mChangePos;
                                    break;
                                case 1:
                                    mPos.x += mChangePos;
                                    break;
                                case 2:
                                    mPos.z -= mChangePos;
                                    break;
                                case 3:
                                    mPos.x -= mChangePos;
                                    break;
                                default:
                                    break;
                            }
                            mManager.transform.localPosition = mPos;
                        }
                    }
                }
            }
#endregion
        }

        //game bg draw color
        if (bgColorTime > 20 )
        {
            bgColorTime = 0;
        }
    }

    /// <summary>
    /// 游戏结束 失败或成功 动画效果
    /// mType 0 误差 1 成功 2
    /// </summary>
    public void GameOverAnimate(int mType,GameObject mObject)
    {
        // Type 0 plays the death pose; any other type stops the run animation and plays the dance
        // pose. A null object is ignored.
        if (mObject)
        {
            if (mType == 0)
            {
                Animator mAnimator = mObject.transform.Find("Body").GetChild(0).GetComponent<Animator>();
                mAnimator.SetBool("Idle_Default", false);
                mAnimator.SetBool("Death_b", true);
            }
            else
            {
                Animator mAnimator = mObject.transform.Find("Body").GetChild(0).GetComponent<Animator>();
                mAnimator.SetFloat("Speed_f", 0);
                mAnimator.SetBool("Idle_Default", false);
                mAnimator.SetBool("Idle_Dance", true);
            }
        }
    }

    public IEnumerator GameOver()
    {
        // Runs once per round, because this check and the switch to -1 below both happen before
        // the first yield.
        if (MainController.instance.gameIsRunning > 0)
        {
            if (helpIsShowing)
            {
                helpIsShowing = false;
                MainController.instance.GamePrepareHide(7);
            }
            // Clears the save file and hides the hint button; the banner shows again once there
            // have been more than 50 plays.
            GameSaveDataClear();
            hintBtn.gameObject.SetActive(false);
            if (GlobalHelper.AdIsDisable() == 0 && GlobalHelper.playTimes > 50) GlobalHelper.AdShowBanner();
            MainController.instance.gameIsPrepared = 0;
            MainController.instance.gameIsRunning = -1;
            /* 游戏死亡效果 and Sound */
            if (gameOverType == 1 || (gameMode > 0 && PlayerP2PNet.instance.gameOverType == 1))
            {
                // The success animation plays for a reached target or for a network win reported
                // by PlayerP2PNet.
                GameOverAnimate(1, stickObject);
                SoundManager.instance.PlaySound(SoundManager.instance.gameOverSuccess, true, true);
            }
            else
            {
                SoundManager.instance.PlaySound(SoundManager.instance.gameOver, true, true);
                GameOverAnimate(0, stickObject);
            }
            //change level
            if (gameOverType == 1)
            {
                // On success the next level is saved. A new highest level bumps TotalLevel and
                // submits it, and past GlobalGameHelper.maxLevel the next level wraps to 1. The
                // stored play count is 0 when the next level is the new highest, and the current
                // count otherwise.
                int newLevel = level+1;
                if (levelMax < (newLevel))
                {
                    levelMax = newLevel;
                    int totalLevel = PlayerPrefs.GetInt("TotalLevel");
                    totalLevel++;
                    GlobalMarketHelper.SubmitScore(2, totalLevel);
                    PlayerPrefs.SetInt("TotalLevel", totalLevel);
                    PlayerPrefs.Save();
                }
                if ((newLevel) > GlobalGameHelper.maxLevel)
                {
                    newLevel = 1;
                }
                GlobalHelper.LevelDataSet(world, newLevel, levelMax, newLevel == levelMax ? 0 : levelMaxPlayTimes, true);
                GlobalGameHelper.GameDataBackUp(2);
                /* Submit Score */
                if (level > GlobalGameHelper.submitLevel)
                {
                    GlobalMarketHelper.SubmitScore(1, level);
                }
            }
            // A continue is offered only on failure, after more than 5 plays, while continues
            // remain, and when a video is ready or GameContinueCanUseCoin allows paying. Local
            // rounds pause the music and call GamePrepare(2) after 1 second; network rounds end
            // the match first.
            if (gameOverType == 0 && GlobalHelper.GetPlayTimes() > 5 && gameContinueTotal>gameContinueTotalNow && (GlobalHelper.AdVideoReady() || GameContinueCanUseCoin()))
            { 
                //Continue Game
                if (gameMode == 0 )
                {
                    if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
                    {
                        SoundManager.instance.PauseMusic();
                    }
                    yield return new WaitForSeconds(1);
                    MainController.instance.GamePrepare(2);
                }
                else
                {
                    if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
                    {
                        SoundManager.instance.Stop();
                    }
                    PlayerP2PNet.instance.GameOver();
                    yield return new WaitForSeconds(1.5f);
                    MainController.instance.GamePrepare(1);
                    MainController.instance.GamePrepareShow(11);
                }
            }
            else
            {
                // Without a continue the music stops and network rounds report their end; after
                // 1.5 seconds GamePrepare(1) runs.
                if (SoundManager.instance.soundStatus == 0 && SoundManager.instance.soundMusicType == 2)
                {
                    SoundManager.instance.Stop();
                }
                if (gameMode > 0) PlayerP2PNet.instance.GameOver();
                yield return new WaitForSeconds(1.5f);
                MainController.instance.GamePrepare(1);
                if (gameMode > 0)
                {
                    MainController.instance.GamePrepareShow(11);
                }
            }
        }
        else
        {
            yield return null;
        }
        yield return null;
    }
#endregion
}
