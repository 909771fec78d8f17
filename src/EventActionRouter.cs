/*
 * Runs one talk scene from the SceneInfo on the same object. When the object is enabled, a
 * coroutine is handed to EventStarter. It loads the story into TalkController, applies the scene's
 * move type, stage, music and face, then waits for a short delay and for the fade to clear. After
 * that it runs each parsed command in order. Action picks what to do from the command tag; any tag
 * it does not list is treated as a dialogue line. CurrentAct turns a command's detail string into
 * the integer and string that the handlers read.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// コマンドリストを読みこむ起点
/// </summary>
public class EventActionRouter : MonoBehaviour
{
    public TalkController TalkController;
    [SerializeField]
    public SceneInfo info;
    [SerializeField]
    public GameObject[] canvas;
    [SerializeField]
    public Image stillImage;

    void OnEnable()
    {
        // The coroutine is passed to EventStarter rather than started here, so EventStarter
        // decides when the story actually runs.
        EventStarter.SetStory(EventDetail());
    }

    private IEnumerator EventDetail()
    {
        TalkController.ReadStory(info);
        GameTemp.moveType = info.moveType;
        // The stage number in the current flag is changed only for scenes that lead into a stage.
        if (GameTemp.moveType == MoveType.Stage)
        GameFlags.curFlag().stageNum = info.nextStage;
        MusicSetting.PlayMusic(info.bgm);
        if (!info.isMonologue)
        {
            TalkController.UIActivate();
            RefFacer.FaceChange(info.face);
        }
        yield return new WaitForSeconds(0.5f);
        // canvasCleared is passed as a predicate, so the command loop starts only once the fade
        // reports that the canvas is clear.
        yield return new WaitUntil(FadeManager.canvasCleared);
        //何かコマンド有り
        for (int i = 0; i < TalkController.commandElements.Count; i++)
        {
            // Commands run strictly one after another, because each Action is awaited before the
            // next index is read.
            yield return Action(i);
        }
    }

    IEnumerator Action(int i)
    {
        switch (TalkController.commandElements[i].commandTag)
        {
            case "@wait":
                // The value is in tenths of a second, so 15 waits 1.5 seconds.
                yield return new WaitForSeconds(CurrentAct(TalkController.commandElements[i]).actInt * 0.1f);
                break;
            case "@mirror":
                // The three-digit value packs the face as eye, mouth and option digits: 123 gives
                // eye 1, mouth 2 and option 3.
                int eye = CurrentAct(TalkController.commandElements[i]).actInt / 100;
                int mouth = (CurrentAct(TalkController.commandElements[i]).actInt % 100) / 10;
                int option = (CurrentAct(TalkController.commandElements[i]).actInt % 100) % 10;
                RefFacer.FaceChange(new Vector3Int(eye, mouth, option));
                break;
            case "@bgm":
                if (CurrentAct(TalkController.commandElements[i]).actString == "stop")
                {
                    MusicSetting.StopMusic();
                    break;
                }
                // Enum.Parse ignores case here, but a name that is not in BGMName throws instead
                // of being skipped.
                MusicSetting.PlayMusic((BGMName)Enum.Parse(typeof(BGMName), CurrentAct(TalkController.commandElements[i]).actString, true));
                break;
            case "@se":
                SoundPlayer.PlaySE(CurrentAct(TalkController.commandElements[i]).actInt);
                break;
            case "@tips":
                TipsSetter.BalloonFlow((Tips)Enum.Parse(typeof(Tips), CurrentAct(TalkController.commandElements[i]).actString, true));
                break;
            case "@still":
                yield return StillOpen(i);
                yield return new WaitForSeconds(1.0f);
                break;
            default:
                // Any other tag is a spoken line; the router waits for TalkController.WaitBless
                // before moving to the next command.
                TalkController.Talk(i);
                yield return TalkController.WaitBless();
                break;
        }
        // Adds a one-frame gap after every command, including the wait commands.
        yield return null;
    }

    IEnumerator StillOpen(int i)
    {
        // The canvases are swapped only after the black flash has fully covered the screen, so the
        // change is hidden.
        FadeManager.FlashOut(Color.black, 1);
        yield return new WaitUntil(FadeManager.FlashOver);
        if (CurrentAct(TalkController.commandElements[i]).actString == "close")
        {
            canvas[0].SetActive(true);
            canvas[1].SetActive(false);
        }
        else
        {
            // actInt is used directly as an index into the still array of the shared TalkEvent.
            stillImage.sprite = GameBase.TalkEvent.still[CurrentAct(TalkController.commandElements[i]).actInt];
            canvas[0].SetActive(false);
            canvas[1].SetActive(true);
        }
        FadeManager.FlashIn(1);
    }

    ActElements CurrentAct(CommandElements element)
    {
        ActElements act = new ActElements();
        act.actTag = element.commandTag;
        // The detail is split into items on TalkController.bless, and each item is then split on
        // TalkController.face. Each item must be an integer, then the face separator, then a
        // string; otherwise Convert or the index throws. When there are several items, each one
        // overwrites the last, so only the final item counts.
        string[] detail = element.commandDetail.Split(TalkController.bless);
        foreach (var item in detail)
        {
            var parts = item.Split(TalkController.face);
            act.actInt = Convert.ToInt32(parts[0]);
            act.actString = parts[1];
        }
        return act;
    }
}
