/*
 * Holds references to the secondary UI panels and handles the end-of-stage confirm, result and
 * retry actions. Confirming stops the stage-6 countdown if there is one, updates the stage's best
 * score and best turn count, and shows the result panel. Cancelling reopens the tutorial only in
 * tutorial mode.
 */
using TMPro;
using UnityEngine;

public class SubUIHub : MonoBehaviour
{
    public UIHub UIHub;
    public VolumeTuner VolumeTuner;
    public TutorialPlayer TutorialPlayer;
    public GameObject consoleEx;
    public TextMeshProUGUI consoleLine;
    public GameObject config;
    public GameObject confirm;
    public GameObject result;
    public GameObject tips;
    public GameObject tutorial;
    public GameObject tutorialCover;
    public GameObject[] retryBtn;
    public TextMeshProUGUI scoreResult;
    public RectTransform popParent;
    public void Confirm(bool tf)
    {
        confirm.SetActive(false);
        if (tf)
        {
            // Stage06Count is added only on stage 6, so on other stages there is nothing to stop.
            if (UIHub.GimmickSetter.Stage06Count != null)
            {
                StopCoroutine(UIHub.GimmickSetter.Stage06Count.count);
                UIHub.GimmickSetter.Stage06Count.count = null;
            }
            // Score and turns are compared separately. Beating either record shows the high-score
            // notice, but only the beaten record is written; a higher score with fewer turns
            // updates topScore alone.
            if (UIHub.StageController.stageScore > GameFlags.sideFlags.topScore[GameFlags.curFlag().stageNum]
             || UIHub.StageController.turnLog > GameFlags.sideFlags.topTurn[GameFlags.curFlag().stageNum])
            {
                if (UIHub.StageController.stageScore > GameFlags.sideFlags.topScore[GameFlags.curFlag().stageNum])
                {
                    GameFlags.sideFlags.topScore[GameFlags.curFlag().stageNum] = UIHub.StageController.stageScore;
                }
                if (UIHub.StageController.turnLog > GameFlags.sideFlags.topTurn[GameFlags.curFlag().stageNum])
                {
                    GameFlags.sideFlags.topTurn[GameFlags.curFlag().stageNum] = UIHub.StageController.turnLog;
                }
                // The score prints with no decimals and the turns pad to two digits, so 7 turns
                // shows as 07.
                scoreResult.text =
                    $"スコア : {UIHub.StageController.stageScore:0}\nターン : {UIHub.StageController.turnLog:00}\n\nハイスコアこうしん！";
            }
            else
            {
                scoreResult.text =
                    $"スコア : {UIHub.StageController.stageScore:0}\nターン : {UIHub.StageController.turnLog:00}";
            }
            result.SetActive(true);
        }
        else if (UIHub.ButtonMethod.isTutorial)
        {
            tutorial.SetActive(true);
        }
    }

    public void EndResult()
    {
        // Taps are turned off before either talk hook fires.
        GameController.SetTapObject(false);
        // The stage score is added to the running total before the EndResult hook is invoked.
        GameFlags.curFlag().score += UIHub.StageController.stageScore;
        GameBase.talkHookDict[HookWard.EndResult].hookEvent.Invoke();
    }

    public void Retry()
    {
        GameController.SetTapObject(false);
        GameBase.talkHookDict[HookWard.Retry].hookEvent.Invoke();
    }

}
