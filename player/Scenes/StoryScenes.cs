// The story scenes as the engine would load them: Call (an event or a replay), Catch (the card of
// the next stage), Chat (questions to Dee) and the credits. Each builder makes the objects, sets the
// fields the scripts look up and wires the buttons; the engine wakes them once the scene is built.
using RedBlueGames.Tools.TextTyper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StoryScenes
{
    /// <summary>The MoveType member whose scene plays the credits.</summary>
    public const string CreditsScene = "EndCredit";

    /// <summary>What the builders keep of a talk: its controller and the text it types into.</summary>
    class Talk
    {
        public TalkController Controller;
        public TextMeshProUGUI Serif;
    }

    /// <summary>TalkController with SSTalk and TalkSounds; the name, icon, face and typed text
    /// go under window.</summary>
    static Talk MakeTalk(Transform root, Transform window, Image face)
    {
        var go = Make.Obj("Talk", root);
        var talk = new Talk();
        talk.Controller = go.AddComponent<TalkController>();
        var ssTalk = go.AddComponent<SSTalk>();
        var sounds = go.AddComponent<TalkSounds>();
        ssTalk.Name = Make.Text("Name", window);
        ssTalk.Image = Make.Image("Icon", window);
        talk.Serif = Make.Text("Serif", window);
        var typer = talk.Serif.gameObject.AddComponent<TextTyper>();
        ssTalk.TextTyper = typer;
        ssTalk.faceImage = face;
        ssTalk.faceRect = face.GetComponent<RectTransform>();
        sounds.TextTyper = typer;
        sounds.audioSource = go.AddComponent<AudioSource>();
        talk.Controller.TextTyper = typer;
        talk.Controller.TalkSounds = sounds;
        talk.Controller.SSTalk = ssTalk;
        return talk;
    }

    public static void BuildCall()
    {
        // TipsSetter and CloseButton play their sounds on the root's AudioSource.
        var root = Make.UI("Call");
        root.AddComponent<AudioSource>();
        var starter = root.AddComponent<EventStarter>();
        var router = root.AddComponent<EventActionRouter>();
        // EventStarter enables it once the scene's info is set.
        router.enabled = false;
        starter.EventActionRouter = router;

        // canvas[0] holds the talk, canvas[1] the still picture.
        var talkCanvas = Make.UI("TalkCanvas", root.transform);
        var stillCanvas = Make.UI("StillCanvas", root.transform, false);
        router.canvas = new[] { talkCanvas, stillCanvas };
        router.stillImage = Make.Image("Still", stillCanvas.transform);

        // The character (its face sprite and RefFacer's Animator) is the event UI, shown unless the
        // scene is a monologue.
        var chara = Make.Image("Chara", talkCanvas.transform, false);
        chara.gameObject.AddComponent<Animator>();
        chara.gameObject.AddComponent<RefFacer>();
        var talk = MakeTalk(root.transform, talkCanvas.transform, chara);
        router.TalkController = talk.Controller;
        talk.Controller.eventUIs = new[] { chara.gameObject };

        // The dialogue log.
        Make.Button("Log", talkCanvas.transform, () => talk.Controller.SerifLogActivate(true), "Log");
        var log = Make.UI("SerifLog", talkCanvas.transform, false);
        talk.Controller.serifLogObj = log;
        talk.Controller.serifLine = Make.Text("SerifLogText", log.transform);
        Make.Button("LogClose", log.transform, () => talk.Controller.SerifLogActivate(false), "Close");

        // Skip: the panel asks before the event ends.
        Make.Button("Skip", talkCanvas.transform, () => starter.SkipPanelAct(true), "Skip");
        starter.skipPanel = Make.UI("SkipPanel", root.transform, false);
        Make.Button("SkipYes", starter.skipPanel.transform, starter.SkipEvent, "Yes");
        Make.Button("SkipNo", starter.skipPanel.transform, () => starter.SkipPanelAct(false), "No");

        // The thanks panel at the end of the test play.
        starter.thx = Make.UI("Thanks", root.transform, false);
        Make.Button("ToTitle", starter.thx.transform, starter.EndTest, "Title");

        // TipsSetter.Start reads child 0 as the balloon parent and child 1 as the detail panel
        // (name at its child 1, text at its child 2).
        var setter = Make.UI("TipsSetter", root.transform).AddComponent<TipsSetter>();
        Make.UI("Balloons", setter.transform);
        var detail = Make.UI("TipsDetail", setter.transform, false);
        Make.Button("TipsDetailClose", detail.transform, setter.CloseDetail, "Close");
        Make.Text("TipsDetailName", detail.transform);
        Make.Text("TipsDetailText", detail.transform);

        starter.TipsHome = MakeTipsHome(talkCanvas.transform);
    }

    /// <summary>The tips gotten so far, in a panel the Tips button opens. TipsHome stays on an
    /// active object so TipsSetter finds it.</summary>
    static TipsHome MakeTipsHome(Transform parent)
    {
        var home = Make.UI("TipsHome", parent).AddComponent<TipsHome>();
        Make.Button("Tips", home.transform, () => home.TipsActivate(true), "Tips");
        home.tipsHomeObj = Make.UI("TipsPanel", home.transform, false);
        Make.Button("TipsClose", home.tipsHomeObj.transform, () => home.TipsActivate(false), "Close");
        HomeScene.TipsViews(home, home.tipsHomeObj.transform);
        return home;
    }

    public static void BuildCatch()
    {
        var root = Make.UI("Catch");
        var setter = root.AddComponent<EyeCatchSetter>();
        // The whole card takes the tap that leads on.
        var card = Make.Button("CatchCard", root.transform, setter.GoToNext);
        setter.catchBG = card.GetComponent<Image>();
        setter.catchImage = Make.Image("CatchImage", card.transform);
        setter.titleText = Make.Text("CatchTitle", card.transform);
        setter.memoText = Make.Text("CatchMemo", card.transform);
    }

    public static void BuildChat()
    {
        var root = Make.UI("Chat");
        var qa = root.AddComponent<QAScripter>();

        qa.serifWindow = Make.UI("SerifWindow", root.transform, false);
        var face = Make.Image("Face", qa.serifWindow.transform);
        var talk = MakeTalk(root.transform, qa.serifWindow.transform, face);
        qa.TalkController = talk.Controller;
        qa.aText = talk.Serif;

        // Three question slots.
        qa.qArea = Make.UI("Questions", root.transform, false);
        qa.qText = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            int slot = i;
            var button = Make.Button("Q" + i, qa.qArea.transform, () => qa.ChatTalk(slot));
            qa.qText[i] = Make.Text("Q" + i + "Text", button.transform);
        }
        Make.Button("ChatClose", qa.qArea.transform, qa.CloseChat, "Close");
    }

    public static void BuildCredits()
    {
        var root = Make.UI(CreditsScene);
        // The credit track plays on this source; Music counts its bars and beats from it.
        var source = root.AddComponent<AudioSource>();
        source.clip = Make.Clip("bgm_credit");
        root.AddComponent<Music>();
        var credit = root.AddComponent<EndCredit>();
        credit.AudioSource = source;
        credit.creditFile = Make.Asset("credits.txt");
        // Logo and lines start clear; EndCredit fades them in on the beats.
        credit.titleLogo = Make.Image("TitleLogo", root.transform);
        credit.titleLogo.color = new Color(1f, 1f, 1f, 0f);
        credit.creditText = Make.Text("CreditText", root.transform);
        credit.creditText.color = new Color(1f, 1f, 1f, 0f);
    }
}
