/*
 * Plays the tutorial steps and the stage-2 event talk. Each step in taps plays unless marked pass;
 * taps are disabled during the talk and a per-step wait follows it. Steps 4 to 7 also make only
 * their matching tutorial blocks touchable. Set02Event plays a longer sequence when stage flag 3
 * is unset, moving the grid to the last tile, and a shorter one when it is set. Both sequences
 * grant the Dee fragment.
 */
using System.Collections;
using UnityEngine;

public class TutorialPlayer : MonoBehaviour
{
    public TalkController TalkController;
    public StageTalker StageTalker;
    public RectTransform window;
    public Taps[] taps;
    public Taps[] taps02;
    public int tutorialCount;

    private TutorialBlock[] tutorialBlock;

    IEnumerator Tutorial;
    #region チュートリアル
    public void TutorialSkip()
    {
        // The guard records the tutorial scene only once, however often skip is pressed.
        if (!GameController.isSceneKnown(EventName.チュートリアル))
        {
            GameController.AddScene(EventName.チュートリアル);
        }
        GameFlags.curFlag().stageTalkLv[GameFlags.curFlag().stageNum] = 1;
        FadeManager.FadeName("Catch");
    }

    public void TutorialCoroutine(int i)
    {
        StartCoroutine(SetTutorialTalk(i));
    }

    public IEnumerator TutorialLast()
    {
        // Steps 8 and 9 run in order. After them, tap 10's image, if assigned, can receive
        // raycasts again.
        for (int i = 8; i < 10; i++)
        {
            yield return SetTutorialTalk(i);
        }
        if (taps[10].tapObj != null)
        {
            taps[10].tapObj.raycastTarget = true;
        }
    }

    public IEnumerator SetTutorialTalk(int i)
    {
        // A step marked pass is skipped entirely, including its wait and the tutorialCount
        // increment.
        if (!taps[i].pass)
        {
            tutorialCount++;
            GameController.SetTapObject(false);
            yield return TalkController.TutorialTalk(taps[i], StageTalker.talkWindow, StageTalker.messageText, window);
            // For example, step 5 makes block 5 touchable and every other tutorial block
            // untouchable.
            if (i >= 4 && i < 8)
            {
                BlockTutorialSet(i);
            }
            yield return new WaitForSeconds(taps[i].wait);
        }
    }

    public IEnumerator Set02Event()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        GameController.SetTapObject(false);
        // With the flag unset, taps02 0 and 1 play and step 2 is marked passed. With it set, steps
        // 0 and 1 are marked passed and only step 2 plays. Step 3 plays in both cases.
        if (!GameFlags.curFlag().stageFlags[3])
        {
            yield return TalkController.Stage02EventTalk(taps02[0], StageTalker.talkWindow, StageTalker.messageText, window);
            yield return new WaitForSeconds(taps02[0].wait);
            TalkController.SubUIHub.UIHub.StageController.GridMove(TalkController.SubUIHub.UIHub.TilePrefabs.Length - 1);
            yield return new WaitForSeconds(0.50f);
            yield return TalkController.Stage02EventTalk(taps02[1], StageTalker.talkWindow, StageTalker.messageText, window);
            TalkController.SubUIHub.UIHub.StageController.ItemController.GetFlagment(ItemType.Dee);
            GameController.SetTapObject(false);
            yield return new WaitForSeconds(taps02[1].wait);
            taps02[2].pass = true;
        }
        else
        {
            taps02[0].pass = true;
            taps02[1].pass = true;
            yield return TalkController.Stage02EventTalk(taps02[2], StageTalker.talkWindow, StageTalker.messageText, window);
            TalkController.SubUIHub.UIHub.StageController.ItemController.GetFlagment(ItemType.Dee);
            GameController.SetTapObject(false);
            yield return new WaitForSeconds(taps02[2].wait);
        }
        yield return TalkController.Stage02EventTalk(taps02[3], StageTalker.talkWindow, StageTalker.messageText, window);
        yield return new WaitForSeconds(taps02[3].wait);
    }

    public void BlockTutorialSet(int i)
    {
        GameController.SetBlockTap(true);

        // The tutorial blocks are found once and cached, and their crack sound is taken from the
        // current stage's skin at that moment.
        if (tutorialBlock == null)
        {
            tutorialBlock = FindObjectsByType<TutorialBlock>(FindObjectsSortMode.None);
            for (int j = 0; j < tutorialBlock.Length; j++)
            {
                tutorialBlock[j].BlockSetting.crack = GameBase.IroiroEvent.Skins[GameFlags.curFlag().stageNum].crackSE;
            }
        }
        foreach (var block in tutorialBlock)
        {
            // Step 7 also opens block 8, whose crack ends the tutorial (BlockSetting.DuggerCrack).
            if (block.blockNum == i || i == 7 && block.blockNum == 8)
            {
                block.BlockSetting.BlockCommon.touchable = true;
            }
            else
            {
                block.BlockSetting.BlockCommon.touchable = false;
            }
        }
    }
    #endregion
}
