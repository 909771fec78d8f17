/*
 * Lists the tips the player has collected and shows one tip in detail. SetTips makes one TipsObj
 * for each tip in the current flag, and clicking an item opens that tip through OpenDetail. The
 * openDetail mode decides whether MoveScroll scrolls the list (mode 0) or steps between tips (mode
 * 1). It also decides whether TipsActivate closes the whole screen or only returns to the list.
 * TipsMenuSet shows just the panel for the chosen mode.
 */
using System.Collections.Generic;
using DG.Tweening;
using SnapScroll;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 手に入れたヒントを見ることが出来る
/// </summary>
public class TipsHome : MonoBehaviour
{
    public HomeController HomeController;
    public TextMeshProUGUI tipsName, tipsText;
    public Image tipsImage;
    public int openDetail;
    public GameObject[] tipsObj;
    public GameObject listObj;
    public RectTransform listParent;
    public SnapScrollView tipsScroll;
    public GameObject tipsHomeObj;
    List<TipsObj> listObjScripts = new();
    public int currentTips;

    public void SetTips()
    {
        for (int i = 0; i < GameFlags.curFlag().gottenTips.Count; i++)
        {
            SetOneTip(i, GameFlags.curFlag().gottenTips[i]);
        }
        // The count added by SetOneTip is overwritten here. For example, 10 tips give MaxPage 3,
        // while 7 or fewer give zero or less, and MoveScroll then ignores list scrolling.
        tipsScroll.MaxPage = listObjScripts.Count - 7;
    }

    public void SetOneTip(int num, TipsInfo info)
    {
        TipsObj tipObj = Instantiate(listObj, listParent).GetComponent<TipsObj>();
        listObjScripts.Add(tipObj);
        tipObj.tipsNum = num;
        tipObj.info = info;
        tipObj.TipsHome = this;
        tipsScroll.MaxPage++;
    }

    public void MoveScroll(int dir)
    {
        if (openDetail == 0)
        {
            if (tipsScroll.MaxPage <= 0)
            {
                return;
            }
            if (dir > 0)
            tipsScroll.Up();
            else
            tipsScroll.Down();
        }
        else if (openDetail == 1)
        {
            // dir 1 steps back through the tips and wraps from 0 to the last. With 5 tips: 0 goes
            // to 4, 2 goes to 1, and dir -1 from 4 gives 5 % 5 = 0.
            if (currentTips == 0 && dir == 1)
            {
                OpenDetail(GameFlags.curFlag().gottenTips.Count - 1);
                return;
            }
            OpenDetail((currentTips - dir) % GameFlags.curFlag().gottenTips.Count);
        }
    }

    /// <summary>
    /// Re-opens the current tip, which also replays the click sound.
    /// </summary>
    public void BackDetail() => OpenDetail(currentTips);

    public void OpenDetail(int i)
    {
        currentTips = i;
        var tip = GameFlags.curFlag().gottenTips[i];
        tipsName.text = $"{tip.dispName}";
        tipsText.text = tip.tipsText;
        tipsImage.sprite = tip.tipsImage;
        TipsMenuSet(1);
        if (HomeController != null)
        {
            HomeController.AudioSource.PlayOneShot(HomeController.se[0]);
        }
    }

    public void TipsMenuSet(int i)
    {
        openDetail = i;
        // Exactly one panel, the one at index i, stays active.
        for (int j = 0; j < tipsObj.Length; j++)
        {
            if (j == i)
            {
                tipsObj[j].SetActive(true);
            }
            else
            {
                tipsObj[j].SetActive(false);
            }
        }
    }

    public void TipsActivate(bool tf)
    {
        // In list mode this opens or closes the whole tips screen and swaps the buttons. In detail
        // mode tf is ignored and the view just goes back to the list.
        if (openDetail == 0)
        {
            TipsMenuSet(0);
            tipsHomeObj.SetActive(tf);
            //ボタン入れ替え
            if (HomeController != null)
            {
                HomeController.ReturnButton();
            }
        }
        else
        {
            TipsMenuSet(0);
        }
    }
}

public class TipsObj : MonoBehaviour
{
    [SerializeField]
    public TipsHome TipsHome;
    [SerializeField]
    public TipsInfo info;
    [SerializeField]
    public int tipsNum;
    [SerializeField]
    public TextMeshProUGUI nameText;
    [SerializeField]
    public Button btn;

    private void Start()
    {
        nameText.text = $"{info.dispName}";
        btn.onClick.AddListener(() => TipsHome.OpenDetail(tipsNum));
        // An item whose tip is not in the current flag's list hides itself when it starts.
        gameObject.SetActive(GameFlags.curFlag().gottenTips.Contains(info));
    }
}
