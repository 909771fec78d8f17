/*
 * Shows the eye-catch card for the next stage, frontStage + 1. After a tap it moves on to Home or,
 * right after the test, to a monologue event.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EyeCatchSetter : MonoBehaviour
{
    public TextMeshProUGUI memoText;

    public TextMeshProUGUI titleText;

    public Image catchImage;

    public Image catchBG;
    
    void Awake()
    {
        FindFirstObjectByType<GameController>().SaveMethod();

        InitCatch(GameFlags.curFlag().frontStage + 1);

        MusicSetting.PlayMusic(BGMName.アイキャッチ);
    }

    void InitCatch(int i)
    {
        catchImage.sprite = GameBase.StageInfo[i].eyeCatchPict;
        memoText.text = GameBase.StageInfo[i].eyeCatchText;
        // In that case index 0 supplies the picture and text, while the title stays a placeholder.
        if (GameFlags.curFlag().frontStage == -1)
        {
            titleText.text = "アンカー?:---"; //テスト終了直後は-1
            
        }
        else
        {
            titleText.text = "アンカー" + GameBase.StageInfo[i].stageOrder.ToString("0") + ":" + GameBase.StageInfo[i].stageName;
        }
        
    }

    public void GoToNext()
    {
        // Stops the background from taking further clicks during the one-second delay, so repeated
        // clicks can't schedule the move again.
        catchBG.raycastTarget = false;
        DOVirtual.DelayedCall(1f, () =>
        {
            if (GameFlags.curFlag().frontStage == -1)
            {
                // Setting frontStage to 0 keeps this branch from running on a later visit.
                GameFlags.curFlag().frontStage = 0;
                GameController.WaitEventList(EventName.独白_誰かの決意);
                GameController.GoEvent();
            }
            else
            {
                FadeManager.FadeName("Home");
            }
        });
    }
}
