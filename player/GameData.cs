// The game's data, made once as the engine would load its assets: IroiroEvent (fade canvas, balloon,
// a BlockSkin per stage, a MusicData per BGMName, the secures, fragments, tips, sound effects),
// StageInfo 0 to 10 and TalkEvent (a SceneInfo per event, chat chapters, characters, stills).
// Text assets are read from player/Assets/; art and sound are blank placeholders with names.
//
// The story, in EventName order (each scene's MoveType, then what comes next):
//   stage 0 (tutorial) -> Catch -> 独白_誰かの決意 (Home)
//   stage 1 -> 対話_信頼の起点 (Catch) ; stage 2 -> 対話_信頼の待ち (Home)
//   stage 3's kick-off 対話_ハッキング (Stage 3), also the follow-up of fragment ログ03
//   Home's event button -> 対話_おしゃべりの符丁 (Chat)
//   stage 9 -> 対話_あるいは示唆 (Home, queues 突入_オンプ: the install dialog) -> 突入_オンプ (Stage 10)
//   stage 10, Eta -> 回想_イータとフェリカ -> choice_Alt -> ExecuteAlt -> ExecuteCtl (Call, each
//   queuing the next) -> ExecuteCtl (EndCredit) -> credits -> ハッピーエンド (TestEnd)
// Stage talk files: block 0 opening, 1 end (the Start hook), 2 final (Eta's, stage 10; a filler on
// stages 0 to 2); on stages 0 and 1 blocks 3 to 14 are the talks of hooks Retry to EV_ExecuteDee
// (hook + 2); stage 0's blocks 15 to 25 are tutorial steps 0 to 10; stage 2's blocks 3 to 6 are its
// event steps (taps02) 0 to 3.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class GameData
{
    static bool loaded;
    static IroiroEvent iroiro;
    static StageInfo[] stages;
    static TalkEvent talk;

    public static IroiroEvent Iroiro { get { Load(); return iroiro; } }
    public static StageInfo[] Stages { get { Load(); return stages; } }
    public static TalkEvent Talk { get { Load(); return talk; } }

    static void Load()
    {
        if (loaded) return;
        loaded = true;
        talk = MakeTalk();
        iroiro = MakeIroiro();
        stages = MakeStages();
    }

    /// <summary>The scene of an event, from routeN.</summary>
    public static SceneInfo Scene(EventName eventName) => Talk.routeN.First(s => s.eventName == eventName);

    // ---------------- TalkEvent ----------------

    static TalkEvent MakeTalk()
    {
        var data = Make.Data<TalkEvent>("TalkEvent");
        data.routeN = new[]
        {
            Scene(EventName.NONE, "なし", MoveType.Home),
            Scene(EventName.チュートリアル, "チュートリアル", MoveType.Catch),
            Scene(EventName.Awake, "Awake", MoveType.Home),
            Scene(EventName.独白_誰かの決意, "独白_誰かの決意", MoveType.Home, monologue: true),
            Scene(EventName.対話_信頼の起点, "対話_信頼の起点", MoveType.Catch),
            Scene(EventName.対話_信頼の待ち, "対話_信頼の待ち", MoveType.Home),
            Scene(EventName.対話_ハッキング, "対話_ハッキング", MoveType.Stage, nextStage: 3),
            Scene(EventName.対話_おしゃべりの符丁, "対話_おしゃべりの符丁", MoveType.Chat, bgm: BGMName.ポップ),
            Scene(EventName.対話_あるいは示唆, "対話_あるいは示唆", MoveType.Home, EventName.突入_オンプ),
            Scene(EventName.突入_オンプ, "突入_オンプ", MoveType.Stage, nextStage: 10),
            Scene(EventName.回想_イータとフェリカ, "回想_イータとフェリカ", MoveType.Call, EventName.choice_Alt, monologue: true),
            Scene(EventName.choice_Alt, "choice_Alt", MoveType.Call, EventName.ExecuteAlt),
            Scene(EventName.ExecuteAlt, "ExecuteAlt", MoveType.Call, EventName.ExecuteCtl),
            Scene(EventName.ExecuteCtl, "ExecuteCtl", MoveType.EndCredit),
            Scene(EventName.ハッピーエンド, "ハッピーエンド", MoveType.TestEnd, bgm: BGMName.タイトル),
        };
        data.chatN = Enumerable.Range(0, 5).Select(i => Make.Asset($"chat/chat{i}.txt")).ToArray();
        data.charaFile = Enum.GetValues(typeof(CharaName)).Cast<CharaName>().Select(Chara).ToArray();
        data.still = Make.Sprites("still", 1);
        return data;
    }

    static SceneInfo Scene(EventName eventName, string file, MoveType move, EventName next = EventName.NONE,
        int nextStage = 0, BGMName bgm = BGMName.会話, bool monologue = false)
    {
        var scene = Make.Data<SceneInfo>(file);
        scene.eventName = eventName;
        scene.moveType = move;
        scene.nextEvent = next;
        scene.nextStage = nextStage;
        scene.bgm = bgm;
        scene.isMonologue = monologue;
        scene.detail = Make.Asset($"scenario/{file}.txt");
        return scene;
    }

    static CharaFile Chara(CharaName name)
    {
        var chara = Make.Data<CharaFile>("Chara_" + name);
        chara.charaName = name;
        chara.displayName = name.ToString();
        chara.voice = Make.Clip("voice_" + name);
        chara.face = Make.Sprites($"face_{name}_", 2);
        chara.icon = Make.Sprite("icon_" + name);
        return chara;
    }

    // ---------------- IroiroEvent ----------------

    static IroiroEvent MakeIroiro()
    {
        var data = Make.Data<IroiroEvent>("IroiroEvent");
        data.FadeObj = FadeCanvas();
        data.balloonObj = Balloon();
        data.Skins = Enumerable.Range(0, 11).Select(Skin).ToArray();
        data.Musics = Enum.GetValues(typeof(BGMName)).Cast<BGMName>()
            .Select(n => new MusicData { musicTitle = n, MusicFile = Make.Clip("bgm_" + n) }).ToArray();
        data.Secures = new[]
        {
            Secure("Corundum", 3, new Color(0.2f, 0f, 0f), new Color(1f, 0.3f, 0.3f), new Color(0.4f, 0f, 0f)),
            Secure("Bixby", 4, new Color(0f, 0.2f, 0f), new Color(0.3f, 1f, 0.3f), new Color(0f, 0.4f, 0f)),
            Secure("Andrah", 5, new Color(0f, 0f, 0.2f), new Color(0.3f, 0.3f, 1f), new Color(0f, 0f, 0.4f)),
            Secure("Zero", 6, new Color(0.1f, 0.1f, 0.1f), new Color(1f, 1f, 1f), new Color(0.2f, 0.2f, 0.2f)),
        };
        data.Flags = new[]
        {
            Flagment("ログ01", FlagType.LTR, 100, EventName.独白_誰かの決意, null, "はじめの きろく。"),
            Flagment("ログ02", FlagType.OTR, 200, EventName.対話_信頼の起点, null, "ディーの きろく。"),
            Flagment("ログ03", FlagType.LTR, 300, EventName.対話_信頼の待ち, EventName.対話_ハッキング, "ハックの てがかり。"),
            Flagment("ログ04", FlagType.OTR, 400, EventName.対話_おしゃべりの符丁, null, "ふちょうの きろく。"),
            Flagment("ログ05", FlagType.LTR, 500, EventName.対話_あるいは示唆, null, "しさの きろく。"),
        };
        data.Tips = new[]
        {
            Tip(global::Tips.アンカー, "ほる ばしょの しるし。すすむと ひらく。"),
            Tip(global::Tips.デブリ, "ブロックから でる かけら。6つで つよくなる。"),
        };
        data.SE = new[] { Make.Clip("se_open"), Make.Clip("se_event"), Make.Clip("se_close") };
        return data;
    }

    /// <summary>FadeManager's canvas: a Canvas with one Image under it.</summary>
    static GameObject FadeCanvas()
    {
        var prefab = Make.Prefab("FadeCanvas", ui: true);
        prefab.AddComponent<Canvas>();
        Make.Cover("FadeImage", prefab.transform);
        return prefab;
    }

    /// <summary>TipsSetter's balloon: a button with its label; a tap also closes it (CloseButton).</summary>
    static GameObject Balloon()
    {
        var prefab = Make.Prefab("TipsBalloon", ui: true);
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>().onClick.AddPersistentListener(prefab.AddComponent<CloseButton>().CloseBalloon);
        Make.Text("BalloonText", prefab.transform);
        return prefab;
    }

    /// <summary>Sprites indexed by count entries (colour, noise, image), each with images entries.</summary>
    public static BlockInfo[] Infos(string name, int count, int images) =>
        Enumerable.Range(0, count).Select(i => new BlockInfo { damageImage = Make.Sprites($"{name}{i}_", images) }).ToArray();

    const int Colours = 5;   // BlockType values, indexing sprites by start colour
    const int Damages = 3;   // damage 0 to 2
    const int Noises = 2;    // Noise.White and Noise.Black

    static BlockSkin Skin(int stage)
    {
        var skin = Make.Data<BlockSkin>($"Skin{stage:00}");
        skin.crackSE = Enumerable.Range(0, Colours).Select(c => Make.Clip($"crack{stage:00}_{c}")).ToArray();
        skin.blockImage = Infos($"skin{stage:00}_block", Colours, Damages);
        skin.noiseBlock = Infos($"skin{stage:00}_noise", Noises, Colours);
        return skin;
    }

    static SecureInfo Secure(string codeName, int hp, Color zero, Color one, Color bg)
    {
        var secure = Make.Data<SecureInfo>("Secure_" + codeName);
        secure.codeName = codeName;
        secure.messages = new[] { "ACCESS DENIED.", "INTRUDER FOUND." };
        secure.ZeroColor = zero;
        secure.OneColor = one;
        secure.BGColor = bg;
        secure.onBlock = Infos($"secure_{codeName}_block", Colours, Damages);
        secure.noiseBlock = Infos($"secure_{codeName}_noise", Noises, Colours);
        secure.actSE = Enumerable.Range(0, 3).Select(i => Make.Clip($"secure_{codeName}_se{i}")).ToArray();
        secure.hp = hp;
        secure.securePrefab = StagePrefabs.Secure();
        return secure;
    }

    static FlagmentInfo Flagment(string name, FlagType type, int cost, EventName open, EventName? add, string text)
    {
        var flag = Make.Data<FlagmentInfo>("Flag_" + name);
        flag.flagName = name;
        flag.flagCaption = "サイズ：1KB";
        flag.flagType = type;
        flag.flagCost = cost;
        flag.flagIcon = Make.Sprite($"flag_{name}_icon");
        flag.flagSumb = Make.Sprite($"flag_{name}_sumb");
        flag.flagImage = Make.Sprite($"flag_{name}_image");
        flag.flagText = text;
        flag.openInfo = Scene(open);
        flag.addInfo = add == null ? null : Scene(add.Value);
        return flag;
    }

    static TipsInfo Tip(Tips name, string text)
    {
        var tip = Make.Data<TipsInfo>("Tips_" + name);
        tip.tipsName = name;
        tip.dispName = name.ToString();
        tip.tipsImage = Make.Sprite("tips_" + name);
        tip.tipsText = text;
        return tip;
    }

    // ---------------- StageInfo ----------------

    static readonly string[] StageNames =
        { "チュートリアル", "いりぐち", "つながり", "ふかみ", "わかれみち", "あらし", "カウント", "こおり", "そこ", "はて", "コード" };
    static readonly int[] TurnLimits = { 50, 40, 40, 45, 45, 50, 50, 55, 55, 60, 64 };
    static readonly string[] EyeCatchTexts =
    {
        "ほりかたを おぼえる。", "はじめての アンカー。", "レイヤーが つながる。", "もっと ふかく。", "みちが わかれる。",
        "あらしで みえない。", "じかんが へっていく。", "ときどき こおる。", "そこが ちかい。", "はての さき。", "さいごの コード。",
    };

    static StageInfo[] MakeStages()
    {
        var jammers = StagePrefabs.Jammers();
        var stageInfos = new StageInfo[11];
        for (int i = 0; i < 11; i++)
        {
            var stage = Make.Data<StageInfo>($"Stage{i:00}");
            stage.stageOrder = i;
            stage.stageName = StageNames[i];
            stage.turnLimit = TurnLimits[i];
            stage.stageMusic = new[] { Make.Clip($"stage{i:00}") };
            stage.stageTalk = new TalkFiles { fileSet = new[] { Make.Asset($"talk/stage{i:00}.txt") } };
            stage.stageTalkEvent = Enumerable.Range(0, 15).Select(h => Hook(i, h)).ToArray();
            stage.kickOff = i == 3 ? Scene(EventName.対話_ハッキング) : i == 10 ? Scene(EventName.突入_オンプ) : null;
            stage.firstEvent = Scene(i == 1 ? EventName.対話_信頼の起点 : i == 2 ? EventName.対話_信頼の待ち
                : i == 9 ? EventName.対話_あるいは示唆 : EventName.なし);
            stage.passed = (i == 1 ? new[] { EventName.独白_誰かの決意 } : i == 2 ? new[] { EventName.対話_信頼の起点 }
                : i == 3 ? new[] { EventName.対話_信頼の待ち } : i == 4 ? new[] { EventName.対話_おしゃべりの符丁 }
                : i == 10 ? new[] { EventName.対話_あるいは示唆 } : new EventName[0]).Select(Scene).ToArray();
            stage.necessary = i == 3 ? new[] { iroiro.Flags[1] } : i == 5 ? new[] { iroiro.Flags[3] } : new FlagmentInfo[0];
            stage.Tiles = StagePrefabs.Layers(i);
            stage.jammerPrefab = i < 2 ? new GameObject[0] : jammers;   // jammers come from stage 2 on
            stage.eyeCatchPict = Make.Sprite($"eyecatch{i:00}");
            stage.eyeCatchText = EyeCatchTexts[i];
            stageInfos[i] = stage;
        }
        return stageInfos;
    }

    /// <summary>The talk range of hook h (a HookWard value) on a stage; -1 for none.</summary>
    static StageTalkEvent Hook(int stage, int h)
    {
        int block = h == (int)HookWard.Start ? 1 : stage < 2 && h <= (int)HookWard.EV_ExecuteDee ? h + 2 : -1;
        return new StageTalkEvent { start = block, end = block };
    }
}
