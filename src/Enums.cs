/// <summary>
/// The story's events in story order. Values are dense from 0: RecollectionHome walks them down by
/// number, only events above Awake move the front line, replay starts at choice_Alt and rewinding
/// is allowed from ExecuteAlt to ExecuteCtl (the event before each must have a SceneInfo).
/// </summary>
public enum EventName
{
    //イベントなし。frontLineの初期値で、タイムラインの最初のキー
    NONE = 0,
    None = NONE,
    なし = NONE,
    //ステージ0。Awakeより前なのでフロントラインは動かない
    チュートリアル,
    Awake,
    独白_誰かの決意,
    対話_信頼の起点,
    対話_信頼の待ち,
    対話_ハッキング,
    対話_おしゃべりの符丁,
    対話_あるいは示唆,
    突入_オンプ,
    回想_イータとフェリカ,
    choice_Alt,
    ExecuteAlt,
    ExecuteCtl,
    ハッピーエンド,
}

/// <summary>
/// Stage talk hooks, in the order of GameBase.talkHookDict and StageInfo.stageTalkEvent. Start
/// is the EndResult hook: its listeners decide where the stage leads once the result is closed.
/// </summary>
public enum HookWard
{
    Start = 0,
    EndResult = Start,
    Retry,
    GoHome,
    GoAhead,
    GoBack,
    ExecuteAlt,
    ExecuteBsc,
    ExecuteCtl,
    ExecuteDee,
    EV_ExecuteAlt,
    EV_ExecuteBsc,
    EV_ExecuteCtl,
    EV_ExecuteDee,
    TrashRecycle,
    AnyTrash,
}

/// <summary>
/// What still blocks a stage. None is an open stage, which the stage list reads as NextEvent.
/// </summary>
public enum Terms
{
    None = 0,
    NextEvent = None,
    Both,
    Anchor,
    Analyze,
}

/// <summary>
/// Block and Secure are the plain coloured block under other names: its sprite follows the stage
/// skin or the secure in OnSecureChange, and the secures act on it.
/// </summary>
public enum BlockCategory
{
    Normal = 0,
    Block = Normal,
    Secure = Normal,
    JZ,
    Item,
    Letter,
    Jammer,
}

/// <summary>
/// The value multiplies every score, so none is 0.
/// </summary>
public enum DuggerMode
{
    Deete = 1,
    Altra = 2,
    Dee_OverClock = 3,
}

/// <summary>
/// Four base fragments, then their upgrades at the same index plus 4.
/// </summary>
public enum ItemType
{
    Ctrl = 0,
    BS = 1,
    Alt = 2,
    Dee = 3,
    Ctrl_EV = 4,
    BS_EV = 5,
    Alt_EV = 6,
    Dee_EV = 7,
}

/// <summary>
/// None is 0, so IroiroEvent.Secures is indexed by the value minus one.
/// </summary>
public enum Secure
{
    None = 0,
    Corundum = 1,
    Bixby = 2,
    Andrah = 3,
}

public enum BlockType
{
    Blue = 0,
    Red = 1,
    Green = 2,
    Yellow = 3,
    Jammer = 4,
}

/// <summary>
/// Parsed from the layout text by name; J and Z mark the special blocks.
/// </summary>
public enum Alphabet
{
    A, B, C, D, E, F, G, H, I, J, K, L, M,
    N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
}

public enum Noise
{
    White = 0,
    Black = 1,
    None = 2,
}

/// <summary>
/// One action per value in JammerController.JammerActionRouter.
/// </summary>
public enum Jammer
{
    F1_Fork = 1,
    F2_Seed = 2,
    F3_Calc = 3,
    F4_Flow = 4,
    F5_Crack = 5,
    F6_Revert = 6,
}

public enum ViewerMode
{
    None = 0,
    Type,
    TypeOn,
    Storm,
}

/// <summary>
/// Indexes menuBases and HomeController.detailString; the name is shown as the menu's title.
/// </summary>
public enum HomeMenu
{
    フロント = 0,
    とりせつ = 1,
    かいせき = 2,
    リプレイ = 3,
    スカウト = 4,
    メモ = 5,
}

public enum Message
{
    None = 0,
    FirstAct,
    Call,
    Spend,
}

public enum SceneType
{
    Event = 0,
    Stage,
    Chat,
}

public enum Route
{
    NA = 0,
}

/// <summary>
/// Starts at 1: AnalyzeHome.SortFlagment keeps -1 for "not gotten" and 0 for "all".
/// </summary>
public enum FlagType
{
    LTR = 1,
    OTR = 2,
}

/// <summary>
/// Where a scene moves next; apart from TestEnd and Call the name is the scene loaded.
/// </summary>
public enum MoveType
{
    Home = 0,
    Stage,
    Call,
    TestEnd,
    Catch,
    Chat,
    EndCredit,
}

/// <summary>
/// Music titles, matched against MusicData.musicTitle and the scenario files' @bgm lines.
/// </summary>
public enum BGMName
{
    タイトル = 0,
    ホームメニュー,
    アイキャッチ,
    ポップ,
    会話,
}

/// <summary>
/// Tip names, matched against TipsInfo.tipsName and the scenario files' @tips lines.
/// </summary>
public enum Tips
{
    アンカー = 0,
    デブリ,
}

/// <summary>
/// Speakers; the name is the speaker tag in the talk files and the key of GameBase.charaDict.
/// </summary>
public enum CharaName
{
    ディー = 0,
    ジズ,
    イータ,
    フェリカ,
}
