/*
 * Lists the fragments whose opening event has been seen and lets the player browse, inspect and
 * buy them with score. SetAnalyze must run first: it fills `opened` and creates one list item per
 * entry. Three panels (list, analysis detail, file view) are switched through AnalyseMenuSet, and
 * `currentFlag` indexes `opened` for the panel shown. Buying goes ConfirmSpend, then the message
 * window's Spend button, then SpendScore, which records the fragment, deducts its cost and opens
 * its file. Input is ignored while the message window is open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using System.Linq;

public class AnalyzeHome : MonoBehaviour
{
    public HomeController HomeController;

    public TextMeshProUGUI fileName;
    public Image fileIcon;
    public TextMeshProUGUI fileText;
    public Image fileImage;

    /// <summary>
    /// Panel state: 0 list, 1 analysis detail, 2 file view. It is set only by AnalyseMenuSet, which
    /// also uses it as the index into analyzeObj.
    /// </summary>
    public int openDetail = 0;

    public GameObject[] analyzeObj;

    public GameObject listObj;
    public AnalyzeObj[] listObjScripts;
    public RectTransform listParent;

    /// <summary>
    /// Index i here matches listObjScripts[i].flagNum, so a clicked list item and currentFlag point
    /// to the same fragment.
    /// </summary>
    FlagmentInfo[] opened;

    public SnapScroll.SnapScrollView analyzeScroll;

    public Sprite sumbnail;
    public TextMeshProUGUI analyzeName;
    public Image analyzeIcon;
    public TextMeshProUGUI analyzeDetail;
    public Image analyzeImage;

    public int currentFlag;
    
    public void SetAnalyze()
    {
        // The count and the array below use the same predicate, so listObjScripts and opened have
        // equal lengths.
        var listNum = GameBase.IroiroEvent.Flags.Count(x => GameController.isSceneKnown(x.openInfo.eventName));
        listObjScripts = new AnalyzeObj[listNum];
        // Scroll pages are the items beyond six, so 10 items give MaxPage 4.
        analyzeScroll.MaxPage = listObjScripts.Length - 6;

        opened = GameBase.IroiroEvent.Flags.Where(x => GameController.isSceneKnown(x.openInfo.eventName)).ToArray();

        for(int i = 0; i < opened.Length; i++)
        {
            var obj = Instantiate(listObj, listParent);
            listObjScripts[i] = obj.GetComponent<AnalyzeObj>();
            // flagNum is the index the item passes back to OpenDetail when clicked.
            listObjScripts[i].flagNum = i;
            listObjScripts[i].info = opened[i];
            listObjScripts[i].AnalyzeHome = this;
        }

        AnalyseMenuSet(0); // リストだけ表示
    }

    public void MoveScroll(int dir)
    {
        if (HomeController.MessageWindow.messageOn) return;

        if (openDetail == 0) // リスト
        {
            if(analyzeScroll.MaxPage > 0) 
                if(dir > 0) analyzeScroll.Up();
                else analyzeScroll.Down();
        }
        else if (openDetail == 1) // 解析する
        {
            // dir 1 steps to the previous index (currentFlag - dir) and dir -1 to the next,
            // wrapping at both ends; with 5 entries, index 0 and dir 1 goes to 4.
            if (currentFlag == 0 && dir == 1) OpenDetail(opened.Length - 1);
            else if (currentFlag == opened.Length - 1 && dir == -1) OpenDetail(0);
            else OpenDetail(currentFlag - dir);
        }
        else // 見る
        {
            // OpenFile on a fragment not yet gotten only plays the refusal sound and leaves
            // currentFlag unchanged, so stepping stops at a locked entry.
            if (currentFlag == 0 && dir == 1) OpenFile(opened.Length - 1);
            else if (currentFlag == opened.Length - 1 && dir == -1) OpenFile(0);
            else OpenFile(currentFlag - dir);
        }
    }

    void OpenFile(int i)
    {
        if (HomeController.MessageWindow.messageOn) return;

        if (GameFlags.curFlag().gottenFlag.Contains(opened[i]))
        {
            currentFlag = i;
            var info = opened[i];

            fileIcon.sprite = info.flagIcon; fileName.text = info.flagName;
            // LTR and OTR fragments have no image, so the image object is hidden instead of
            // keeping the previous sprite.
            if(info.flagType == FlagType.LTR || info.flagType == FlagType.OTR) fileImage.gameObject.SetActive(false);
            else { fileImage.sprite = info.flagImage; fileImage.gameObject.SetActive(true); }

            fileText.text = info.flagText;

            AnalyseMenuSet(2); // ファイル表示

            // se[1] marks a file opened; se[2] is the refusal sound used throughout this class.
            HomeController.AudioSource.PlayOneShot(HomeController.se[1]);
        }
        else
        {
            HomeController.AudioSource.PlayOneShot(HomeController.se[2]);
        }
    }

    public void BackDetail()
    {
        OpenDetail(currentFlag);
    }

    public void OpenDetail(int i)
    {
        if (HomeController.MessageWindow.messageOn) return;

        // An out-of-range index changes nothing and plays the refusal sound.
        if (i >= 0 && i < opened.Length)
        {
            currentFlag = i;
            var info = opened[i];

            // Gotten fragments show their own thumbnail and caption; others show the shared
            // thumbnail, the cost in points and a detail block with dashes in place of the values.
            if (GameFlags.curFlag().gottenFlag.Contains(info))
            {
                analyzeImage.sprite = info.flagSumb; analyzeName.text = info.flagName; analyzeDetail.text = info.flagCaption;
            }
            else
            {
                analyzeImage.sprite = sumbnail; analyzeName.text = info.flagName + " - " + info.flagCost.ToString("0") + "pt";
                analyzeDetail.text = "サイズ：-----\n作成日時：----/--/--\n削除日時：----/--/--\n作成者：-----";
            }
            analyzeIcon.sprite = info.flagIcon;

            AnalyseMenuSet(1); // 解析表示

            HomeController.AudioSource.PlayOneShot(HomeController.se[0]);
        }
        else
        {
            HomeController.AudioSource.PlayOneShot(HomeController.se[2]);
        }
    }

    public void AnalyseMenuSet(int i)
    {
        openDetail = i;
        // Exactly one panel stays active; an index outside analyzeObj hides them all.
        for(int j = 0; j < analyzeObj.Length; j++)
        {
            if(j == i) analyzeObj[j].SetActive(true);
            else analyzeObj[j].SetActive(false);
        }
    }



    /// <summary>
    /// Any other value is compared with the integer value of FlagType, so only that type stays
    /// visible.
    /// </summary>
    public void SortFlagment(int flagType) // -1 == 未入手, 0 == 全て
    {
        if (HomeController.MessageWindow.messageOn) return;

        int shownCount = 0;
        for(int i = 0; i < listObjScripts.Length; i++)
        {
            if(flagType == 0) { listObjScripts[i].gameObject.SetActive(true); shownCount ++; }
            else if (flagType == -1) { listObjScripts[i].gameObject.SetActive(!GameFlags.curFlag().gottenFlag.Contains(listObjScripts[i].info)); if(!GameFlags.curFlag().gottenFlag.Contains(listObjScripts[i].info)) shownCount ++; }
            else { listObjScripts[i].gameObject.SetActive((int)listObjScripts[i].info.flagType == flagType); if((int)listObjScripts[i].info.flagType == flagType) shownCount ++; }
        }
        // The scroll range is recomputed from the visible rows and clamped at zero; 8 visible rows
        // give 2 pages.
        analyzeScroll.MaxPage = Mathf.Max(0, shownCount - 6);
    }

    public void ConfirmSpend()
    {
        if (HomeController.MessageWindow.messageOn) return;

        // A fragment already gotten opens directly; otherwise a Spend confirm is shown, whose yes
        // button calls SpendScore.
        if (GameFlags.curFlag().gottenFlag.Contains(opened[currentFlag]))
            OpenFile(currentFlag);
        else
            HomeController.MessageWindow.SetConfirm(Message.Spend, opened[currentFlag].flagCost.ToString("0") + "スコアをつかって\n" + opened[currentFlag].flagName + "をかいせきしますか？");
    }

    public void SpendScore()
    {
        // Buying needs score at least equal to the cost; otherwise only the refusal sound plays.
        if(opened[currentFlag].flagCost <= GameFlags.curFlag().score)
        {
            // The fragment is added before OpenFile, because OpenFile refuses fragments missing
            // from gottenFlag.
            GameFlags.curFlag().gottenFlag.Add(opened[currentFlag]);
            GameFlags.curFlag().score -= opened[currentFlag].flagCost;

            SetScoreText();
            OpenFile(currentFlag);
            var info = opened[currentFlag].addInfo;
            // A fragment can carry a follow-up event; it is queued only if its scene has not been
            // seen yet.
            if (info != null && !GameController.isSceneKnown(info.eventName))
            {
                GameController.WaitEventList(info.eventName);
                return;
            }
        }
        else
        {
            HomeController.AudioSource.PlayOneShot(HomeController.se[2]);
        }
    }

    public void SetScoreText()
    {
        // The text is written only when the score string differs from the one shown.
        if(HomeController.scoreText.text != GameFlags.curFlag().score.ToString("0"))
            HomeController.scoreText.text = GameFlags.curFlag().score.ToString("0");
    }
}
