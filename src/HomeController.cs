/*
 * Runs the home menu scene. Start sets the mode and music, builds the analysis, recollection and
 * tips lists, chooses the first menu, sets the badges and saves. MenuOpen shows one menu base,
 * refreshes the title and help line, and clears or re-checks badges. Stage selection reads the
 * SnapScrollView page in ScrollAnchor to show that stage's data and conditions. GoStage and
 * GoEvent send the player to a stage, or queue and start events through GameController.
 */
using UnityEngine;
using UnityEngine.UI;
using SnapScroll;
using TMPro;
using System.Linq;

public class HomeController : MonoBehaviour
{
    public GameController GameController;
    public AnalyzeHome AnalyzeHome;
    public RecollectionHome RecollectionHome;
    public TipsHome TipsHome;

    /// <summary>
    /// Indexed by the integer value of HomeMenu; detailString uses the same index.
    /// </summary>
    public GameObject[] menuBases;

    public Button[] selectStageBtns;
    public SnapScroll.SnapScrollView SnapScrollView;
    public TextMeshProUGUI[] selectPoint;

    public AudioSource AudioSource;
    public AudioClip[] se;

    public TextMeshProUGUI scoreText;

    public ManualController ManualController;

    public MessageWindow MessageWindow;

    /// <summary>
    /// badge[0] marks waiting events, badge[1] fragments not yet bought, badge[2] a stage past
    /// frontStage.
    /// </summary>
    public GameObject[] badge;

    public Button[] homeButtons;

    public GameObject chatArea;
    
    public TextMeshProUGUI homeTitle;
    public TextMeshProUGUI homeDetail;

    HomeMenu currentMenu;

    string[] detailString = {
        "行動を選択してください",
        "できることなどの説明書です",
        "スコア消費で進行のヒントを得ます",
        "記録を思い返します",
        "進行に必要な『データ』を収集します",
        "気になる言葉についての資料です",
    };

    void Start()
    {
        GameController = FindFirstObjectByType<GameController>();

        GameTemp.duggerName = DuggerMode.Deete;
        MusicSetting.PlayMusic(BGMName.ホームメニュー);

        SetSelectStage();
        // SetAnalyze must run before the badge check below, which reads listObjScripts.
        AnalyzeHome.SetAnalyze();
        RecollectionHome.SetRecollection();
        TipsHome.SetTips();

        SetHomeButton();

        // The analysis badge shows whenever the listed fragments outnumber, or otherwise differ
        // from, the gotten ones.
        if (AnalyzeHome.listObjScripts.Length != GameFlags.curFlag().gottenFlag.Count) badge[1].SetActive(true);
        // The stage badge shows when frontStage is more than one behind FlagRouter.FrontStage().
        if (GameFlags.curFlag().frontStage < FlagRouter.FrontStage() - 1) badge[2].SetActive(true);

        SetBadge();

        AnalyzeHome.SetScoreText();

        // The chat area shows only after おしゃべりの符丁 has been seen and before あるいは示唆 has been seen.
        chatArea.SetActive(GameController.isSceneKnown(EventName.対話_おしゃべりの符丁) && !GameController.isSceneKnown(EventName.対話_あるいは示唆));

        GameController.SaveMethod();
    }

    public void MenuOpen(int open)
    {
        for(int i = 0; i < menuBases.Length; i++)
        {
            if(i == open)
            {
                // Stage selection refreshes its buttons and clears its badge, analysis clears its
                // badge, and the front menu re-checks both.
                if (open == (int)HomeMenu.スカウト) {SelectInit(); badge[2].SetActive(false); }
                else if(open == (int)HomeMenu.かいせき) badge[1].SetActive(false);
                else if(open == (int)HomeMenu.フロント)
                {
                    if (AnalyzeHome.listObjScripts.Length != GameFlags.curFlag().gottenFlag.Count) badge[1].SetActive(true);
                    if (GameFlags.curFlag().frontStage < FlagRouter.FrontStage() - 1) badge[2].SetActive(true);
                }
                currentMenu = (HomeMenu)open;
                menuBases[i].SetActive(true);
            }
            else menuBases[i].SetActive(false);
        }
        var menu = (HomeMenu)open;
        homeTitle.gameObject.SetActive(true);
        // The title is the enum member's name, so renaming a HomeMenu member changes the text
        // shown.
        homeTitle.text = menu.ToString();
        homeDetail.text = detailString[open];
    }

    private void SelectInit()
    {
        // Stage 10's button (index 9) is shown only when stage 10 meets all three conditions, and
        // the scroll range grows from 9 to 10 pages to match.
        bool stage10Open = FlagRouter.StageActivater(10) == Terms.NextEvent && FlagRouter.EventPassed(10) && FlagRouter.NoEvent(10);
        selectStageBtns[9].gameObject.SetActive(stage10Open);
        
        if (stage10Open) SnapScrollView.MaxPage = 10;
        else SnapScrollView.MaxPage = 9;

        int playableCount = 0;
        for (int i = 0; i < selectStageBtns.Length; i++)
        {
            // Stage numbers are 1-based, so button i belongs to stage i + 1.
            bool activate = FlagRouter.StageActivater(i + 1) == Terms.NextEvent
                && FlagRouter.EventPassed(i + 1)
                && FlagRouter.NoEvent(i + 1);
            selectStageBtns[i].interactable = activate;

            if (activate) playableCount++;
        }
        // The scroll moves to slot playableCount - 1, so 3 playable stages land on slot 2;
        // ScrollAnchor then shows that page's stage.
        SnapScrollView.SetSlot(playableCount - 1, false);
        ScrollAnchor();
    }

    public void ReturnButton()
    {
        // Return backs out one layer. From the front it goes to the title scene, and from the
        // manual submenu back to the manual menu. In analysis it closes an open message, then
        // steps from file view to detail and from detail to the list. In tips it closes a message
        // or the tip detail. Anything else returns to the front.
        if (currentMenu == HomeMenu.フロント) FadeManager.FadeName("Title");
        else if (currentMenu == HomeMenu.とりせつ && ManualController.menu[1].activeSelf) ManualController.OnMenu();
        else if (currentMenu == HomeMenu.かいせき && AnalyzeHome.openDetail != 0)
        {
            if (MessageWindow.messageOn) MessageWindow.ActivateMessage(false);
            else if (AnalyzeHome.openDetail == 2) AnalyzeHome.BackDetail();
            else AnalyzeHome.AnalyseMenuSet(0);
        }
        else if (currentMenu == HomeMenu.メモ && TipsHome.openDetail != 0)
        {
            if (MessageWindow.messageOn) MessageWindow.ActivateMessage(false);
            else TipsHome.TipsActivate(false);
        }
        else
        {
            SetBadge();
            MenuOpen((int)HomeMenu.フロント);
        }
    }


    void SetBadge()
    {
        // badge[0] is on exactly when events are waiting.
        if(GameFlags.curFlag().waitEvent.Count == 0)
        {
            badge[0].SetActive(false);
            return;
        }
        badge[0].SetActive(true);
    }


    void SetHomeButton()
    {
        // While 突入_オンプ waits, every home button except the first is locked and the install
        // progress plays; its FirstAct buttons lead to the event or back to the front.
        if (GameFlags.curFlag().waitEvent.Contains(EventName.突入_オンプ))
        {
            for (int i = 1; i < homeButtons.Length; i++)
                homeButtons[i].interactable = false;

            MessageWindow.ActivateMessage(true);
            MessageWindow.SetProgress("Deete+をインストールしています…", "ＣＯＭＰＬＥＴＥ！\nDeete+がインストールされました！");
        }
        else
        {
            // The replay flag is cleared once used, so later returns open the front menu.
            if (GameTemp.replay)
            {
                GameTemp.replay = false;
                MenuOpen((int)HomeMenu.リプレイ);
            }
            else MenuOpen((int)HomeMenu.フロント);
        }
    }

    void SetSelectStage()
    {
        ScrollAnchor();
    }

    public void ScrollAnchor()
    {

        void SetStatus(bool terms, string title, TextMeshProUGUI txt)
        {
            if (terms) txt.text = title + "：ＯＫ";
            else txt.text = title + "：<color=#FF006F>ＮＧ</color>";
        }

        // Pages are 0-based, so page 0 shows stage 1.
        int stage = SnapScrollView.page + 1;
        
        selectPoint[0].text = "アンカー" + GameBase.StageInfo[stage].stageOrder.ToString("00")
            + ":" + GameBase.StageInfo[stage].stageName;

        selectPoint[1].text = "かつどうげんかい：" + GameBase.StageInfo[stage].turnLimit.ToString("00");

        // The アンカー row is OK for NextEvent or Analyze, and the かいせき row for NextEvent or Anchor.
        SetStatus(FlagRouter.StageActivater(stage) == Terms.NextEvent || FlagRouter.StageActivater(stage) == Terms.Analyze,
            "アンカー", selectPoint[2]);

        SetStatus(FlagRouter.StageActivater(stage) == Terms.NextEvent || FlagRouter.StageActivater(stage) == Terms.Anchor,
            "かいせき", selectPoint[3]);

        SetStatus(FlagRouter.EventPassed(stage) && FlagRouter.NoEvent(stage),
            "イベント", selectPoint[4]);

        selectPoint[5].text = "ターンきろく：" + GameFlags.sideFlags.topTurn[stage].ToString("0");
        selectPoint[6].text = "スコアきろく：" + GameFlags.sideFlags.topScore[stage].ToString("0");

    }

    public void GoStage(int stageNum)
    {
        GameFlags.curFlag().stageNum = stageNum;
        // A stage with an unseen kick-off event queues that event and goes to it instead of
        // loading the stage scene.
        var kickOff = GameBase.StageInfo[stageNum].kickOff;
        if (kickOff != null && !GameController.isSceneKnown(kickOff.eventName))
        {
            GameController.WaitEventList(kickOff.eventName);
            GoEvent();
        }
        else FadeManager.FadeName("Stage");
    }

    public void GoEvent()
    {
        // With no waiting events, 信頼の待ち seen, and neither おしゃべりの符丁 nor あるいは示唆 seen, おしゃべりの符丁 is
        // queued and the method calls itself to re-check.
        if(GameFlags.curFlag().waitEvent.Count == 0 && GameController.isSceneKnown(EventName.対話_信頼の待ち) && !GameController.isSceneKnown(EventName.対話_おしゃべりの符丁))
        {
            if (!GameController.isSceneKnown(EventName.対話_あるいは示唆))
            {
                GameController.WaitEventList(EventName.対話_おしゃべりの符丁);
                GoEvent();
            }
            else
            {
                if (GameFlags.curFlag().waitEvent.Count != 0) GameController.GoEvent();
            }
        }
        else
        {
            if (GameFlags.curFlag().waitEvent.Count != 0) GameController.GoEvent();
        }
    }

    public void GoChat()
    {
        FadeManager.FadeName("Chat");
    }
}
