// Tests of the story scenes: an event in Call, its skip, log, tips and replay, the Catch
// card, the chat and the credits, played through the player; then the rules they rest on (the
// scenario format and its commands, the event queue, the chat slots).
using System;
using System.Linq;
using RedBlueGames.Tools.TextTyper;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test runs inside Sandbox.Run and drives the game only through Player input, scene lookups
/// and the static game state, and the class holds no fields, so the tests share nothing through it.
/// </summary>
public class StoryTests
{
    /// <summary>Starts the game, queues the event and goes to Call as GameController.GoEvent does.</summary>
    static void PlayEvent(EventName eventName)
    {
        // The half-second of frames after start comes before the event is queued, so the queue and
        // GoEvent act on a running game.
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        GameController.WaitEventList(eventName);
        GameController.GoEvent();
        // The result of Until is dropped here, so a Call scene that never loads only shows up in
        // the caller's later asserts.
        Until(() => Scene == "Call");
    }

    /// <summary>Starts the game and fades to a scene, as the game's buttons do.</summary>
    static void Open(string scene)
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        // After the fade is asked for, a second of frames passes, because callers look at the new
        // scene at once.
        FadeManager.FadeName(scene);
        Player.Wait(1f);
    }

    /// <summary>Runs frames until the condition holds (at most the given seconds); true if it did.</summary>
    static bool Until(Func<bool> condition, float seconds = 10f)
    {
        // Each pass runs one frame with no input, at 30 frames a second, so the default 10 s
        // allows up to 300 frames and Until(..., 1f) allows 30. The condition is checked again on
        // return, so it still counts if it turns true on the last frame.
        for (int i = 0; i < seconds * 30 && !condition(); i++) Player.Run("");
        return condition();
    }

    /// <summary>Clicks through the talk until the look shows the text (at most 20 clicks).</summary>
    static string ClickUntil(string text)
    {
        string look = Player.Look();
        // The look is checked before any click, so text already on screen costs no click. At most
        // 20 clicks, each followed by 0.5 s, make about 10 s. The last look is returned even if
        // the text never showed, so callers that drop the result rely on their next assert.
        for (int i = 0; i < 20 && !look.Contains(text); i++)
        {
            Player.Run("click");
            Player.Wait(0.5f);
            look = Player.Look();
        }
        return look;
    }

    static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Returns null when no object of the type exists, which the monologue test uses to show that
    /// no face rig is present.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();

    // ---------------- jobs ----------------

    [Fact]
    public void EventPlaysItsScenarioThenMovesOn() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.対話_信頼の起点);
        // GoEvent takes the event off the queue, marks it known, lists it in the side flags and
        // saves, which the four asserts check in turn.
        Assert.Empty(GameFlags.curFlag().waitEvent);
        Assert.True(GameController.isSceneKnown(EventName.対話_信頼の起点));
        Assert.Contains(EventName.対話_信頼の起点, GameFlags.sideFlags.knownEvent);
        Assert.True(ES3.KeyExists("GameFlags"));

        Assert.True(Until(() => Find<TextTyper>().IsTyping));
        // One more frame runs after typing starts, before the icon, face and voice are checked.
        Player.Run("");
        var talk = Find<SSTalk>();
        Assert.Equal("icon_ディー", talk.Image.sprite.name);
        Assert.Equal("face_ディー_0", talk.faceImage.sprite.name);
        Assert.Equal("voice_ディー", Find<TalkSounds>().audioSource.clip.name);
        Assert.True(Find<TalkSounds>().audioSource.isPlaying);
        Player.Run("click");
        Player.Wait(0.1f);
        Assert.Contains("text Serif: はじめまして、ジズ。\n", Player.Look());
        Player.Run("click");
        Player.Wait(0.5f);
        Assert.Contains("text Serif: ディーです。", Player.Look());

        // The return value is ignored: the scene assert on the next line is what fails if Catch
        // was never reached.
        ClickUntil("scene: Catch");
        Assert.Equal("Catch", Scene);
        // No engine error may be logged during the whole event.
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void SkipPanelEndsTheEventAndMovesOn() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.対話_信頼の起点);
        Assert.True(Until(() => Player.Look().Contains("text Name: ディー")));
        Player.Run("tap Skip");
        Assert.Contains("tap SkipYes", Player.Look());
        // SkipNo only closes the panel. The scene stays on Call and the confirmation button leaves
        // the look.
        Player.Run("tap SkipNo");
        Assert.DoesNotContain("tap SkipYes", Player.Look());

        Player.Run("tap Skip");
        Player.Run("tap SkipYes");
        // At once, not after the rest of the scenario: the scene moves by its MoveType (Catch).
        Assert.True(Until(() => Scene == "Catch", 1f));
        // The skip flag is back to false once the scene has moved, so the next event does not
        // start skipped.
        Assert.False(GameTemp.skip);
    });

    [Fact]
    public void DialogueLogShowsTheLinesSaidWithTheirSpeaker() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.対話_信頼の起点);
        // Face sprite 0 of ディー is cleared before the talk, and the log below must still hold both
        // lines with the speaker's name.
        GameBase.charaDict["ディー"].face[0] = null;
        ClickUntil("text Serif: ディーです。");
        Player.Run("tap Log");
        // Inside one text entry the look writes line breaks as \\n. Each entry is "name:", the
        // line and a blank line, and the final real \n ends the look's row.
        Assert.Contains("text SerifLogText: ディー:\\nはじめまして、ジズ。\\n\\nディー:\\nディーです。\\n\\n\n", Player.Look());
        Player.Run("tap LogClose");
        Assert.DoesNotContain("SerifLogText", Player.Look());
    });

    [Fact]
    public void TipsInAnEventAreRecordedAndOpenTheirDetail() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.独白_誰かの決意);
        string look = ClickUntil("tap TipsBalloon(Clone)");
        // Tips are recorded in the order the scenario gives them, and the balloon shows the last
        // one, デブリ.
        Assert.Equal(new[] { Tips.アンカー, Tips.デブリ }, GameFlags.curFlag().gottenTips.Select(t => t.tipsName));
        Assert.Contains("text BalloonText: デブリ", look);

        Player.Run("tap TipsBalloon(Clone)");
        look = Player.Look();
        Assert.Contains("text TipsDetailName: デブリ", look);
        Assert.Contains("text TipsDetailText: ブロックから でる かけら。", look);
        Player.Run("tap TipsDetailClose");
        Assert.DoesNotContain("TipsDetailName", Player.Look());

        Player.Run("tap Tips");
        look = Player.Look();
        Assert.Contains("text TipsRowName: アンカー", look);
        Assert.Contains("text TipsRowName: デブリ", look);
    });

    [Fact]
    public void ReplayPlaysTheEventWithoutTouchingQueueOrSaveThenGoesHome() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        // A different event is queued first, so the asserts below can show that the replay leaves
        // the queue exactly as it was.
        GameController.WaitEventList(EventName.対話_信頼の待ち);
        // As RecollectionHome.GoReplay leaves it.
        GameTemp.recName = EventName.対話_信頼の起点;
        GameTemp.replay = true;
        FadeManager.FadeName("Call");
        Player.Wait(1f);

        Assert.Contains("text Serif: はじめまして、ジズ。", ClickUntil("はじめまして、ジズ。"));
        ClickUntil("scene: Home");
        Assert.Equal("Home", Scene);
        Assert.Equal(EventName.対話_信頼の待ち, GameFlags.curFlag().waitEvent.Single());
        Assert.False(GameController.isSceneKnown(EventName.対話_信頼の起点));
        Assert.Empty(GameFlags.sideFlags.knownEvent);
        // The replay writes no save file, unlike a normal play, which saves.
        Assert.False(ES3.FileExists());
    });

    [Fact]
    public void CatchShowsTheNextStageCardAndLeadsOn() => Sandbox.Run(() =>
    {
        Open("Catch");
        string look = Player.Look();
        Assert.Contains("text CatchTitle: アンカー?:---", look);
        Assert.Contains("text CatchMemo: ほりかたを おぼえる。", look);
        Assert.Equal("eyecatch00", Find<EyeCatchSetter>().catchImage.sprite.name);

        // Right after the tutorial the card leads to the opening monologue, which goes Home.
        Player.Run("tap CatchCard");
        Assert.True(Until(() => Scene == "Call"));
        Assert.True(GameController.isSceneKnown(EventName.独白_誰かの決意));
        // Before any stage is played, frontStage is 0, and the card reads アンカー?:--- (seen above).
        Assert.Equal(0, GameFlags.curFlag().frontStage);
        ClickUntil("scene: Home");
        Player.Wait(0.5f);
        FadeManager.FadeName("Catch");
        Player.Wait(1f);
        // Once the monologue is known, the same card shows stage 1, and tapping it leads Home
        // instead of to Call.
        Assert.Contains("text CatchTitle: アンカー1:いりぐち", Player.Look());
        Player.Run("tap CatchCard");
        Assert.True(Until(() => Scene == "Home"));
    });

    [Fact]
    public void ChatAnswersAQuestionThenOffersThreeAgain() => Sandbox.Run(() =>
    {
        Open("Chat");
        Assert.Contains("text Serif: なにを はなしますか？", ClickUntil("なにを はなしますか？"));
        // The talk is clicked until the question buttons appear. Q0 stands for all three slots
        // being filled.
        ClickUntil("tap Q0");
        string[] questions = Enumerable.Range(0, 3).Select(i => Find<QAScripter>().qText[i].text).ToArray();
        // The three slots hold three different questions, each a chapter's first question ending
        // in って？.
        Assert.Equal(3, questions.Distinct().Count());
        Assert.All(questions, q => Assert.EndsWith("って？", q));

        Player.Run("tap Q1");
        Player.Wait(1f);
        // Answering hides the buttons, and the answer is a Serif line ending in 。 until ほかには？
        // brings the buttons back.
        Assert.DoesNotContain("tap Q0", Player.Look());
        Assert.Matches("text Serif: .+。", Player.Look());
        ClickUntil("ほかには？");
        ClickUntil("tap Q0");
        Player.Run("tap ChatClose");
        Assert.True(Until(() => Scene == "Home"));
    });

    [Fact]
    public void CreditsShowOnTheBeatsAndAClickPlaysTheHappyEnd() => Sandbox.Run(() =>
    {
        Open(StoryScenes.CreditsScene);
        var music = Find<EndCredit>().AudioSource;
        Assert.DoesNotContain("クレジット", Player.Look());
        // Lines come every two bars from bar 4; a bar is 2 s at 120 beats a minute.
        Assert.True(Until(() => Player.Look().Contains("text CreditText: クレジット 1")));
        // Bar 4 at 2 s a bar starts at 8 s, and the next line, two bars later, comes at 12 s. The
        // 0.1 s window allows for the frames Until runs at.
        Assert.InRange(music.time, 8f, 8.1f);
        Assert.True(Until(() => Player.Look().Contains("text CreditText: クレジット 2")));
        Assert.InRange(music.time, 12f, 12.1f);

        // A click during the credits cuts them short and starts ハッピーエンド in Call.
        Player.Run("click");
        Assert.True(Until(() => Scene == "Call"));
        Assert.True(GameController.isSceneKnown(EventName.ハッピーエンド));
        // ハッピーエンド ends the test play: the thanks panel's button records it and goes to Title.
        ClickUntil("tap ToTitle");
        Player.Run("tap ToTitle");
        Assert.True(GameFlags.sideFlags.testClear);
        Assert.True(Until(() => Scene == "Title"));
    });

    // ---------------- rules ----------------

    [Fact]
    public void ScenarioBlocksAndCommandsDoWhatTheRouterSays() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.対話_信頼の起点);
        var router = Find<EventActionRouter>();
        // A speaker block: its lines split at @br, each with its own face.
        Assert.Contains("ディーです。", ClickUntil("ディーです。"));
        // The face animator is taken before the clicks, so its integers can be polled while the
        // @mirror command runs.
        var face = Find<RefFacer>().GetComponent<Animator>();
        Assert.Equal("face_ディー_1", Find<SSTalk>().faceImage.sprite.name);
        Player.Run("click");

        // @mirror 110 sets eye 1, mouth 1, option 0.
        Assert.True(Until(() => face.GetInteger("EyeInt") == 1));
        Assert.Equal(new[] { 1, 0 }, new[] { face.GetInteger("MouthInt"), face.GetInteger("OptionInt") });
        // @still 0 shows still 0 in place of the talk; @wait 5 (tenths) and @still close bring it back.
        Assert.True(Until(() => router.canvas[1].activeSelf));
        Assert.False(router.canvas[0].activeSelf);
        Assert.Equal("still0", router.stillImage.sprite.name);
        float shown = Time.time;
        Assert.True(Until(() => router.canvas[0].activeSelf));
        // Time is read from the frame the still canvas was first seen active. That can be up to a
        // frame late, hence the 1.5 to 1.7 s window.
        Assert.InRange(Time.time - shown, 1.5f, 1.7f);   // 1 s after the still, then @wait's 0.5 s
        Assert.False(router.canvas[1].activeSelf);
        // @se 1, then @bgm ポップ.
        Assert.True(Until(() => MusicSetting.AudioSource.clip.name == "bgm_ポップ"));
        Assert.True(MusicSetting.AudioSource.isPlaying);
        Assert.Contains("text Serif: よろしく。", ClickUntil("よろしく。"));
        // The last block goes back to face 0 after face 1 was shown for ディーです。.
        Assert.Equal("face_ディー_0", Find<SSTalk>().faceImage.sprite.name);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void MonologueHidesTheCharacterAndJizsName() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        var info = GameBase.TalkEvent.routeN.First(s => s.eventName == EventName.独白_誰かの決意);
        // Mixed line endings: a CRLF, then a lone LF after each block marker.
        info.detail = new TextAsset(info.detail.text.Replace("|||||\n\n", "|||||\r\n\n"));
        GameController.WaitEventList(EventName.独白_誰かの決意);
        GameController.GoEvent();
        Assert.Contains("text Serif: だれかが きめた。", ClickUntil("だれかが きめた。"));
        Assert.DoesNotContain("text Name:", Player.Look());
        // The monologue loads no face rig at all, on top of showing no name line.
        Assert.Null(Find<RefFacer>());
        Assert.Contains("text Serif: だから ほる。", ClickUntil("だから ほる。"));
    });

    [Fact]
    public void TipGottenBeforeIsNotRecordedAgainButGetsItsBalloon() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.独白_誰かの決意);
        ClickUntil("scene: Home");
        Player.Wait(0.5f);
        GameTemp.recName = EventName.独白_誰かの決意;
        GameTemp.replay = true;
        FadeManager.FadeName("Call");
        string look = ClickUntil("だから ほる。");
        Assert.Equal(2, GameFlags.curFlag().gottenTips.Count);
        // On the replay the two tips are already gotten: the count stays at 2, yet both balloons
        // are still spawned, and the tips list still has 2 rows.
        Assert.Equal(2, look.Split('\n').Count(l => l.StartsWith("tap TipsBalloon(Clone)")));
        Player.Run("tap Tips");
        Assert.Equal(2, Player.Look().Split('\n').Count(l => l.StartsWith("text TipsRowName")));
    });

    [Fact]
    public void QueueGivesItsHeadAndTheEventQueuesItsNext() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        GameController.WaitEventList(EventName.回想_イータとフェリカ);
        GameController.WaitEventList(EventName.対話_信頼の待ち);
        // The queue is played from its head, so 回想_イータとフェリカ, queued first, plays before 対話_信頼の待ち.
        GameController.GoEvent();
        Assert.Contains("text Name: フェリカ", ClickUntil("フェリカ"));
        // Its scenario adds choice_Alt behind the waiting event rather than in front of it.
        Assert.Equal(new[] { EventName.対話_信頼の待ち, EventName.choice_Alt }, GameFlags.curFlag().waitEvent);
        // @bgm stop.
        Assert.False(MusicSetting.AudioSource.isPlaying);

        // MoveType Call: GameController.GoEvent plays the head of the queue next.
        Assert.Contains("まっています。", ClickUntil("まっています。"));
        Assert.Equal(EventName.choice_Alt, GameFlags.curFlag().waitEvent.Single());
        Assert.Equal(new[] { EventName.回想_イータとフェリカ, EventName.対話_信頼の待ち }, GameFlags.sideFlags.knownEvent);
        // frontLine follows the last event played from the queue.
        Assert.Equal(EventName.対話_信頼の待ち, GameFlags.frontLine);
    });

    [Fact]
    public void KnownNextEventIsNotQueuedAgain() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Wait(0.5f);
        // With choice_Alt already known, the 回想 scenario's next event is not queued, which leaves
        // the queue empty.
        GameController.AddScene(EventName.choice_Alt);
        GameController.WaitEventList(EventName.回想_イータとフェリカ);
        GameController.GoEvent();
        Until(() => Scene == "Call");
        Assert.Empty(GameFlags.curFlag().waitEvent);
        // MoveType Call with nothing queued goes Home.
        ClickUntil("scene: Home");
        Assert.Equal("Home", Scene);
    });

    [Fact]
    public void StageEventSetsTheNextStage() => Sandbox.Run(() =>
    {
        PlayEvent(EventName.対話_ハッキング);
        ClickUntil("scene: Stage");
        Assert.Equal("Stage", Scene);
        // The stage event sets stageNum to 3 before moving to Stage.
        Assert.Equal(3, GameFlags.curFlag().stageNum);
    });

    [Fact]
    public void ChatSlotMovesToItsNextLineThenToAChapterNoSlotHolds() => Sandbox.Run(() =>
    {
        Open("Chat");
        var qa = Find<QAScripter>();
        // chapter files: first question -> second question
        var next = new System.Collections.Generic.Dictionary<string, string>
        {
            { "アンカーって？", "それだけ？" }, { "デブリって？", "ほかには？" }, { "ジズって？", "ほんとに？" }, { "イータって？", "どうしても？" },
        };
        ClickUntil("tap Q0");
        string first = qa.qText[0].text;
        Player.Run("tap Q0");
        ClickUntil("tap Q0");
        // Answering a first question puts that chapter's second question, from the table above,
        // into the same slot.
        Assert.Equal(next[first], qa.qText[0].text);

        Player.Run("tap Q0");
        ClickUntil("tap Q0");
        // Single throws unless exactly one chapter question is missing from the other two slots.
        // If first is アンカーって？ and the slots hold デブリって？ and ジズって？, fourth is イータって？.
        string fourth = next.Keys.Single(q => q != first && q != qa.qText[1].text && q != qa.qText[2].text);
        Assert.Equal(fourth, qa.qText[0].text);
    });

    [Fact]
    public void CreditsEndByThemselvesAtTheLastBar() => Sandbox.Run(() =>
    {
        Open(StoryScenes.CreditsScene);
        Assert.True(Until(() => Player.Look().Contains("text CreditText: クレジット 12"), 60f));
        // With no click, the credits end by themselves and start ハッピーエンド in Call.
        Assert.True(Until(() => Scene == "Call", 10f));
        Assert.True(GameController.isSceneKnown(EventName.ハッピーエンド));
    });
}
