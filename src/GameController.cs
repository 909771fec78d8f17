/*
 * Sets up and keeps the game's shared state across scenes. The first GameController to wake
 * survives scene loads and destroys later copies. It copies its serialized assets into the
 * GameBase statics, fills the character dictionary, loads the Easy Save data when it is present,
 * and resets time scale, volume and the dialogue log on every scene load. GameFlags keeps the
 * branching history: numbered lines, each holding a timeline of flags keyed by event. curFlag()
 * reads the entry at curLine and frontLine. Static helpers add events to that timeline, choose
 * between the Home and Call scenes from the wait queue, and switch tap input on or off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// Initializer
/// シーンを超えて存在するゲームの中心
/// </summary>
public class GameController : MonoBehaviour
{
    [SerializeField]
    public IroiroEvent tempIroiro;
    [SerializeField]
    public StageInfo[] tempStageInfo;
    [SerializeField]
    public TalkEvent tempTalkEvent;
    [SerializeField]
    public GameFlags gameFlags;
    [SerializeField]
    public TextMeshProUGUI textObj;

    public EventName saveEvent;

    static GameController _instance;
    /// <summary>
    /// Found lazily on first use and cached.
    /// </summary>
    static GameController instance => _instance ?? (_instance = FindAnyObjectByType<GameController>());

    /// <summary>
    /// Runs once at startup without needing an instance, fixing the frame rate and setting a
    /// windowed 270 by 480 resolution.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        Application.targetFrameRate = 30;
        Screen.SetResolution(270, 480, false);
    }

    void Awake()
    {
        // A GameController that comes with a reloaded scene removes itself, and the return keeps
        // it from setting up or subscribing again.
        if (this != instance)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        // These assignments must come before SetCharaDict, which reads GameBase.TalkEvent.
        GameBase.IroiroEvent = tempIroiro;
        GameBase.StageInfo = tempStageInfo;
        GameBase.TalkEvent = tempTalkEvent;
        SetCharaDict();

        ///セーブデータを読み込み
        if (ES3.FileExists() && ES3.KeyExists("GameFlags"))
        {
            // LoadMethod replaces the serialized gameFlags field with the saved value and shows
            // the LOADING banner.
            LoadMethod();
        }
        // Only the surviving instance subscribes, so the scene-load reset runs once per load.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Every scene load undoes any pause or muting left by the previous scene and clears the
        // dialogue log.
        Time.timeScale = 1;
        AudioListener.volume = 1.0f;
        GameTemp.serifLog.Clear();
    }

    void OnDestroy()
    {
        // The cached reference is cleared by hand because ?? only checks for C# null, not for a
        // destroyed Unity object; the next lookup can then find a live instance.
        if (this == instance) _instance = null;
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Kills, and completes, every tween tagged with the ID field before teardown.
        TweenKiller(ID);
        FadeManager.ClearFade();
    }

    void SetCharaDict()
    {
        for (int i = 0; i < GameBase.TalkEvent.charaFile.Length; i++)
        {
            // Dictionary.Add throws on a repeated character name, and the dictionary is static, so
            // this only runs in the first surviving instance.
            GameBase.charaDict.Add(GameBase.TalkEvent.charaFile[i].charaName.ToString(), GameBase.TalkEvent.charaFile[i]);
        }
    }

    public static bool isSceneKnown(EventName eveName)
    {
        // Checks only the current line's timeline, not the other branches.
        return GameFlags.flags[GameFlags.curLine].timeLine.ContainsKey(eveName);
    }

    public static void AddScene(EventName eveName)
    {
        if (!isSceneKnown(eveName))
        {
            // An event is added only the first time it is reached on a line. Its entry is built
            // from the current flag, and for events after Awake frontLine moves to it, so
            // curFlag() then returns this new entry. The timeStamp increment is what
            // RecollectionHome later sorts by.
            GameFlags.flags[GameFlags.curLine].timeLine.Add(eveName, new FlagClass(GameFlags.curFlag()));
            if (eveName > EventName.Awake)
            GameFlags.frontLine = eveName;
            GameFlags.flags[GameFlags.curLine].timeLine[eveName].timeStamp++;
        }
        // knownEvent covers every line and holds each event only once.
        if (!GameFlags.sideFlags.knownEvent.Contains(eveName))
        GameFlags.sideFlags.knownEvent.Add(eveName);
    }

    /// <summary>
    /// Has three outcomes. An empty wait queue goes Home. A queue whose first event is already
    /// known drops that event and goes Home. Anything else goes to Call. Only the head of the queue
    /// is checked, so one call removes at most one event. The Home fade is skipped when Home is
    /// already the active scene.
    /// </summary>
    public static void GoEvent()
    {
        //待ち合わせ確認
        if (GameFlags.curFlag().waitEvent.Count == 0)
        {
            //次の行先 -> 未定
            if (SceneManager.GetActiveScene().name != "Home")
            FadeManager.FadeName("Home");
            return;
        }
        //待ち合わせてたイベントが完了済か
        else if (isSceneKnown(GameFlags.curFlag().waitEvent[0]))
        {
            //このイベントの場合
            GameFlags.curFlag().waitEvent.RemoveAt(0);
            if (SceneManager.GetActiveScene().name != "Home")
                FadeManager.FadeName("Home");
            return;
        }
        FadeManager.FadeName("Call");
    }

    public static void WaitEventList(EventName eveName)
    {
        // Keeps the wait queue free of duplicates while preserving order.
        if (!GameFlags.curFlag().waitEvent.Contains(eveName)) GameFlags.curFlag().waitEvent.Add(eveName);
    }

    [SerializeField]
    public GameObject WebGLPanel;
    public void WebGLPanelOff()
    {
        WebGLPanel.SetActive(false);
    }

    public void LoadMethod()
    {
        gameFlags = ES3.Load("GameFlags", gameFlags);
        PushText("LOADING");
    }

    public void SaveMethod()
    {
        ES3.Save("GameFlags", gameFlags);
        PushText("DATASAVE");
    }

    /// <summary>
    /// Spins each character 360 degrees over 0.6 seconds, each starting 0.1 seconds after the one
    /// before. For LOADING, the seventh character starts at 0.6, ends at 1.2, and the text hides at
    /// 1.6 seconds. Only the last character's tween schedules the hide, so an empty message creates
    /// no tween and nothing hides the text.
    /// </summary>
    void PushText(string message)
    {
        textObj.text = message;
        textObj.gameObject.SetActive(true);
        DOTweenTMPAnimator textAnimator = new DOTweenTMPAnimator(textObj);
        for (int i = 0; i < textAnimator.textInfo.characterCount; i++)
        {
            if (i == textAnimator.textInfo.characterCount - 1)
            {
                textAnimator.DORotateChar(i, Vector3.back * 360f, .6f, RotateMode.FastBeyond360).SetDelay(i * 0.1f)
                .OnComplete(() =>
                {
                    DOVirtual.DelayedCall(.4f, () => { textObj.gameObject.SetActive(false); });
                });
            }
            else
            {
                textAnimator.DORotateChar(i, Vector3.back * 360f, .6f, RotateMode.FastBeyond360).SetDelay(i * 0.1f);
            }
        }
    }

    public static void TweenKiller(string ID)
    {
        // TweensById gives null when no tween has the ID, so the list is only walked when one
        // exists.
        if(DOTween.TweensById(ID) != null)
        DOTween.TweensById(ID).ForEach(tween => tween.Kill(true));
    }

    public static void SetTapObject(bool tf)
    {
        Button[] buttons;
        // Enabling also searches inactive buttons, so buttons hidden while input was off are
        // turned back on. Disabling only reaches active ones.
        if (tf) buttons = GameObject.FindObjectsByType<Button>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        else buttons = GameObject.FindObjectsByType<Button>(FindObjectsSortMode.None);
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].gameObject.GetComponent<Graphic>() != null)
            {
                buttons[i].gameObject.GetComponent<Graphic>().raycastTarget = tf;
            }
        }
        SetBlockTap(tf);
    }

    static Physics2DRaycaster physics2D;
    public static void SetBlockTap(bool tf)
    {
        // The raycaster is looked up once and cached. A CameraController must exist on that first
        // call, or reading its physics2D throws.
        if (physics2D == null) physics2D = GameObject.FindFirstObjectByType<CameraController>().physics2D;
        if (physics2D != null) physics2D.enabled = tf;
    }
    string ID = "manager";
}

/// <summary>
/// ファイルに書き込むリスト
/// </summary>
[System.Serializable]
public class GameFlags : MonoBehaviour
{
    /// <summary>
    /// curLine picks the branch in flags, and frontLine picks the latest event on that branch;
    /// together they address curFlag().
    /// </summary>
    public static int curLine = 0;
    public static EventName frontLine;
    public static Dictionary<int, GameLogLine> flags = new Dictionary<int, GameLogLine>();
    public static SideFlags sideFlags = new SideFlags();
    void Awake()
    {
        DontDestroyOnLoad(this);
        if (flags.Count == 0)
        {
            flags.Add(curLine, new GameLogLine());
        }
        if (flags[curLine].timeLine.Count == 0)
        {
            flags[curLine].timeLine.Add(frontLine, new FlagClass());
        }
    }
    /// <summary>
    /// Throws KeyNotFoundException if frontLine has no entry on the current line.
    /// </summary>
    public static FlagClass curFlag() => flags[curLine].timeLine[frontLine];
}

/// <summary>
/// 固定項目
/// </summary>
[System.Serializable]
public class GameBase
{
    public static List<string> defaultEvent = new List<string>();
    public static Dictionary<string, string> MusicTitle = new Dictionary<string, string>();
    /// <summary>
    /// Indexed by a volume step from 0 to 10, giving decibels from -80 at step 0 up to 0 at step
    /// 10.
    /// </summary>
    public static float[] volumeDB = new float[] {
        -80,        // 0
        -33.219f,   // 1
        -23.21f,    // 2
        -17.37f,    // 3
        -13.219f,   // 4
        -10,        // 5
        -7.37f,     // 6
        -5.146f,    // 7
        -3.219f,    // 8
        -1.52f,     // 9
        0           // 10
        };
    public static IroiroEvent IroiroEvent;
    public static StageInfo[] StageInfo;
    public static TalkEvent TalkEvent;
    public static Dictionary<string, CharaFile> charaDict = new Dictionary<string, CharaFile>();
    /// <summary>
    /// Every HookWard listed starts with an empty StageTalkEvent, so lookups by these keys find an
    /// entry without adding one first.
    /// </summary>
    public static Dictionary<HookWard,StageTalkEvent> talkHookDict = new Dictionary<HookWard, StageTalkEvent>()
    {
        { HookWard.EndResult       , new StageTalkEvent() },
        { HookWard.Retry           , new StageTalkEvent() },
        { HookWard.GoHome          , new StageTalkEvent() },
        { HookWard.GoAhead         , new StageTalkEvent() },
        { HookWard.GoBack          , new StageTalkEvent() },
        { HookWard.ExecuteAlt      , new StageTalkEvent() },
        { HookWard.ExecuteBsc      , new StageTalkEvent() },
        { HookWard.ExecuteCtl      , new StageTalkEvent() },
        { HookWard.ExecuteDee      , new StageTalkEvent() },
        { HookWard.EV_ExecuteAlt   , new StageTalkEvent() },
        { HookWard.EV_ExecuteBsc   , new StageTalkEvent() },
        { HookWard.EV_ExecuteCtl   , new StageTalkEvent() },
        { HookWard.EV_ExecuteDee   , new StageTalkEvent() },
        { HookWard.TrashRecycle    , new StageTalkEvent() },
        { HookWard.AnyTrash        , new StageTalkEvent() },
    };
}

/// <summary>
/// 一時的に参照するデータ
/// </summary>
[System.Serializable]
public class GameTemp
{
    /// <summary>
    /// SceneDirectorで参照
    /// </summary>
    public static EventName recName;
    /// <summary>
    /// These temporary values live only for the session; serifLog is also cleared on each scene
    /// load by GameController.
    /// </summary>
    public static bool skip = false;
    public static bool recollection = false;
    public static bool replay = false;
    public static DuggerMode duggerName = DuggerMode.Altra;
    public static MoveType moveType = MoveType.Home;
    public static List<string> serifLog = new List<string>();
}
