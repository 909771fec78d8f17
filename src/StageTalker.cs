/*
 * Runs a stage's opening and closing conversations and wires up its talk hooks. Start records the
 * furthest stage reached and loads the stage script. It then builds the hook table and starts
 * StageEvent. StageEvent plays the intro talk only while the stored talk level is 0, prints a
 * connection log, and then either runs the tutorial or enables tapping. SetStageWard fills
 * GameBase.talkHookDict with each hook's line range. It also attaches listeners that play a
 * one-time MiniTalk and then fade to a scene or start an event. StageFinal plays the closing talk
 * and queues a follow-up event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using RedBlueGames.Tools.TextTyper;
using System.Collections.Generic;
using UnityEngine.Events;

public class StageTalker : MonoBehaviour
{
    public TalkController TalkController;
    public GameObject talkWindow;
    public TextMeshProUGUI messageText;
    public Image face;
    public UIHub UIHub;
    public ButtonMethod ButtonMethod;
    /// <summary>
    /// Copied at Start from stageTalkLv for this stage; 0 makes StageEvent play the intro. The hook
    /// callbacks later set the stored level, not this copy, to 1.
    /// </summary>
    private int currentTalkLv = 0;
    private void Start()
    {
        // Stage 0 never changes frontStage; on other stages it only grows. For example, frontStage
        // 3 on stage 5 becomes 5, while frontStage 3 on stage 2 stays 3.
        if (GameFlags.curFlag().stageNum != 0)
        {
            if (GameFlags.curFlag().frontStage < GameFlags.curFlag().stageNum)
            {
                GameFlags.curFlag().frontStage
                    = GameFlags.curFlag().stageNum;
            }
        }
        // Read before SetStageWard, so the hook wiring sees the level as it was on entry rather
        // than values the hooks write later.
        currentTalkLv
            = GameFlags.curFlag().stageTalkLv[GameFlags.curFlag().stageNum];
        // The script must be loaded before any StageTalk call, because Talk indexes the
        // commandElements that ReadTalk fills.
        TalkController.ReadTalk();
        SetStageWard();
        MusicSetting.PlayStageBGM(0);
        StartCoroutine(StageEvent());
    }
    public IEnumerator StageEvent()
    {
        // Tapping stays off during the intro. Only non-tutorial stages turn it back on here; stage
        // 0 leaves it off.
        GameController.SetTapObject(false);
        if (currentTalkLv == 0)
        {
            yield return new WaitForSeconds(0.1f);
            TalkWindowActivate(true);
            TalkController.StageTalk(0);
            // Returns only after typing has finished and the player can advance, so the window
            // closes after the last line rather than mid-line.
            yield return TalkController.WaitBless();
            TalkWindowActivate(false);
            messageText.text = "";
        }
        StartConsole(GameTemp.duggerName);
        if (GameFlags.curFlag().stageNum == 0)
        {
            UIHub.SubUIHub.tutorial.SetActive(true);
            yield return new WaitForSeconds(1f);
            // Plays tutorial steps 0 to 3 in order, each finishing before the next one begins.
            for (int i = 0; i < 4; i++)
            {
                yield return UIHub.SubUIHub.TutorialPlayer.SetTutorialTalk(i);
            }
        }
        else
        {
            GameController.SetTapObject(true);
        }
        // Only a stage with a Stage06Count gimmick starts a countdown. The coroutine is stored in
        // count and then that same enumerator is started.
        if (UIHub.GimmickSetter.Stage06Count != null) {
            UIHub.GimmickSetter.Stage06Count.count
                = UIHub.GimmickSetter.Stage06Count.CountDownMove(UIHub);
            StartCoroutine(UIHub.GimmickSetter.Stage06Count.count);
        }
    }
    /// <summary>
    /// Plays command 2 of the stage script as the closing talk with tapping disabled, then queues
    /// the named event and starts it through GoEvent.
    /// </summary>
    public IEnumerator StageFinal()
    {
        GameController.SetTapObject(false);
        yield return new WaitForSeconds(1f);
        TalkWindowActivate(true);
        TalkController.StageTalk(2);
        yield return TalkController.WaitBless();
        TalkWindowActivate(false);
        messageText.text = "";

        GameController.WaitEventList(EventName.回想_イータとフェリカ);
        GameController.GoEvent();
    }
    /// <summary>
    /// Toggling the window also clears skippable. A leftover true would make Talk ignore the next
    /// line and WaitBless return immediately.
    /// </summary>
    private void TalkWindowActivate(bool tf)
    {
        talkWindow.SetActive(tf);
        if (TalkController.skippable == true)
        {
            TalkController.skippable = false;
        }
    }
    /// <summary>
    /// Prints a fixed connection banner to the console log, inserting dName's enum name into the
    /// Pointed line.
    /// </summary>
    private void StartConsole(DuggerMode dName)
    {
        UIHub.ConsoleLogger.OutputLog("Anchored.");
        UIHub.ConsoleLogger.OutputLog("====");
        UIHub.ConsoleLogger.OutputLog("Connecting...OK!");
        UIHub.ConsoleLogger.OutputLog("Grok ID 'JZ'");
        UIHub.ConsoleLogger.OutputLog("Password *****");
        UIHub.ConsoleLogger.OutputLog("Pointed " + dName.ToString() + ".");
        UIHub.ConsoleLogger.OutputLog("====");
    }
    /// <summary>
    /// Builds hooks for every index from 0 to talkHookDict.Count - 3, casting each index to
    /// HookWard. The start and end values come from the current stage's stageTalkEvent at the same
    /// index, so the HookWard values and that array must line up.
    /// </summary>
    private void SetStageWard()
    {
        for(int i = 0; i < GameBase.talkHookDict.Count - 2; i++)
        {
            HookWard hook = (HookWard)i;
            GameBase.talkHookDict[hook]
                = new StageTalkEvent
                {
                    hookNum = i,
                    start = GameBase.StageInfo[GameFlags.curFlag().stageNum].stageTalkEvent[i].start,
                    end = GameBase.StageInfo[GameFlags.curFlag().stageNum].stageTalkEvent[i].end,
                    hookEvent = new UnityEvent()
                };
            if(hook == HookWard.Start)
            {
                if(GameFlags.curFlag().stageNum == 0)
                {
                    // The tutorial scene is added only once, so revisiting stage 0 does not
                    // register it twice.
                    if(!GameController.isSceneKnown(EventName.チュートリアル))
                    {
                        GameController.AddScene(EventName.チュートリアル);
                    }
                    // On stage 0, the Start hook plays its talk, sets this stage's stageTalkLv to
                    // 1 and then fades to the Catch scene.
                    GameBase.talkHookDict[hook].hookEvent.AddListener(() =>
                    {
                        StartCoroutine(
                            TalkController.MiniTalk(
                                GameBase.talkHookDict[hook],
                                talkWindow,
                                face,
                                messageText,
                                () =>
                                {
                                    GameFlags.curFlag().stageTalkLv[
                                        GameFlags.curFlag().stageNum] = 1;
                                    FadeManager.FadeName("Catch");
                                }
                            )
                        );
                    });
                }
                else
                {
                    EventName firstEvent
                        = GameBase.StageInfo[GameFlags.curFlag().stageNum].firstEvent.eventName;
                    // Stage 10, a stage whose intro is already done, or a stage with no first
                    // event simply fades Home when the Start hook fires.
                    if (GameFlags.curFlag().stageNum == 10
                        || GameFlags.curFlag().stageTalkLv[GameFlags.curFlag().stageNum] == 1
                        || firstEvent == EventName.なし)
                    {
                        GameBase.talkHookDict[hook].hookEvent.AddListener(() =>
                        {
                            FadeManager.FadeName("Home");
                        });
                    }
                    else
                    {
                        GameBase.talkHookDict[hook].hookEvent.AddListener(() =>
                        {
                            // Checked when the hook fires, not when it is wired. Stage 1 (stage 0
                            // is handled above), or any stage whose next stage flag is set, plays
                            // the talk and then starts firstEvent. For example, stage 4 with
                            // stageFlags[5] false fades Home instead.
                            if (GameFlags.curFlag().stageNum < 2
                                || GameFlags.curFlag().stageFlags[
                                    GameFlags.curFlag().stageNum + 1])
                            {
                                StartCoroutine(
                                    TalkController.MiniTalk(
                                        GameBase.talkHookDict[hook],
                                        talkWindow,
                                        face,
                                        messageText,
                                        () =>
                                        {
                                            GameFlags.curFlag().stageTalkLv[
                                                GameFlags.curFlag().stageNum] = 1;
                                            GameController.WaitEventList(firstEvent);
                                            GameController.GoEvent();
                                        }
                                    )
                                );
                            }
                            else
                            {
                                FadeManager.FadeName("Home"); // できない
                            }
                        });
                    }
                }
            }
            else if(hook == HookWard.Retry)
            {
                // The Retry hook plays its talk once and then reloads the Stage scene; repeat
                // firings skip the talk but still reload.
                TalkController.SetCallBackTalk(
                    GameBase.talkHookDict[hook],
                    talkWindow,
                    face,
                    messageText,
                    () =>
                    {
                        FadeManager.FadeName("Stage");
                    }
                );
            }
            else if(GameFlags.curFlag().stageNum < 2
                && currentTalkLv == 0)
            {
                TalkController.SetCallBackTalk(
                    GameBase.talkHookDict[hook],
                    talkWindow,
                    face,
                    messageText
                );
            }
        }
    }
}
