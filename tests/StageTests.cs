// The Stage scene: one test per job through the player (tap, click, wait, look), then the
// rules the jobs rest on: scoring and refunds, cracks, item upgrades, jammer actions, the boss, the
// turn limit. Stages come from a new save with GameFlags.curFlag().stageNum set before "Stage" loads.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test runs in Sandbox.Run with a fresh save. Most start a stage through Play, then drive it
/// with taps at block coordinates, button taps and waits, reading state from the hub and the game
/// flags.
/// </summary>
public class StageTests
{
    /// <summary>A new save, then stage `stage` at talk level `talkLv` (1: its opening talk is over).</summary>
    static void Play(int stage, int talkLv = 1)
    {
        Player.Start(Sandbox.SaveFolder());
        // The first wait lets the opening scene settle before the flags change. The later 2-second
        // wait covers the fade and the build of Stage.
        Player.Run("wait 0.5");
        GameFlags.curFlag().stageNum = stage;
        // Talk level 0 plays the stage's opening talk, and 1 skips it.
        GameFlags.curFlag().stageTalkLv[stage] = talkLv;
        FadeManager.FadeName("Stage");
        Player.Run("wait 2");
    }

    /// <summary>
    /// The hub is looked up on every use, so after a stage reload this finds the new one. A
    /// reference kept from before compares equal to null once Unity destroys its object, which the
    /// retry test relies on.
    /// </summary>
    static UIHub Hub => UnityEngine.Object.FindAnyObjectByType<UIHub>();
    static FlagClass Flag => GameFlags.curFlag();
    static ItemController Items => Hub.StageController.ItemController;
    static int Score => Hub.StageController.stageScore;
    /// <summary>
    /// Console lines are joined with "|", so assertions look for a line as a substring.
    /// </summary>
    static string Log => string.Join("|", Hub.consleLineLog);
    static string Scene => SceneManager.GetActiveScene().name;
    static bool Talking => Hub.StageTalker.talkWindow.activeSelf;
    static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None);

    /// <summary>The block in column x, row y of the focused layer.</summary>
    static BlockSetting At(int x, int y) =>
        Hub.GridControllers[Flag.focusNum].blockClone[y].cloneLine[x].GetComponent<BlockSetting>();

    /// <summary>Fixes blocks' colours, keeps them from breaking and from showing their right letter.</summary>
    static void Colour(BlockType colour, params (int x, int y)[] cells)
    {
        foreach (var (x, y) in cells)
        {
            // Blocks are addressed by row, then column. The tests tap "x -y" to hit At(x, y), as
            // At(0, 7) and "0 -7" below show.
            var block = At(x, y);
            block.startColor = colour;
            // lostCh 90 keeps a tap to a crack; the break test lowers it to 10 to force a break.
            block.lostCh = 90;
            block.rightNum = Alphabet.Z;
        }
    }

    /// <summary>Clicks (a click, then 0.3 s) until done holds; a talk line takes two clicks.</summary>
    static bool ClickUntil(Func<bool> done)
    {
        // This runs at most 80 rounds, about 24 s of game time. The last call to done reports
        // whether it held, and callers assert that result.
        for (int i = 0; i < 80 && !done(); i++) { Player.Run("click"); Player.Run("wait 0.3"); }
        return done();
    }

    /// <summary>Digs a block of a one-block row (it never groks) that nothing else acts on; on a layer
    /// a Flow jammer guards, the first tap only removes the Flow.</summary>
    static void Dig(float wait = 0.5f)
    {
        // The Flow-removing tap is aimed at 0 -7, a block of the focused layer.
        if (Hub.GridControllers[Flag.focusNum].protect) Tap("0 -7");
        // Only rows 7, 10 and 13 of column 0 are tried, skipping blocks with an HP or noise part,
        // ghosts and link blocks. First throws if none of them is left.
        var block = new[] { 7, 10, 13 }.Select(y => Hub.GridControllers[Flag.focusNum].blockClone[y].cloneLine[0])
            .Where(o => o != null).Select(o => o.GetComponent<BlockSetting>())
            .First(b => b != null && b.HPBlock == null && b.NoiseBlock == null && !b.ghost && b.GetComponent<LinkBlock>() == null);
        // This forces a crack, so the dig neither breaks nor loses the block.
        block.lostCh = 90;
        TapAt(block, wait);
    }

    static void Tap(string what, float wait = 0.5f)
    {
        Player.Run("tap " + what);
        // Invariant formatting keeps "." as the decimal mark whatever the culture.
        Player.Run(FormattableString.Invariant($"wait {wait}"));
    }

    static void TapAt(Component block, float wait = 0.5f)
    {
        // The player's tap takes the block's world position as x and y.
        var p = block.transform.position;
        Tap(FormattableString.Invariant($"{p.x} {p.y}"), wait);
    }

    // ---------------- the jobs ----------------

    [Fact]
    public void StageStartBuildsLayersHudConsoleOpeningTalkAndMusic() => Sandbox.Run(() =>
    {
        // Talk level 0 keeps the opening talk, so its first line is on screen together with the
        // grid, the HUD and the music.
        Play(1, talkLv: 0);
        var look = Player.Run("look");
        Assert.Equal(3, Hub.GridControllers.Length);
        Assert.Contains("text Turn: 40", look);
        Assert.Contains("text Layer: 02<size=16> / 03</size>", look);
        Assert.Contains("text Score: スコア：0\\nぶじにりだつする", look);
        Assert.Contains("tap Block(Clone) (3, -4)", look);
        Assert.Contains("tap ItemBlock(Clone) (2, -2)", look);
        Assert.Contains("text Message: アンカー1に つきました。", look);
        Assert.Equal("stage01", MusicSetting.AudioSource.clip.name);
        Assert.True(MusicSetting.AudioSource.isPlaying);
        // Once the talk is clicked through, the console prints its lines. Two seconds are enough
        // for "Pointed Altra." to be the first log line.
        Assert.True(ClickUntil(() => !Talking));
        Player.Run("wait 2");
        Assert.Contains("text Log1: Pointed Altra.", Player.Run("look"));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TapOnABlockSpendsATurnCracksItStepsItsColourAndChangesItsLetter() => Sandbox.Run(() =>
    {
        Play(1);
        Colour(BlockType.Blue, (0, 7));
        var block = At(0, 7);
        var letters = Enumerable.Range(0, 4).Select(i =>
        {
            // The turn display counts down from 40 over the four taps: 39, 38, 37, 36.
            var look = Player.Run("tap 0 -7") + Player.Run("look");
            Assert.Contains("text Turn: " + (39 - i), look);
            Assert.Contains("text pop(Clone): CRACK!", look);
            return block.blockNum;
        }).ToList();
        Assert.Equal(4, Flag.turnCount);
        Assert.Equal(BlockType.Blue, block.startColor);
        // The letter changes at least once across the four taps, while startColor stays Blue.
        Assert.True(letters.Distinct().Count() > 1);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void GoAheadAndBackMoveTheFocusAndTheLastLayerAnchorsTheNextStageOnce() => Sandbox.Run(() =>
    {
        // Stage 3 has three layers. The first GoAhead logs an appearance and leaves GoAhead
        // usable.
        Play(3);
        Tap("GoAhead");
        Assert.Equal(1, Flag.focusNum);
        Assert.Contains("text Layer: 02<size=16> / 03</size>", Player.Run("look"));
        Assert.Contains(" Appear.", Log);
        Assert.True(Hub.goAheadBtn.interactable);
        // Reaching the last layer sets stageFlags[4] and disables GoAhead. Going back and forward
        // again still logs "Next Stage Anchored!" only once.
        Tap("GoAhead");
        Assert.Equal(2, Flag.focusNum);
        Assert.True(Flag.stageFlags[4]);
        Assert.False(Hub.goAheadBtn.interactable);
        Tap("GoBack");
        Tap("GoAhead");
        Assert.Equal(2, Flag.focusNum);
        Assert.Single(Hub.consleLineLog, l => l == "Next Stage Anchored!");
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void ItemBlocksAreCollectedAndAltSetsEveryLetterRight() => Sandbox.Run(() =>
    {
        Play(1);
        // Taking the item block at 2 -2 costs one turn and adds an Alt button.
        var look = Player.Run("tap 2 -2") + Player.Run("look");
        Assert.Contains("text pop(Clone): GET!", look);
        Assert.Contains("tap Alt (", look);
        Assert.Equal(new[] { ItemType.Alt }, Items.itemStorage);
        Assert.Equal(1, Flag.turnCount);
        Tap("Alt");
        // After Alt, every Normal block of layer 0 shows its right letter, the item leaves storage
        // and its button goes.
        Assert.All(Hub.GridControllers[0].BlockCommons.Where(b => b != null && b.BlockCategory == BlockCategory.Normal),
            b => Assert.Equal(b.BlockSetting.rightNum, b.BlockSetting.blockNum));
        Assert.Contains("Use Alt Debris.", Log);
        Assert.Empty(Items.itemStorage);
        Assert.DoesNotContain("tap Alt (", Player.Run("look"));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void AJammerAppearsOnEveryFourthTurnAndATapDeletesItForScore() => Sandbox.Run(() =>
    {
        Play(3);
        // Three taps leave no jammer. The fourth turn brings exactly one, which the look names by
        // its number.
        Colour(BlockType.Red, (0, 7));
        for (int i = 0; i < 3; i++) Tap("0 -7");
        Assert.Empty(All<JammerController>());
        Tap("0 -7");
        var jammer = Assert.Single(All<JammerController>());
        Assert.Contains($"tap {jammer.jammerNum}(Clone)", Player.Run("look"));
        // A tap on the jammer deletes it for 10000 score and still counts as a turn, so five taps
        // give turnCount 5.
        TapAt(jammer);
        Assert.Empty(All<JammerController>());
        Assert.Equal(10000, Score);
        Assert.Equal(5, Flag.turnCount);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void PastAMillionTheSecureBootsWithHPPanelsAndCrackingThemAllRemovesItForItsBonus() => Sandbox.Run(() =>
    {
        Play(1);
        // With the score above 1000000, the next tap starts the secure, which boots with three HP
        // panels.
        Hub.StageController.stageScore = 1000001;
        Tap("0 -7", 2);
        Assert.Contains("SECURE:BOOT!", Log);
        Assert.Contains("text BootText: ＳＥＣＵＲＥ：ＢＯＯＴ\\n”Corundum”", Player.Run("look"));
        Assert.Equal(3, All<HPBlock>().Count(h => h.hpPanel != null));
        var lost = All<HPBlock>().First(h => h.hpPanel != null).GetComponent<BlockSetting>();
        // damage 2 and lostCh 0 make this tap the block's third break, which the break test shows
        // loses the block. Losing it takes one HP panel, so HP goes from 3 to 2.
        lost.damage = 2;
        lost.lostCh = 0;
        foreach (var b in All<BlockSetting>().Where(b => b.GridController == lost.GridController && b.BlockCommon.y == lost.BlockCommon.y))
            b.startColor = (BlockType)b.BlockCommon.x;
        TapAt(lost, 0.1f);
        Assert.Equal(2, Hub.SecureActor.currentHP);
        Player.Run("wait 1");
        Assert.Contains(All<Animator>(), a => a.name == "Secure(Clone)" && a.gameObject.activeSelf);
        // The remaining panels are tapped with long waits until HP reaches 0, at most six times.
        for (int i = 0; i < 6 && Hub.SecureActor.currentHP > 0; i++) TapAt(All<HPBlock>().First(h => h.hpPanel != null), 12);
        Player.Run("wait 2");
        Assert.Null(Hub.SecureActor.onGrid);
        // The secure leaves the grid. The gain over the starting score must be 3 × 100000 plus
        // less than 100000 from the taps themselves.
        Assert.InRange(Score - 1000001, 3 * 100000, 3 * 100000 + 99999);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TheSecureGuardsEveryBlockOfALayerWithFewerBlocksThanItsHP() => Sandbox.Run(() =>
    {
        Play(1);
        // This keeps one Normal block from each of two rows of layer 0 and destroys every other
        // block there.
        var normal = All<BlockSetting>().Where(b => b.GridController == Hub.GridControllers[0] && b.BlockCommon.BlockCategory == BlockCategory.Normal)
            .GroupBy(b => b.BlockCommon.y).Select(row => row.First()).ToList();
        foreach (var b in All<BlockSetting>().Where(b => b.GridController == Hub.GridControllers[0] && !normal.Take(2).Contains(b))) UnityEngine.Object.Destroy(b.gameObject);
        Player.Run("wait 0.1");
        Hub.StageController.stageScore = 1000001;
        normal[0].lostCh = 90;
        // With two blocks left, the boot puts up two panels instead of three.
        TapAt(normal[0], 2);
        Assert.Equal(2, All<HPBlock>().Count(h => h.hpPanel != null));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TutorialPlaysItsStepsOpensOneBlockAtATimeEndsOnBlock8AndLeadsToCatch() => Sandbox.Run(() =>
    {
        // A new save goes from the title into the tutorial stage, and TapStart waits 2 s for it.
        Player.Start(Sandbox.SaveFolder());
        Sandbox.TapStart(2);
        var tutorial = Hub.SubUIHub.TutorialPlayer;
        BlockCommon Block(int n) => All<TutorialBlock>().First(b => b.blockNum == n).BlockSetting.BlockCommon;
        // This clicks until the fourth tap guide takes raycasts, which the test expects at step 3,
        // then uses Alt there.
        Assert.True(ClickUntil(() => tutorial.taps[3].tapObj.raycastTarget));
        Assert.Equal(3, tutorial.tutorialCount);
        Tap("Alt");
        // Block 4 opens while block 5 stays shut, and a tap on 0 -1 meanwhile spends no turn.
        Assert.True(ClickUntil(() => Block(4).touchable));
        Assert.False(Block(5).touchable);
        Tap("0 -1");
        Assert.Equal(0, Flag.turnCount);
        // Each opened block is then tapped in turn at 0 0, 0 -1, 0 -2 and 0 -3. The third tap
        // gives "Grok Data!", and the fourth is block 8 at step 7.
        Tap("0 0");
        Assert.True(ClickUntil(() => Block(5).touchable));
        Tap("0 -1");
        Assert.True(ClickUntil(() => Block(6).touchable));
        Tap("0 -2");
        Assert.Contains("Grok Data!", Log);
        Assert.True(ClickUntil(() => Block(8).touchable));
        Assert.Equal(7, tutorial.tutorialCount);
        Tap("0 -3");
        Assert.True(ClickUntil(() => tutorial.taps[10].tapObj.raycastTarget));
        Assert.Equal(9, tutorial.tutorialCount);
        // The four tutorial taps spent four turns, and the tutorial ends on step 9.
        Assert.Equal(4, Flag.turnCount);
        Tap("GoHome");
        Tap("Yes");
        Tap("EndResult");
        // Leaving through the result reaches Catch after some clicks and sets the tutorial's talk
        // level to 1.
        Assert.True(ClickUntil(() => Scene == "Catch"));
        Assert.Equal(1, Flag.stageTalkLv[0]);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TutorialSkipGoesToCatch() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Sandbox.TapStart(2);
        ClickUntil(() => !Talking);
        // Skipping marks the tutorial event as known and sets stage 0's talk level to 1.
        Tap("TutorialSkip", 1);
        Assert.Equal("Catch", Scene);
        Assert.Equal(1, Flag.stageTalkLv[0]);
        Assert.True(GameController.isSceneKnown(EventName.チュートリアル));
    });

    [Fact]
    public void Stage2HalvesItsTurnsLinksBlocksToOtherLayersAndPlaysItsEventAt12TurnsLeft() => Sandbox.Run(() =>
    {
        Play(2, talkLv: 0);
        ClickUntil(() => !Talking);
        // Stage 2 starts with 20 turns, half of stage 1's 40.
        Assert.Contains("text Turn: 20", Player.Run("look"));
        Colour(BlockType.Red, (0, 7));
        Tap("0 -7");
        // The tap leaves at least one link block with its panel. Tapping it moves the focus to (1
        // + startColor) % 3; for example, startColor 2 gives layer 0.
        var link = All<LinkBlock>().First();
        Assert.NotNull(link.linkPanel);
        var p = link.transform.position;
        Player.Run(FormattableString.Invariant($"tap {p.x} {p.y}"));
        Assert.Equal((1 + (int)link.blockSetting.startColor) % 3, Flag.focusNum);
        Player.Run("wait 2");
        // turnCount 7 plus this tap is 8, leaving 20 − 8 = 12. The stage event then plays, ends
        // with a Dee item, moves the focus to layer 2 and sets stageFlags[3].
        Flag.turnCount = 7;
        Colour(BlockType.Red, (0, 7));
        Tap("0 -7");
        Assert.True(ClickUntil(() => Items.itemStorage.Contains(ItemType.Dee)));
        Assert.Equal(2, Flag.focusNum);
        Assert.True(Flag.stageFlags[3]);
        // With as many turns shown as there are layers, each refresh plays the warning.
        Flag.turnCount = 17;
        Dig();
        Assert.Same(Hub.SE[13], Hub.AudioSource.clip);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void Stage5ShowsTheStormLookOnACrackToALostChanceDivisibleBy4() => Sandbox.Run(() =>
    {
        Play(5);
        // A crack here takes lostCh from 90 to 84, which is divisible by 4, so the block shows the
        // storm look: renderer off, cover on.
        Colour(BlockType.Red, (0, 7));
        Tap("0 -7");
        var block = At(0, 7).BlockCommon;
        Assert.Equal(84, block.BlockSetting.lostCh);
        Assert.True(block.isStorm);
        Assert.False(block.blockRenderer.enabled);
        Assert.True(block.gridCover.activeSelf);
    });

    [Fact]
    public void Stage6CountsDownAndForcesAScroll() => Sandbox.Run(() =>
    {
        Play(6);
        // No count shows at 5.5 s, the count shows 3 at 6.7 s, and 4 s later it has forced the
        // focus to layer 1 and disappeared.
        Player.Run("wait 5.5");
        Assert.DoesNotContain("text Count:", Player.Run("look"));
        Player.Run("wait 1.2");
        Assert.Contains("text Count: 3", Player.Run("look"));
        Player.Run("wait 4");
        Assert.Equal(1, Flag.focusNum);
        Assert.Contains("Count Down.", Log);
        Assert.DoesNotContain("text Count:", Player.Run("look"));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void Stage7FreezesDigsUntilEveryThirdTapRestarts() => Sandbox.Run(() =>
    {
        Play(7);
        Colour(BlockType.Red, (0, 7));
        var block = At(0, 7);
        // The first two taps do nothing: the colour stays Red and no turn is spent. The third logs
        // "Forced Restart.", steps Red to Blue and spends one turn.
        Tap("0 -7");
        Tap("0 -7");
        Assert.Equal(BlockType.Red, block.startColor);
        Assert.Equal(0, Flag.turnCount);
        Tap("0 -7");
        Assert.Contains("Forced Restart.", Log);
        Assert.Equal(BlockType.Blue, block.startColor);
        Assert.Equal(1, Flag.turnCount);
        Flag.turnCount = 0;
        // Jammer kind 0 is added directly. Four quick taps on it leave the freeze counter at 7,
        // and so does the tap that deletes it.
        Hub.StageController.JammerHost.JammerAppear(0);
        var jammer = Assert.Single(All<JammerController>());
        for (int i = 0; i < 4; i++) TapAt(jammer, 0.1f);
        Assert.Equal(7, Hub.GimmickSetter.Stage07Freeze.counter);
        TapAt(jammer);
        Assert.Equal(7, Hub.GimmickSetter.Stage07Freeze.counter);
        Assert.True(jammer == null);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void Stage10ClearsALayerCodeWithItsLetterFor64TurnsAndMovesOn() => Sandbox.Run(() =>
    {
        Play(10);
        // The score line names the current code letter, A on the first layer, and GoAhead stays
        // off until the code is cleared.
        Assert.Contains("text Score: スコア：0\\nコード：A", Player.Run("look"));
        Assert.False(Hub.goAheadBtn.interactable);
        // Clearing layer 0's code moves the focus to layer 1 and gives 64 turns: one turn spent
        // minus 64 leaves turnCount at −63.
        Tap("0 0");
        Assert.Equal(1, Flag.focusNum);
        Assert.Equal(1 - 64, Flag.turnCount);
        Assert.Contains("CODE 01 OPEN.", Log);
        Assert.Contains("text Score: スコア：0\\nコード：B", Player.Run("look"));
        // Layer 1's code is replaced by two B entries, the first already cleared, so one more tap
        // at 0 0 clears it and moves the focus to layer 2.
        Hub.StageCreater.codes[1].sets = new[] { new BreakCode.codeSet { codeNum = Alphabet.B, codeCleared = true }, new BreakCode.codeSet { codeNum = Alphabet.B } };
        Tap("0 0");
        Assert.Equal(2, Flag.focusNum);
        // In overclock mode, a dig on layer 2 brings in Letter blocks.
        Flag.mode = DuggerMode.Dee_OverClock;
        Dig(1.5f);
        Assert.Contains(Hub.GridControllers[2].GetComponentsInChildren<BlockSetting>(), b => b.BlockCommon.BlockCategory == BlockCategory.Letter);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void LeavingShowsTheResultKeepsTheRecordAndClosingItAddsTheScoreAndGoesHome() => Sandbox.Run(() =>
    {
        Play(1);
        // 5000 beats the record, so the result shows the high-score line and stores the score for
        // stage 1. Only closing the result adds 5000 to the save's score and loads Home.
        Hub.StageController.stageScore = 5000;
        Tap("GoHome");
        Tap("Yes");
        Assert.Contains("text ScoreResult: スコア : 5000\\nターン : 00\\n\\nハイスコアこうしん！", Player.Run("look"));
        Assert.Equal(5000, GameFlags.sideFlags.topScore[1]);
        Tap("EndResult", 1);
        Assert.Equal(5000, Flag.score);
        Assert.Equal("Home", Scene);
    });

    [Fact]
    public void RunningOutOfTurnsIsGameOverAndRetryReloadsTheStage() => Sandbox.Run(() =>
    {
        Play(1);
        // With 39 of 40 turns spent, this tap is the last one. The result shows game over, with
        // Retry in place of EndResult.
        Flag.turnCount = 39;
        Colour(BlockType.Red, (0, 7));
        Tap("0 -7");
        var look = Player.Run("look");
        Assert.Contains("text ScoreResult: ゲームオーバー！", look);
        Assert.Contains("tap Retry", look);
        Assert.DoesNotContain("tap EndResult", look);
        // The result covers the grid: a tap on a block behind it spends no turn.
        int turns = Flag.turnCount;
        // A tap on a block under the result spends no turn.
        Tap("1 -8");
        Assert.Equal(turns, Flag.turnCount);
        var old = Hub;
        Tap("Retry");
        // This clicks until the reload destroys the old hub; the new stage then starts with
        // turnCount 0.
        Assert.True(ClickUntil(() => old == null));
        Player.Run("wait 1");
        Assert.Equal("Stage", Scene);
        Assert.Equal(0, Flag.turnCount);
    });

    [Fact]
    public void OnStage10ATapOnEtaPlaysTheFinalTalkAndQueuesTheRecollection() => Sandbox.Run(() =>
    {
        Play(10);
        // Nine taps at 0 0, each clearing a layer's code, reach layer 9, where the score line asks
        // to touch イータ.
        for (int i = 0; i < 9; i++) Tap("0 0", 2);
        Assert.Equal(9, Flag.focusNum);
        Assert.Contains("\\nイータにふれる", Player.Run("look"));
        // Tapping Eta starts the final talk. Clicking through it queues 回想_イータとフェリカ, and then Call
        // loads.
        Tap("Eta", 1.5f);
        Assert.True(Talking);
        Assert.True(ClickUntil(() => Flag.waitEvent.Contains(EventName.回想_イータとフェリカ)));
        Player.Run("wait 1");
        Assert.Equal("Call", Scene);
    });

    [Fact]
    public void OnStages0And1AtTalkLevel0EachButtonPlaysItsTalkOnce() => Sandbox.Run(() =>
    {
        Play(1, talkLv: 0);
        ClickUntil(() => !Talking);
        // At talk level 0 the first GoAhead plays its talk, and the second GoAhead after that talk
        // plays none.
        Tap("GoAhead");
        Assert.True(Talking);
        Player.Run("wait 0.5");
        Assert.Contains("text Message: すすみます。", Player.Run("look"));
        ClickUntil(() => !Talking);
        Tap("GoAhead");
        Assert.False(Talking);
    });

    [Fact]
    public void PauseStopsTimeAndTurnsTheSoundDownThenResumes() => Sandbox.Run(() =>
    {
        Play(1);
        // Pause sets timeScale to 0 and the listener volume to 0.2; the second tap restores both
        // to 1.
        Tap("Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0.2f, AudioListener.volume);
        Assert.Contains("text PauseText: PAUSE", Player.Run("look"));
        Tap("Pause");
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(1, AudioListener.volume);
        Assert.DoesNotContain("PAUSE", Player.Run("look"));
    });

    [Fact]
    public void SettingsSlidersSetTheMixerAndAreKeptOnCloseAndDeleteDataReturnsToTitle() => Sandbox.Run(() =>
    {
        Play(1);
        var tuner = Hub.SubUIHub.VolumeTuner;
        Tap("Settings");
        // Both sliders start at 8. One step down and one step up give 7 and 9, and the mixer's BGM
        // and SE take volumeDB at those indices.
        Assert.Equal(8, tuner.BGMSlider.value);
        Tap("BGMSliderDown");
        Tap("SESliderUp");
        Assert.True(tuner.mixer.GetFloat("BGM", out float bgm));
        Assert.Equal(GameBase.volumeDB[7], bgm);
        Assert.True(tuner.mixer.GetFloat("SE", out float se));
        Assert.Equal(GameBase.volumeDB[9], se);
        // Closing settings stores the dB values in sideFlags. After a save, DeleteData removes the
        // file, loads Title and resets both values to volumeDB[8].
        Tap("CloseSettings");
        Assert.Equal(GameBase.volumeDB[7], GameFlags.sideFlags.BGMVol);
        Assert.Equal(GameBase.volumeDB[9], GameFlags.sideFlags.SEVol);
        UnityEngine.Object.FindAnyObjectByType<GameController>().SaveMethod();
        Assert.True(ES3.FileExists());
        Tap("Settings");
        Tap("DeleteData", 1);
        Assert.False(ES3.FileExists());
        Assert.Equal("Title", Scene);
        Assert.Equal(GameBase.volumeDB[8], GameFlags.sideFlags.BGMVol);
        Assert.True(tuner.mixer.GetFloat("SE", out se));
        Assert.Equal(GameBase.volumeDB[8], se);
    });

    [Fact]
    public void TheConsoleLogOpensWithEveryLineAndTheDialogueLogShowsTheLinesSaid() => Sandbox.Run(() =>
    {
        Play(1, talkLv: 0);
        ClickUntil(() => !Talking);
        Tap("ConsoleLog");
        // The console log holds every line printed so far, each followed by a line break. The
        // dialogue log holds the talk lines with their speaker.
        Assert.Contains("text ConsoleLine: Anchored.\\n====\\nConnecting...OK!\\nGrok ID 'JZ'\\nPassword *****\\nPointed Altra.\\n====\\n", Player.Run("look"));
        Tap("CloseConsoleLog");
        Tap("SerifLog");
        Assert.Contains("text SerifLine: ディー:\\nアンカー1に つきました。\\n\\n", Player.Run("look"));
        Tap("CloseSerifLog");
        Assert.DoesNotContain("SerifLine", Player.Run("look"));
    });

    // ---------------- the rules ----------------

    [Fact]
    public void AGrokScoresByColourAndDamageRefundsWholeTurnsAndJZMultipliesBoth() => Sandbox.Run(() =>
    {
        Play(1);
        // The first grok, Blue and Red in row 0, scores 2 × 4 × 500 = 4000 and brings turnCount
        // back to 0, so the tap's turn is refunded.
        Colour(BlockType.Blue, (0, 0));
        Colour(BlockType.Red, (1, 0));
        Tap("0 0");
        Assert.Equal(2 * 4 * 500, Score);
        Assert.Equal(0, Flag.turnCount);
        Assert.Contains("text pop(Clone): GROK!", Player.Run("look"));
        Colour(BlockType.Green, (0, 8));
        Colour(BlockType.Yellow, (1, 8));
        // Green and Yellow in row 8 add 2 × 4 × 5000 = 40000 and leave turnCount at 1.
        Tap("0 -8");
        Assert.Equal(4000 + 2 * 4 * 5000, Score);
        Assert.Equal(1, Flag.turnCount);
        Colour(BlockType.Blue, (0, 1));
        Colour(BlockType.Red, (1, 1), (2, 1));
        // Blue with two Reds in row 1 adds 8000 (44000 → 52000), takes turnCount from 1 back to 0
        // and leaves jzFlagment at 40.
        Tap("0 -1");
        Assert.Equal(44000 + 2 * 4000, Score);
        Assert.Equal(0, Flag.turnCount);
        Assert.Equal(40, Flag.jzFlagment);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void EachDigClearsLinesOfOneColourOnTheLayersAboveAndBelow() => Sandbox.Run(() =>
    {
        Play(1);
        // Two GoAheads and one GoBack leave the focus on layer 1, between layers 0 and 2.
        Tap("GoAhead", 2);
        Tap("GoAhead", 2);
        Tap("GoBack", 1);
        var lines = new[] { 0, 2 }.SelectMany(i => Hub.GridControllers[i].blockClone[0].cloneLine.Take(2)).ToArray();
        // The first two blocks of row 0 on layers 0 and 2 turn Red. One dig on layer 1 clears all
        // of them, while the row 8 block of layer 0 stays.
        foreach (var block in lines) block.GetComponent<BlockSetting>().startColor = BlockType.Red;
        var kept = Hub.GridControllers[0].blockClone[8].cloneLine[0];
        Dig();
        Assert.All(lines, block => Assert.True(block == null));
        Assert.True(kept != null);
    });

    [Fact]
    public void ABlockBreaksBelowItsLostChanceShowsWeakThenIsLostOnItsThirdBreak() => Sandbox.Run(() =>
    {
        Play(1);
        Colour(BlockType.Red, (0, 7));
        var block = At(0, 7);
        // lostCh 10 makes the tap break the block. The first break gives damage 1 and lostCh 45,
        // the second gives WEAK with damage 2 and lostCh 25, and the third removes the block.
        block.lostCh = 10;
        Assert.Contains(": BREAK!", Player.Run("tap 0 -7") + Player.Run("look"));
        Assert.Equal((1, 45), (block.damage, block.lostCh));
        block.lostCh = 10;
        Assert.Contains(": WEAK!", Player.Run("tap 0 -7") + Player.Run("look"));
        Assert.Equal((2, 25), (block.damage, block.lostCh));
        block.lostCh = 10;
        Player.Run("tap 0 -7");
        Assert.True(block == null);
    });

    [Fact]
    public void SixOfAKindMakeAnEVItemAndAltraGroksTheTappedLineForElevenTurns() => Sandbox.Run(() =>
    {
        Play(1);
        // Six taps on rows 5 and 6 collect item blocks. Six of one kind make an Alt_EV, shown as
        // one item object.
        foreach (var y in new[] { 5, 6 })
            for (int x = 0; x < 3; x++) Tap($"{x} -{y}", 0.1f);
        Assert.Contains("tap Alt_EV", Player.Run("look"));
        Assert.Equal(7, Items.itemStorage.Count);
        Assert.Equal(1, Hub.ItemParent.childCount);
        // Alt_EV empties storage and switches to Altra mode.
        Tap("Alt_EV");
        Assert.Equal(DuggerMode.Altra, Flag.mode);
        Assert.Empty(Items.itemStorage);
        Colour(BlockType.Blue, (0, 0));
        Colour(BlockType.Yellow, (1, 0));
        Tap("0 0");
        // Blue and Yellow in row 0 score (4 × 500 + 4 × 5000) × 2 = 44000.
        Assert.Equal((4 * 500 + 4 * 5000) * 2, Score);
        // Altra lasts eleven taps: the grok, seven taps on rows 7 to 13 and three on row 2. The
        // eleventh tap returns the mode to Deete.
        for (int y = 7; y < 14; y++) Tap($"0 -{y}", 0.1f);
        Tap("0 -2");
        Tap("1 -2");
        Assert.Equal(DuggerMode.Altra, Flag.mode);
        Tap("2 -2");
        Assert.Equal(DuggerMode.Deete, Flag.mode);
        // Twelve Dee fragments make two Dee_EV, six fragments each.
        for (int i = 0; i < 12; i++) { Items.GetFlagment(ItemType.Dee); Player.Run("wait 0.1"); }
        Assert.Equal(2, Items.itemStorage.Count(t => t == ItemType.Dee_EV));
    });

    [Fact]
    public void BSKeepsTheLettersRightLettersScoreStraightAndBSEVAnchorsTheTurnCount() => Sandbox.Run(() =>
    {
        Play(1);
        // 1 -2 holds the BS item. With BS on, the pair below with right letters scores 2 × 4 ×
        // 10000 = 80000.
        Tap("1 -2");
        Tap("BS");
        var pair = new[] { At(0, 0), At(1, 0) };
        pair[0].startColor = BlockType.Blue;
        pair[1].startColor = BlockType.Red;
        foreach (var block in pair)
        {
            block.lostCh = 90;
            block.blockNum = block.rightNum;
        }
        Tap("0 0");
        Assert.Equal(2 * 4 * 10000, Score);
        // Six BS fragments make a BS_EV, and its first use logs the anchored turn count, 2.
        for (int i = 0; i < 6; i++) Items.GetFlagment(ItemType.BS);
        Tap("BS_EV");
        Assert.Contains("BS.Anchor(2)", Log);
        Dig();
        Dig();
        // Two digs later, the second use sets turnCount back to 2, logs "Anchored." and uses up
        // the item.
        Tap("BS_EV");
        Assert.Equal(2, Flag.turnCount);
        Assert.Contains("Anchored.", Log.Substring(Log.IndexOf("BS.Anchor")));
        Assert.DoesNotContain(ItemType.BS_EV, Items.itemStorage);
    });

    [Fact]
    public void CtrlGivesTenTurnsAFragmentEVCtrlAsksToLeaveDeeRedrawsTheLayerAndEVDeeOverclocks() => Sandbox.Run(() =>
    {
        Play(1);
        // 0 -2 holds Ctrl, and using it gives 10 turns: one turn spent minus 10 leaves turnCount
        // at −9.
        Tap("0 -2");
        Tap("Ctrl");
        Assert.Equal(1 - 10, Flag.turnCount);
        for (int i = 0; i < 6; i++) Items.GetFlagment(ItemType.Ctrl);
        // Ctrl_EV asks before leaving, and No keeps the stage.
        Tap("Ctrl_EV");
        Assert.Contains("tap Yes", Player.Run("look"));
        Tap("No");
        var layer = Hub.GridControllers[0];
        // 3 -2 holds Dee. Using it destroys layer 0 and replaces it with a new one, and the stage
        // counter reads 1.
        Tap("3 -2");
        Tap("Dee", 2);
        Assert.True(layer == null);
        Assert.Equal(1, Hub.StageController.counter);
        Assert.Contains("Use Dee Debris.", Log);
        for (int i = 0; i < 6; i++) Items.GetFlagment(ItemType.Dee);
        // Dee_EV sets overclock mode. A tap then costs 4 turns, and one dig clears every Normal
        // block of layer 0 for some score.
        Tap("Dee_EV");
        Assert.Equal(DuggerMode.Dee_OverClock, Flag.mode);
        int turns = Flag.turnCount;
        Tap("1 -2");
        Assert.Equal(turns + 4, Flag.turnCount);
        Dig(1.5f);
        Assert.True(Score > 0);
        Assert.Equal(0, Hub.GridControllers[0].GetComponentsInChildren<BlockSetting>().Count(b => b.BlockCommon.BlockCategory == BlockCategory.Normal));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TrashDropsOneOfEachPurgeGivesFourTurnsAnItemAndTheBarHolds14() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Run("wait 0.5");
        // Unlike Play, this marks 対話_ハッキング as known before loading stage 1 by hand.
        GameController.AddScene(EventName.対話_ハッキング);
        Flag.stageNum = 1;
        Flag.stageTalkLv[1] = 1;
        FadeManager.FadeName("Stage");
        Player.Run("wait 2");
        // Seven taps on rows 2 and 3 collect items and spend seven turns. Trash then leaves three
        // Dee in storage.
        for (int x = 0; x < 4; x++) Tap($"{x} -2", 0.1f);
        for (int x = 0; x < 3; x++) Tap($"{x} -3", 0.1f);
        Tap("Trash");
        Assert.Equal(Enumerable.Repeat(ItemType.Dee, 3), Items.itemStorage);
        // Purge turns the three items into 4 turns each, so 7 − 3 × 4 = −5, and storage is left
        // empty.
        Tap("Purge");
        Assert.Equal(7 - 3 * 4, Flag.turnCount);
        Assert.Empty(Items.itemStorage);
        Assert.DoesNotContain("tap Dee (", Player.Run("look"));
        // Fourteen fragments cycling through three kinds are added, then a tap follows; storage
        // keeps all 14.
        for (int i = 0; i < 14; i++) Items.GetFlagment((ItemType)(i % 3));
        Player.Run("wait 0.1");
        Tap("0 -5");
        Assert.Equal(14, Items.itemStorage.Count);
        Assert.Equal(-5, Flag.turnCount);
    });

    [Fact]
    public void JammersActOnTheirTurns() => Sandbox.Run(() =>
    {
        Play(3);
        // Five jammer kinds are added directly. Turn(t) sets turnCount to t − 1 and digs, so the
        // dig is turn t.
        foreach (var kind in new[] { 0, 1, 2, 4, 5 }) Hub.StageController.JammerHost.JammerAppear(kind);
        Player.Run("wait 0.5");
        Assert.Equal(5, All<JammerController>().Length);
        void Turn(int t) { Flag.turnCount = t - 1; Dig(1); }
        // Revert acts on turn 3, Crack on 5, Fork on 7 and Calc on 13, with Calc leaving ghost
        // blocks.
        Turn(3);
        Assert.Contains("J:F6_Revert Act.", Log);
        Turn(5);
        Assert.Contains("J:F5_Crack Act.", Log);
        Turn(7);
        Assert.Contains("J:F1_Fork Act.", Log);
        Turn(13);
        Assert.Contains("J:F3_Calc Act.", Log);
        Assert.Contains(All<BlockSetting>(), b => b.ghost);
        var seed = All<JammerController>().First(j => j.jammerNum == Jammer.F2_Seed);
        // On turn 36 Seed acts and removes itself. On turn 28 three or more jammers are added.
        Turn(36);
        Assert.Contains("J:F2_Seed Act.", Log);
        Assert.True(seed == null);
        int jammers = All<JammerController>().Length;
        Turn(28);
        Assert.True(All<JammerController>().Length >= jammers + 3);
    });

    [Fact]
    public void FlowGuardsItsLayerTheTapKillsItInsteadOfDigging() => Sandbox.Run(() =>
    {
        Play(3);
        // Flow (kind 3) and kind 0 are added; tapping the kind 0 jammer leaves layer 0 guarded.
        Hub.StageController.JammerHost.JammerAppear(3);
        Hub.StageController.JammerHost.JammerAppear(0);
        Player.Run("wait 0.5");
        TapAt(All<JammerController>().Single(j => j.jammerNum != Jammer.F4_Flow));
        Assert.True(Hub.GridControllers[0].protect);
        Colour(BlockType.Red, (0, 7));
        // The guarded tap is blocked (GUARD) and deletes the Flow instead, so the block stays Red.
        // The guard is gone a second later, and the next tap steps Red to Green.
        var look = Player.Run("tap 0 -7") + Player.Run("look");
        Assert.Contains(": GUARD", look);
        Assert.Contains(": DELETE!", look);
        Assert.Equal(BlockType.Red, At(0, 7).startColor);
        Player.Run("wait 1");
        Assert.False(Hub.GridControllers[0].protect);
        Tap("0 -7");
        Assert.Equal(BlockType.Green, At(0, 7).startColor);
    });

    [Fact]
    public void TheSecureBacksAwayEveryFourthActionAndEscapesFromTheLastLayerWithoutItsBonus() => Sandbox.Run(() =>
    {
        Play(3);
        // On layer 1 with a score past a million, a dig boots the Bixby secure, which keeps
        // GoAhead off.
        Tap("GoAhead", 2);
        Hub.StageController.stageScore = 1000001;
        Dig(2);
        Assert.Equal(Secure.Bixby, Hub.SecureActor.secNum);
        Assert.False(Hub.goAheadBtn.interactable);
        // This digs until the secure backs away. Three HEAT lines come first, and the secure ends
        // up on layer 2.
        for (int i = 0; i < 8 && !Log.Contains("SECURE:BACK AWAY"); i++) Dig(2.5f);
        Assert.Equal(3, Hub.consleLineLog.Count(l => l == "SECURE:HEAT"));
        Assert.Same(Hub.GridControllers[2], Hub.SecureActor.onGrid);
        // Following the secure to the last layer, this digs until it escapes, six HEAT lines in
        // all. The secure leaves the grid, and the score stays under 1000001 + 4 × 100000.
        Tap("GoAhead", 2);
        for (int i = 0; i < 8 && !Log.Contains("SECURE:ESCAPED..."); i++) Dig(2.5f);
        Assert.Equal(6, Hub.consleLineLog.Count(l => l == "SECURE:HEAT"));
        Assert.Null(Hub.SecureActor.onGrid);
        Assert.True(Score < 1000001 + 4 * 100000);
    });

    [Fact]
    public void AFirstClearOfStage1PlaysItsEndTalkThenItsFirstEventWithoutARecordLine() => Sandbox.Run(() =>
    {
        Play(1, talkLv: 0);
        ClickUntil(() => !Talking);
        // Records of 1 are already set, so a score of 0 prints nothing after the turn line; the
        // appended "\n" checks that the text ends there.
        GameFlags.sideFlags.topScore[1] = 1;
        GameFlags.sideFlags.topTurn[1] = 1;
        Tap("GoHome");
        Tap("Yes");
        Assert.Contains("text ScoreResult: スコア : 0\\nターン : 00\n", Player.Run("look") + "\n");
        // Closing the result plays stage 1's end talk, then leaves Stage with talk level 1 and
        // 対話_信頼の起点 known or queued.
        Tap("EndResult");
        Assert.True(Talking);
        Assert.True(ClickUntil(() => Scene != "Stage"));
        Assert.Equal(1, Flag.stageTalkLv[1]);
        Assert.True(GameController.isSceneKnown(EventName.対話_信頼の起点) || Flag.waitEvent.Contains(EventName.対話_信頼の起点));
    });
}
