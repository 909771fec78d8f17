// The Stage scene: the puzzle of stage GameFlags.curFlag().stageNum. Creates the objects the stage
// scripts look up (UIHub, SubUIHub, StageController and its helpers, the talk window, console,
// tutorial, confirm, result, settings and log windows), sets the fields the inspector would have
// set, and wires each button to the script method it stands for. The grid layers and the other
// prefabs come from StagePrefabs; a block in column c, row r of the focused layer is at (c, -r).
using System.Linq;
using RedBlueGames.Tools.TextTyper;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Sets up the Stage scene entirely in code: each object the stage scripts look up is created,
/// given the fields the inspector would fill, and linked to the others before any of them runs.
/// </summary>
public static class StageScene
{
    /// <summary>The audio mixer asset, one for the whole run as the engine loads it.</summary>
    static AudioMixer mixer;

    /// <summary>The item buttons' names, by ItemType.</summary>
    static readonly string[] ItemNames = { "Ctrl", "BS", "Alt", "Dee", "Ctrl_EV", "BS_EV", "Alt_EV", "Dee_EV" };

    /// <summary>
    /// Steps run in a fixed order: first the objects and components, then the buttons, then the
    /// cross-references between hubs and scripts. A method group such as buttonMethod.GoHome binds
    /// to its instance as soon as it is created, so each script a button calls has to exist before
    /// that button is made.
    /// </summary>
    public static void Build()
    {
        // Holds every non-UI stage script and the AudioSource that hub.AudioSource plays sound
        // effects through.
        var system = Make.Obj("StageSystem");
        var glitch = system.AddComponent<GlitchFx>();
        // A root object outside the canvas; the grid layers go under it through hub.GridParent.
        var gridParent = Make.Obj("GridParent").transform;

        // ---- canvas and HUD ----
        var canvasObj = Make.UI("Canvas");
        // Canvas, UIHub, SubUIHub and PauseController share this one object, so each can reach the
        // others through GetComponent as well as through the fields set below.
        var canvas = canvasObj.AddComponent<Canvas>();
        var hub = canvasObj.AddComponent<UIHub>();
        var sub = canvasObj.AddComponent<SubUIHub>();
        var pause = canvasObj.AddComponent<PauseController>();
        var ui = canvasObj.transform;

        // Background, Window and Alert are passed on twice: to the hub and to StageColorChanger,
        // which recolours them.
        var background = Make.Image("Background", ui);
        var window = Make.Image("Window", ui);
        var alert = Make.Image("Alert", ui);
        var gridView = Make.UI("GridView", ui).transform;
        var tapBack = Make.UI("TapBack", ui);
        var tapBackAnim = tapBack.AddComponent<Animator>();
        var bootText = Make.Text("BootText", tapBack.transform);
        var hud = Make.UI("HUD", ui).transform;
        var texts = new[]
        {
            Make.Text("Turn", hud), Make.Text("TurnLabel", hud, "TURN"), Make.Text("Layer", hud), Make.Text("Score", hud),
        };
        // Goes into colorChanger.oneText along with the four HUD texts, so the scene's colour
        // changes reach it too.
        var duggerName = Make.Text("DuggerName", hud, "JZ@DIGGER");

        var stageController = system.AddComponent<StageController>();
        var stageCreater = system.AddComponent<StageCreater>();
        var colorChanger = system.AddComponent<StageColorChanger>();
        var jammerHost = system.AddComponent<JammerHost>();
        var itemController = system.AddComponent<ItemController>();
        var buttonMethod = system.AddComponent<ButtonMethod>();
        var secureActor = system.AddComponent<SecureActor>();
        var securePlay = system.AddComponent<SecurePlay>();
        var gimmick = system.AddComponent<GimmickSetter>();
        var stageTalker = system.AddComponent<StageTalker>();
        var seSource = system.AddComponent<AudioSource>();

        // GoAhead scrolls by -1 and GoBack by +1. Only GoAhead is stored, and it becomes
        // hub.goAheadBtn.
        var goAhead = Make.Button("GoAhead", hud, () => buttonMethod.ScrollGrid(-1));
        Make.Button("GoBack", hud, () => buttonMethod.ScrollGrid(1));
        var goHome = Make.Button("GoHome", hud, buttonMethod.GoHome);

        // Items: the bar of icons, and for each kind a row (its cover) with the button and the EV one.
        var itemBar = (RectTransform)Make.UI("ItemBar", hud).transform;
        // Sorted in ItemNames order, so entry i and ItemNames[i] refer to the same item.
        UnityEngine.Events.UnityAction[] itemActions =
        {
            buttonMethod.ExecuteCtl, buttonMethod.ExecuteBsc, buttonMethod.ExecuteAlt, buttonMethod.ExecuteDee,
            buttonMethod.EV_ExecuteCtl, buttonMethod.EV_ExecuteBsc, buttonMethod.EV_ExecuteAlt, buttonMethod.EV_ExecuteDee,
        };
        // Four rows and eight buttons. For i = 2, row "AltRow" holds "Alt" (ExecuteAlt) at index 2
        // and "Alt_EV" (EV_ExecuteAlt) at index 6. Every row starts hidden, and each EV button
        // starts hidden inside its row.
        var itemCovers = new GameObject[4];
        var itemButtons = new GameObject[8];
        for (int i = 0; i < 4; i++)
        {
            itemCovers[i] = Make.UI(ItemNames[i] + "Row", hud, active: false);
            itemButtons[i] = Make.Button(ItemNames[i], itemCovers[i].transform, itemActions[i]).gameObject;
            itemButtons[i + 4] = Make.Button(ItemNames[i + 4], itemCovers[i].transform, itemActions[i + 4], active: false).gameObject;
        }
        Make.Button("Trash", hud, buttonMethod.Trash);
        Make.Button("TrashEV", hud, buttonMethod.TrashEV);
        // Only Purge is stored, as hub.PurgeBtnObject. Trash and TrashEV are wired up and then
        // left alone.
        var purge = Make.Button("Purge", hud, buttonMethod.TrashRecycle).gameObject;

        // ---- console ----
        var consoleObj = Make.UI("Console", hud);
        // Four log lines, each of them a text with its own TextTyper. The CanvasGroup on the
        // console object serves as logParent.
        var logger = consoleObj.AddComponent<ConsoleLogger>();
        logger.UIHub = hub;
        logger.logParent = consoleObj.AddComponent<CanvasGroup>();
        logger.LogObjs = Enumerable.Range(0, 4).Select(i =>
        {
            var text = Make.Text("Log" + i, consoleObj.transform);
            return new LogObj { logTextObj = text.gameObject, logText = text, TextTyper = text.gameObject.AddComponent<TextTyper>() };
        }).ToArray();
        // The counter sits directly under the canvas rather than in the console, and it starts
        // hidden.
        logger.countText = Make.Text("Count", ui, "", active: false);
        var consoleEx = Make.UI("ConsoleEx", ui, active: false);
        var consoleLine = Make.Text("ConsoleLine", consoleEx.transform);
        Make.Button("CloseConsoleLog", consoleEx.transform, () => consoleEx.SetActive(false));
        // This button carries two handlers: one makes ConsoleEx visible, the other calls
        // logger.SetLogEx. CloseConsoleLog hides the window again without going through the
        // logger.
        var consoleButton = Make.Button("ConsoleLog", hud, () => consoleEx.SetActive(true));
        consoleButton.onClick.AddPersistentListener(logger.SetLogEx);

        // ---- talk: the controller, and the window SSTalk types into ----
        var talkObj = Make.UI("Talk", ui);
        // TalkController, SSTalk and TalkSounds all receive the same TextTyper that sits on
        // Message, so typing, display and voice sounds follow a single typer.
        var talk = talkObj.AddComponent<TalkController>();
        var talkSounds = talkObj.AddComponent<TalkSounds>();
        talkSounds.audioSource = talkObj.AddComponent<AudioSource>();
        var talkWindow = Make.UI("TalkWindow", ui, active: false);
        var ssTalk = talkWindow.AddComponent<SSTalk>();
        var face = Make.Image("Face", talkWindow.transform);
        ssTalk.faceImage = face;
        ssTalk.faceRect = (RectTransform)face.transform;
        ssTalk.Image = Make.Image("Icon", talkWindow.transform);
        ssTalk.Name = Make.Text("Name", talkWindow.transform);
        var message = Make.Text("Message", talkWindow.transform);
        var typer = message.gameObject.AddComponent<TextTyper>();
        ssTalk.TextTyper = typer;
        talk.SubUIHub = sub;
        talk.TextTyper = typer;
        talk.TalkSounds = talkSounds;
        talk.SSTalk = ssTalk;
        talkSounds.TextTyper = typer;
        // Opening and closing the serif log go through talk.SerifLogActivate, not SetActive, so
        // TalkController handles that window itself.
        var serifLog = Make.UI("SerifLogWindow", ui, active: false);
        talk.serifLogObj = serifLog;
        talk.serifLine = Make.Text("SerifLine", serifLog.transform);
        Make.Button("CloseSerifLog", serifLog.transform, () => talk.SerifLogActivate(false));
        Make.Button("SerifLog", hud, () => talk.SerifLogActivate(true));

        // ---- pause and settings ----
        pause.pauseUIPrefab = StagePrefabs.PauseWindow();
        // The canvas is passed as Parent together with the pause window prefab.
        pause.Parent = ui;
        Make.Button("Pause", hud, pause.PauseP);
        var config = Make.UI("Config", ui, active: false);
        var tuner = config.AddComponent<VolumeTuner>();
        // The field is static, so later builds reuse the first mixer.
        mixer ??= new AudioMixer { name = "Mixer" };
        tuner.mixer = mixer;
        tuner.Config = config;
        tuner.SEChecker = config.AddComponent<AudioSource>();
        tuner.checker = Make.Clip("se_check");
        // Both sliders run from 0 to 10 through the step buttons made by Slider below, and each
        // step calls the matching VolumeTuner method.
        tuner.BGMSlider = Slider("BGMSlider", config.transform, tuner.ChangeBGMVolume);
        tuner.SESlider = Slider("SESlider", config.transform, tuner.ChangeSEVolume);
        Make.Button("CloseSettings", config.transform, () => tuner.WindowSet(false));
        Make.Button("DeleteData", config.transform, tuner.DeleteData);
        Make.Button("Settings", hud, () => tuner.WindowSet(true));

        // ---- tutorial, confirm, result ----
        var tutorial = Make.UI("Tutorial", ui, active: false);
        var tutorialPlayer = tutorial.AddComponent<TutorialPlayer>();
        var tutorialCover = Make.UI("TutorialCover", tutorial.transform);
        var tutorialWindow = (RectTransform)Make.UI("TutorialWindow", tutorial.transform).transform;
        // RaycastOffCanceler is given the skip button's own Image.
        var skip = Make.Button("TutorialSkip", tutorial.transform, tutorialPlayer.TutorialSkip);
        skip.gameObject.AddComponent<RaycastOffCanceler>().image = skip.GetComponent<Image>();
        tutorialPlayer.TalkController = talk;
        tutorialPlayer.StageTalker = stageTalker;
        tutorialPlayer.window = tutorialWindow;
        // Indexes itemButtons by the numeric value of ItemType.Alt, so the order of ItemNames has
        // to match ItemType for this to pick the Alt button.
        var altButton = itemButtons[(int)ItemType.Alt].GetComponent<Button>();
        // serifNum is 15 + i, so the steps use talk blocks 15 through 25. Step 0 carries order 1
        // and no button, so it leads to step 1 straight away. Step 3 leads to step 4 only after
        // Alt is tapped. Step 10 makes the GoHome image tappable.
        tutorialPlayer.taps = new[]
        {
            Step(0, order: 1), Step(1), Step(2), Step(3, order: 4, button: altButton), Step(4), Step(5), Step(6),
            Step(7), Step(8), Step(9), Step(10, image: goHome.GetComponent<Image>()),
        };
        // Stage 2's event steps use talk 3, giving serifNum 3 to 6. The last of them makes GoHome
        // tappable.
        tutorialPlayer.taps02 = new[]
        {
            Step(0, talk: 3), Step(1, talk: 3), Step(2, talk: 3), Step(3, image: goHome.GetComponent<Image>(), talk: 3),
        };

        // Yes and No both go through sub.Confirm, passing true and false.
        var confirm = Make.Cover("Confirm", ui, active: false).gameObject;
        Make.Button("Yes", confirm.transform, () => sub.Confirm(true));
        Make.Button("No", confirm.transform, () => sub.Confirm(false));
        var result = Make.Cover("Result", ui, active: false).gameObject;
        var scoreResult = Make.Text("ScoreResult", result.transform);
        var endResult = Make.Button("EndResult", result.transform, sub.EndResult).gameObject;
        // Retry starts hidden. EndResult and Retry end up at indices 0 and 1 of sub.retryBtn.
        var retry = Make.Button("Retry", result.transform, sub.Retry, active: false).gameObject;

        // Empty parents under the canvas for objects created at runtime. popParent goes to
        // SubUIHub; the others go to UIHub.
        var popParent = (RectTransform)Make.UI("PopParent", ui).transform;
        var hpParent = Make.UI("HPParent", ui).transform;
        var gimmickParent = Make.UI("GimmickParent", ui).transform;
        var letterParent = Make.UI("LetterParent", ui).transform;

        // ---- the hubs ----
        hub.duggerName = duggerName;
        hub.ConsoleLogger = logger;
        hub.SubUIHub = sub;
        hub.StageController = stageController;
        hub.ButtonMethod = buttonMethod;
        hub.StageCreater = stageCreater;
        hub.StageColorChanger = colorChanger;
        hub.SecureActor = secureActor;
        hub.StageTalker = stageTalker;
        hub.AudioSource = seSource;
        hub.canvas = canvas;
        hub.texts = texts;
        hub.ItemParent = itemBar;
        hub.GridParent = gridParent;
        hub.GridView = gridView;
        hub.itemIcon = StagePrefabs.ItemIcon();
        hub.alert = alert;
        // Takes only the first four buttons, the base items. itemBtnObject, by contrast, holds all
        // eight, EV ones included.
        hub.itemBtn = itemButtons.Take(4).Select(b => b.GetComponent<Image>()).ToArray();
        hub.itemBtnObject = itemButtons;
        hub.itemBtnCover = itemCovers;
        hub.PurgeBtnObject = purge;
        // Fourteen clips, se_stage00 to se_stage13, indexed by number.
        hub.SE = Enumerable.Range(0, 14).Select(i => Make.Clip($"se_stage{i:00}")).ToArray();
        hub.trail = StagePrefabs.Trail();
        hub.focus = StagePrefabs.Focus();
        hub.hpPanel = StagePrefabs.HPPanel();
        hub.hpParent = hpParent;
        hub.tapBackAnim = tapBackAnim;
        hub.bootText = bootText;
        hub.letterParent = letterParent;
        // Four wide and four button sprites, four mini-mode groups with three images each, and
        // eight icons, one per entry in ItemNames.
        hub.wideBtnImage = Make.Sprites("item_wide_", 4);
        hub.itemBtnImage = Make.Sprites("item_button_", 4);
        hub.miniModeImage = GameData.Infos("mini_", 4, 3);
        hub.miniModeOnImage = GameData.Infos("mini_on_", 4, 3);
        hub.itemIconImage = Make.Sprites("item_icon_", 8);
        hub.goAheadBtn = goAhead;
        hub.windowSprites = Make.Sprites("window_", 2);
        hub.windowImage = window;
        hub.GimmickSetter = gimmick;
        hub.gimmickParent = gimmickParent;

        sub.UIHub = hub;
        sub.VolumeTuner = tuner;
        sub.TutorialPlayer = tutorialPlayer;
        sub.consoleLine = consoleLine;
        sub.confirm = confirm;
        sub.result = result;
        sub.tutorial = tutorial;
        sub.tutorialCover = tutorialCover;
        // Index 0 is EndResult and index 1 is the Retry button, which starts hidden.
        sub.retryBtn = new[] { endResult, retry };
        sub.scoreResult = scoreResult;
        sub.popParent = popParent;

        // ---- the stage's scripts ----
        stageController.UIHub = hub;
        stageController.JammerHost = jammerHost;
        stageController.ItemController = itemController;
        stageController.StageColorChanger = colorChanger;

        stageCreater.StageController = stageController;
        stageCreater.UIHub = hub;
        stageCreater.bgSprite = Make.Sprites("bg_", 11);
        stageCreater.bgImage = background;
        // Ten entries, CodeLayers + 1. Entries 0 to 8 each hold one codeSet whose codeNum is
        // (Alphabet)i. Entry 9 holds none, which lines up with Eta's last layer in stage 10.
        stageCreater.codes = Enumerable.Range(0, StagePrefabs.CodeLayers + 1).Select(i => new BreakCode
        {
            sets = i < StagePrefabs.CodeLayers ? new[] { new BreakCode.codeSet { codeNum = (Alphabet)i } } : new BreakCode.codeSet[0],
        }).ToArray();
        // Gives "CODE 01 OPEN." through "CODE 10 OPEN.", one per entry in codes.
        stageCreater.codeText = Enumerable.Range(0, StagePrefabs.CodeLayers + 1).Select(i => $"CODE {i + 1:00} OPEN.").ToArray();

        colorChanger.UIHub = hub;
        // Each material is created with nothing but a name.
        colorChanger.materials = new[] { new Material { name = "Binarize_BG" }, new Material { name = "Binarize_Text" }, new Material { name = "Binarize_Clear" } };
        colorChanger.transparent = new Material { name = "Transparent" };
        colorChanger.BGImage = background;
        colorChanger.BGColor = Color.black;
        // Binarizing covers the whole HUD plus the Window image. Alert goes transparent with white
        // at half alpha instead.
        colorChanger.binarizeParent = new[] { hud.gameObject };
        colorChanger.binarizeImage = new[] { window };
        colorChanger.transparentImage = new[] { alert };
        colorChanger.transColor = new[] { new Color(1f, 1f, 1f, 0.5f) };
        colorChanger.oneText = texts.Append(duggerName).ToArray();
        colorChanger.scrreenColor = new Color(0f, 0f, 1f);
        colorChanger.GlitchFx = glitch;

        // References that run both ways, secureActor to securePlay and back, are set on both sides
        // here, as are StageController's links to its helpers.
        jammerHost.UIHub = hub;
        jammerHost.StageController = stageController;
        itemController.UIHub = hub;
        itemController.StageController = stageController;
        buttonMethod.UIHub = hub;
        secureActor.UIHub = hub;
        secureActor.SecurePlay = securePlay;
        securePlay.SecureActor = secureActor;
        securePlay.UIHub = hub;
        gimmick.UIHub = hub;
        // The link panel prefab is built once in StagePrefabs, and later calls return the same
        // object.
        gimmick.linkPanel = StagePrefabs.LinkPanel();
        // StageTalker shares the talk window, message text and face with SSTalk and
        // TutorialPlayer, so every talk source draws into the same window.
        stageTalker.TalkController = talk;
        stageTalker.talkWindow = talkWindow;
        stageTalker.messageText = message;
        stageTalker.face = face;
        stageTalker.UIHub = hub;
    }

    /// <summary>Tutorial step i: its talk is the stage's talk block talk + i (stage 0's steps from
    /// block 15, stage 2's event steps from block 3). order (as TalkController reads it): 0 shows
    /// the highlight; else the step it leads to, at once with no button, or when the button is
    /// tapped. image is what the step makes tappable.</summary>
    static Taps Step(int i, int order = 0, Button button = null, Image image = null, int talk = 15) => new Taps
    {
        orderNum = order,
        wait = 0.2f,
        serifNum = talk + i,
        windowPos = new Vector3(0, -i * 40, 0),
        windowSize = new Vector3(80, 40, 0),
        tapBtn = button,
        tapObj = button != null ? button.GetComponent<Image>() : image,
    };

    /// <summary>A slider 0 to 10 (the steps of GameBase.volumeDB). Its two buttons stand in for a
    /// drag of one step, after which the slider calls its onValueChanged method.</summary>
    static Slider Slider(string name, Transform parent, UnityEngine.Events.UnityAction onValueChanged)
    {
        // Steps the slider with two child buttons. At 10, Up computes Mathf.Min(10, 11) = 10 and
        // still calls onValueChanged, and Down at 0 behaves the same way.
        var slider = Make.UI(name, parent).AddComponent<Slider>();
        Make.Button(name + "Down", slider.transform, () => { slider.value = Mathf.Max(0, slider.value - 1); onValueChanged(); });
        Make.Button(name + "Up", slider.transform, () => { slider.value = Mathf.Min(10, slider.value + 1); onValueChanged(); });
        return slider;
    }
}
