/*
 * Loads dialogue scripts, turns them into speaker lines and plays them through SSTalk, along with
 * the tutorial and one-time hook talks built on top. A Read call splits a text asset into blocks,
 * each holding a speaker tag and a detail, and stores them in commandElements. Talk later parses
 * one block into name, voice, icon and per-line faces, then starts SSTalk.ShowScript. WaitBless is
 * the shared wait that each talk coroutine yields on before the next line or before hiding the
 * window. Tweens are tagged with ID so OnDestroy can kill them together.
 */
using RedBlueGames.Tools.TextTyper;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

public class TalkController : MonoBehaviour
{
    public SubUIHub SubUIHub;
    public TextTyper TextTyper;
    public TalkSounds TalkSounds;
    public SSTalk SSTalk;
    public string[] SplitLines;
    /// <summary>
    /// Counts the blocks added since the last ReadClear.
    /// </summary>
    public int currentLength;
    public GameObject[] eventUIs;
    /// <summary>
    /// Filled by ReadBase. Index i holds the i-th block of the loaded script, which is what a
    /// commandIndex passed to Talk refers to.
    /// </summary>
    public List<CommandElements> commandElements
        = new List<CommandElements>();
    public List<TalkElements> serifElements
        = new List<TalkElements>();
    /// <summary>
    /// Separates blocks: five pipes followed by exactly two line breaks in any mix of CR, LF and
    /// CRLF.
    /// </summary>
    public static string[] separator = stringCutter("|||||");
    public static string[] bless = new string[] { "@br\r\n", "@br\n", "@br\r" };
    public static string[] speaker = new string[] { "/nm/\r\n", "/nm/\n", "/nm/\r" };
    public static string[] face = new string[] { "/fc/\r\n", "/fc/\n", "/fc/\r" };
    public TextMeshProUGUI serifLine;

    public GameObject serifLogObj;

    public IEnumerator enumerator;
    /// <summary>
    /// Holds one flag per hookNum for the life of this component, so each hook talk shows at most
    /// once; hookNum must be below 15.
    /// </summary>
    private bool[] miniTalked = new bool[15];
    /// <summary>
    /// Tag shared by every tween started here, so OnDestroy can kill them all with one call.
    /// </summary>
    private string ID = "talk";
    /// <summary>
    /// While true, Talk does nothing and WaitBless stops waiting for input. The talk coroutines
    /// reset it to false when they finish.
    /// </summary>
    public bool skippable = false;
    public static string[] stringCutter(string glyph)
    {
        string CRLF = "\r\n";
        string CR = "\r";
        string LF = "\n";
        // Split takes the first separator that matches at a place, so the longer breaks come
        // first.
        return new string[]
        {
            glyph + CRLF + CRLF,
            glyph + CRLF + CR,
            glyph + CRLF + LF,
            glyph + CR + CRLF,
            glyph + LF + CRLF,
            glyph + CR + CR,
            glyph + LF + CR,
            glyph + CR + LF,
            glyph + LF + LF
        };
    }
    private void OnDestroy()
    {
        GameController.TweenKiller(ID);
    }
    public void SerifLogActivate(bool tf)
    {
        // The log text is rebuilt only when opening, by appending every GameTemp.serifLog entry
        // followed by a blank line.
        if(tf == true)
        {
            string logNow = "";
            for(int i = 0; i < GameTemp.serifLog.Count; i++)
            {
                logNow += GameTemp.serifLog[i] + "\n\n";
            }
            serifLine.text = logNow;
        }
        serifLogObj.SetActive(tf);
    }
    public void UIActivate()
    {
        for (int i = 0; i < eventUIs.Length; i++)
        {
            eventUIs[i].SetActive(true);
        }
    }
    public void Talk(int commandIndex)//会話を進める
    {
        // While skippable is set, the call is ignored entirely and no lines are queued.
        if(!skippable)
        {
            TalkElements elements = CurrentSerif(commandElements[commandIndex]);
            SSTalk.n = elements.ownerName;
            TalkSounds.printSoundEffect = elements.ownerVoice;
            // The name label is hidden only for the speaker whose display name equals that
            // literal.
            SSTalk.Name.gameObject.SetActive(elements.ownerName != "ジズ");
            SSTalk.iconSprite = elements.ownerIcon;
            SSTalk.serif = elements.serifs;
            // The running ShowScript enumerator is kept in enumerator before it is started.
            enumerator = SSTalk.ShowScript();
            StartCoroutine(enumerator);
        }
    }

    public void StageTalk(int commandIndex)
    {
        Talk(commandIndex);
    }
    /// <summary>
    /// Shared first step of each tutorial tap. It marks the step passed, clears the text, waits
    /// half a second and plays the line with the tutorial cover off. It then restores the cover and
    /// shrinks the window to zero size, ready to grow at its next position.
    /// </summary>
    private IEnumerator TapsSet(
        Taps taps,
        GameObject talkWindow,
        TextMeshProUGUI messageText,
        RectTransform window
    )
    {
        taps.pass = true;
        messageText.text = "";
        yield return new WaitForSeconds(0.5f);
        SubUIHub.tutorialCover.SetActive(false);
        yield return TalkSet(taps, talkWindow);
        SubUIHub.tutorialCover.SetActive(true);
        window.sizeDelta = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Shows the window, plays command taps.serifNum, waits for it to finish, then clears skippable
    /// and hides the window.
    /// </summary>
    private IEnumerator TalkSet(Taps taps, GameObject talkWindow)
    {
        talkWindow.SetActive(true);
        StageTalk(taps.serifNum);
        yield return WaitBless();
        skippable = false;
        talkWindow.SetActive(false);
    }
    /// <summary>
    /// Order 0 only moves and resizes the window, then enables tapObj. Later steps take the entry
    /// of TutorialPlayer.taps at index orderNum as the next step. Without a tapBtn, that next step
    /// runs automatically. With a tapBtn, nothing advances until the button calls TutorialCoroutine
    /// with this orderNum.
    /// </summary>
    public IEnumerator TutorialTalk(
        Taps taps,
        GameObject talkWindow,
        TextMeshProUGUI messageText,
        RectTransform window
    )
    {
        yield return TapsSet(taps, talkWindow, messageText, window);
        if (taps.orderNum == 0)
        {
            window.DOLocalMove(taps.windowPos, 0.5f)
                .SetId(ID)
                .OnComplete(() =>
                {
                    window.DOSizeDelta(taps.windowSize, 0.5f);
                    if (taps.tapObj != null)
                    {
                        taps.tapObj.raycastTarget = true;
                    }
                });
        }
        else
        {
            Taps nextTaps = SubUIHub.TutorialPlayer.taps[taps.orderNum];
            if (taps.tapBtn == null)
            {
                window.DOLocalMove(taps.windowPos, 0.5f)
                    .SetId(ID)
                    .OnComplete(() =>
                    {
                        window.DOSizeDelta(taps.windowSize, 0.5f);
                    });
                // Covers the 0.5 s move plus the 0.5 s resize, then the step's own extra wait.
                yield return new WaitForSeconds(1f + taps.wait);
                nextTaps.pass = true;
                yield return TalkSet(nextTaps, talkWindow);
                SubUIHub.tutorialCover.SetActive(true);
                // Starts the follow-up window at 20 by 20 rather than zero before moving it.
                window.sizeDelta = new Vector3(20, 20, 0);
                window.DOLocalMove(nextTaps.windowPos, 0.5f)
                    .SetId(ID)
                    .OnComplete(() =>
                    {
                        window.DOSizeDelta(nextTaps.windowSize, 0.5f);
                    });
                yield return new WaitForSeconds(1f + nextTaps.wait);
            }
            else
            {
                window.DOLocalMove(taps.windowPos, 0.5f)
                    .SetId(ID)
                    .OnComplete(() =>
                    {
                        window.DOSizeDelta(taps.windowSize, 0.5f)
                            .OnComplete(() =>
                            {
                                // The listener is added only after both tweens complete, so a
                                // click during the animation does not advance the tutorial.
                                taps.tapBtn.onClick.AddListener(() =>
                                {
                                    SubUIHub.TutorialPlayer.TutorialCoroutine(
                                        taps.orderNum
                                    );
                                });
                                if (taps.tapObj != null)
                                {
                                    taps.tapObj.raycastTarget = true;
                                }
                            });
                    });
            }
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Follows the same pattern using TutorialPlayer.taps02. A tapBtn click starts the local
    /// TutorialStep, which plays the taps02 entry at this orderNum and then waits its wait time.
    /// The chain therefore moves one click at a time.
    /// </summary>
    public IEnumerator Stage02EventTalk(
        Taps taps,
        GameObject talkWindow,
        TextMeshProUGUI messageText,
        RectTransform window
    )
    {
        IEnumerator TutorialStep(int orderNum)
        {
            GameController.SetTapObject(false);
            yield return Stage02EventTalk(
                SubUIHub.TutorialPlayer.taps02[orderNum],
                talkWindow,
                messageText,
                window
            );
            yield return new WaitForSeconds(SubUIHub.TutorialPlayer.taps02[orderNum].wait);
        }

        yield return TapsSet(taps, talkWindow, messageText, window);
        // Tapping is disabled again after the line, so each step starts with taps off until tapObj
        // is re-enabled.
        GameController.SetTapObject(false);
        if (taps.tapBtn == null)
        {
            window.DOLocalMove(taps.windowPos, 0.5f)
                .SetId(ID)
                .OnComplete(() =>
                {
                    window.DOSizeDelta(taps.windowSize, 0.5f);
                });
            yield return new WaitForSeconds(0.5f);
            if (taps.tapObj != null)
            {
                taps.tapObj.raycastTarget = true;
            }
        }
        else
        {
            window.DOLocalMove(taps.windowPos, 0.5f)
                .SetId(ID)
                .OnComplete(() =>
                {
                    window.DOSizeDelta(taps.windowSize, 0.5f)
                        .OnComplete(() =>
                        {
                            taps.tapBtn.onClick.AddListener(() =>
                            {
                                StartCoroutine(TutorialStep(taps.orderNum));
                            });
                            if (taps.tapObj != null)
                            {
                                taps.tapObj.raycastTarget = true;
                            }
                        });
                });
        }
        yield return new WaitForSeconds(0.5f);
    }
    /// <summary>
    /// Plays commands start to end of the loaded script the first time a hookNum fires; for
    /// example, start 3 and end 5 plays 3, 4 and 5. A negative start marks the hook as used but
    /// shows nothing. The action runs in every case, one frame later on repeat calls.
    /// </summary>
    public IEnumerator MiniTalk(
        StageTalkEvent hook,
        GameObject talkWindow,
        Image face,
        TextMeshProUGUI messageText,
        Action action = null
    )
    {
        if (!miniTalked[hook.hookNum])
        {
            miniTalked[hook.hookNum] = true;
            if (hook.start >= 0)
            {
                // The face image is made fully transparent before the first line.
                face.color = new Color(1f, 1f, 1f, 0f);
                messageText.text = "";
                talkWindow.SetActive(true);
                if (hook.start == hook.end)
                {
                    StageTalk(hook.start);
                    yield return WaitBless();
                }
                else
                {
                    for (int i = hook.start; i <= hook.end; i++)
                    {
                        StageTalk(i);
                        yield return WaitBless();
                    }
                }
                skippable = false;
                talkWindow.SetActive(false);
            }
        }
        else{
            yield return null;
        }
        action?.Invoke();
    }
    /// <summary>
    /// Each invocation of the hook's event starts a MiniTalk. Because of miniTalked, only the first
    /// one shows text, but the action still runs every time.
    /// </summary>
    public void SetCallBackTalk(
        StageTalkEvent hook,
        GameObject talkWindow,
        Image face,
        TextMeshProUGUI messageText,
        Action action = null
    )
    {
        hook.hookEvent
            .AddListener(() =>
            {
                StartCoroutine(
                    MiniTalk(
                        hook,
                        talkWindow,
                        face,
                        messageText,
                        action
                    )
                );
            });
    }
    public IEnumerator WaitBless()
    {
        // Waits until SSTalk has no queued lines, has taken the current serif, and the typer has
        // stopped.
        yield return new WaitUntil(() =>
            SSTalk.dialogueLines.Count == 0
            && SSTalk.oldSerif == SSTalk.serif
            && TextTyper.IsTyping == false
        );
        // Then waits until the line is skipped or SSTalk allows advancing, followed by a 0.3 s
        // pause.
        yield return new WaitUntil(() => skippable || SSTalk.CanTalk());
        yield return new WaitForSeconds(0.3f);
    }

    public void ReadStory(SceneInfo chapter)
    {
        ReadClear();
        ReadBase(SceneType.Event, chapter);
    }

    public void ReadTalk()
    {
        ReadClear();
        ReadBase(SceneType.Stage);
    }

    public void ReadChat()
    {
        ReadClear();
        ReadBase(SceneType.Chat);
    }
    /// <summary>
    /// Runs before every read, so block indices restart at 0 instead of appending after the old
    /// script.
    /// </summary>
    private void ReadClear()
    {
        currentLength = 0;
        commandElements.Clear();
    }
    /// <summary>
    /// In Event mode, chapter must be non-null because its detail is read. Stage mode uses the
    /// current stage's first talk file, and Chat mode uses the first chat file.
    /// </summary>
    private void ReadBase(
        SceneType mode = SceneType.Event,
        SceneInfo chapter = null
    )
    {
        string[] blocks = new string[0];
        if (mode == SceneType.Event)
        {
            blocks = chapter.detail.text.Split(separator, StringSplitOptions.None);
        }
        else if (mode == SceneType.Stage)
        {
            blocks = GameBase.StageInfo[GameFlags.curFlag().stageNum]
                .stageTalk.fileSet[0].text.Split(separator, StringSplitOptions.None);
        }
        else if (mode == SceneType.Chat)
        {
            blocks = GameBase.TalkEvent.chatN[0]
                .text.Split(separator, StringSplitOptions.None);
        }
        for (int i = 0; i < blocks.Length; i++)
        {
            CommandElements elements = new CommandElements();
            
            currentLength++;
            // Every block must contain /nm/. The text before it becomes the character key and the
            // text after it becomes the detail. A block without the marker has no tags[1] and
            // throws IndexOutOfRangeException.
            string[] tags = blocks[i].Split(speaker, StringSplitOptions.None);
            elements.commandTag = tags[0];
            elements.commandDetail = tags[1];
            commandElements.Add(elements);
        }
    }

    private TalkElements CurrentSerif(CommandElements element)
    {
        TalkElements elements = new TalkElements();
        // The tag text is used as the exact key into GameBase.charaDict.
        CharaFile chara = GameBase.charaDict[element.commandTag];
        elements.ownerName = chara.displayName;
        elements.ownerVoice = chara.voice;
        elements.ownerIcon = chara.icon;
        string[] serifs = element.commandDetail.Split(bless, StringSplitOptions.None);
        List<DialogueLine> serifsList = new List<DialogueLine>();
        for (int i = 0; i < serifs.Length; i++)
        {
            // Each @br-separated line must have the form face index, /fc/ marker, then text. For
            // example, "2/fc/\nHello" gives chara.face[2] and the text Hello.
            string[] parts = serifs[i].Split(face, StringSplitOptions.None);
            DialogueLine serif = new DialogueLine
            {
                serifText = parts[1],
                face = chara.face[Convert.ToInt32(parts[0])]
            };
            serifsList.Add(serif);
        }
        elements.serifs = serifsList.ToArray();
        return elements;
    }
}
