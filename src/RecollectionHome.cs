using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SnapScroll;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RecollectionHome : MonoBehaviour
{
    public HomeController HomeController;
    [SerializeField]
    public RectTransform recParent;
    [SerializeField]
    public GameObject[] commitPrefabs;
    [SerializeField]
    public SnapScrollView recSnapScroll;
    List<RecollectionObj> recObjList = new List<RecollectionObj>();
    [SerializeField]
    public GameObject currentPrefab;
    RectTransform currentClone;
    public TextMeshProUGUI detailText;
    public TextMeshProUGUI headerText;
    public int curPos;
    List<EventName> lineEvents = new List<EventName>();

    public void CutBranch()
    {
        // With only one line there is nothing to cut.
        if (GameFlags.flags.Count < 2)
        {
            return;
        }
        var cur = new GameLogLine(GameFlags.flags[GameFlags.curLine]);
        // The timeline is rebuilt as a new dictionary, so the kept line no longer shares its
        // timeline dictionary with the discarded one.
        cur.timeLine = cur.timeLine.ToDictionary(entry => entry.Key, entry => entry.Value);
        GameFlags.flags.Clear();
        GameFlags.curLine = 0;
        GameFlags.flags.Add(0, cur);
        FadeManager.FadeName("Home");
    }

    /// <summary>
    /// 今まで見たシーンをフッターに表示する
    /// </summary>
    public void SetRecollection()
    {
        recObjList.Clear();
        // Events are ordered by timeStamp, the order in which AddScene recorded them, and Awake
        // and earlier events are left out.
        foreach (var kv in GameFlags.flags[GameFlags.curLine].timeLine.OrderBy(x => x.Value.timeStamp))
        {
            if (kv.Key > EventName.Awake)
            {
                lineEvents.Add(kv.Key);
            }
        }
        // One page for each event on this line plus one for each other line. For example, 3 lines
        // and 4 events give MaxPage 6, and commits are numbered from 6 downward.
        int currentCommit = GameFlags.flags.Count - 1 + lineEvents.Count;
        recSnapScroll.MaxPage = currentCommit;
        var lineHasCommit = new bool[GameFlags.flags.Count];
        // Walks from the newest event back to the oldest, so the commit numbers fall as the events
        // get older.
        for (int i = lineEvents.Count - 1; i >= 0; i--)
        {
            var keyEvent = lineEvents[i];
            for (int j = 0; j < GameFlags.flags.Count; j++)
            {
                if (GameFlags.flags[j].timeLine.ContainsKey(keyEvent))
                {
                    GameObject commitObj;
                    if (j == GameFlags.curLine)
                    {
                        commitObj = Instantiate(commitPrefabs[1], recParent);
                        AddCommit();
                    }
                    else
                    {
                        // An other line only gets a commit at the newest event it shares with the
                        // current line; its older shared events are skipped.
                        if (lineHasCommit[j])
                        {
                            continue;
                        }
                        commitObj = Instantiate(commitPrefabs[2], recParent);
                        AddCommit();
                        lineHasCommit[j] = true;
                    }

                    // Called straight away in both branches, so it sees the current j, keyEvent
                    // and commitObj.
                    void AddCommit()
                    {
                        RecollectionObj tempScript = commitObj.AddComponent<RecollectionObj>();
                        tempScript.lineNum = j;
                        tempScript.RecollectionHome = this;
                        tempScript.eveName = keyEvent;
                        tempScript.commitNum = currentCommit;
                        tempScript.btn = tempScript.GetComponentInChildren<Button>();
                        recObjList.Add(tempScript);
                        currentCommit--;
                        // Commits made for the newest event are selected without a sound; the last
                        // one made sets the detail shown first.
                        if (i == lineEvents.Count - 1)
                        {
                            tempScript.SetCommitBtn(false);
                        }
                    }
                }
            }
        }

        curPos = recSnapScroll.MaxPage;
        // The end marker prefab is added after all commits, so it becomes the last child of
        // recParent.
        Instantiate(commitPrefabs[0], recParent);
        headerText.text = GameFlags.curLine.ToString("0");
    }

    public void OrderCurrent(int dir)
    {
        int nextNum;
        // Wraps around at both ends: with MaxPage 5, stepping up from 5 gives 1, and stepping down
        // from 1 gives 5.
        if (dir == -1 && curPos == 1)
        nextNum = recSnapScroll.MaxPage;
        else if (dir == 1 && curPos == recSnapScroll.MaxPage)
        nextNum = 1;
        else
        nextNum = curPos + dir;
        // First throws if no commit carries the target number.
        recObjList.First(obj => obj.commitNum == nextNum).SetCommitBtn();
    }

    EventName toEvent;
    int nextLine;
    public void Setcurrent(int commitNum, Transform parent, int timelineNum, EventName eveName)
    {
        toEvent = eveName;
        nextLine = timelineNum;
        // A commit on the current line shows its own event and score, and the newest event gets
        // the first label. A commit on another line always shows that line's newest event after
        // Awake, not the event it was attached at.
        if (nextLine == GameFlags.curLine)
        {
            var eventFlag = GameFlags.flags[nextLine].timeLine[toEvent];
            if (toEvent == lineEvents.Last())
            {
                detailText.text = "基準点" + nextLine.ToString("0") + "：" + eveName.ToString().Replace("_", "/") + "\nスコア：" + eventFlag.score.ToString("0");
            }
            else
            {
                detailText.text = "座標" + nextLine.ToString("0") + "：" + eveName.ToString().Replace("_", "/") + "\nスコア：" + eventFlag.score.ToString("0");
            }
        }
        else
        {
            List<EventName> otherLineEvents = new List<EventName>();
            foreach (var kv in GameFlags.flags[nextLine].timeLine.OrderBy(x => x.Value.timeStamp))
            {
                if (kv.Key > EventName.Awake)
                {
                    otherLineEvents.Add(kv.Key);
                }
            }
            detailText.text = "接点" + nextLine.ToString("0") + "：" + otherLineEvents.Last().ToString().Replace("_", "/") + "\nスコア：" + GameFlags.flags[nextLine].timeLine[otherLineEvents.Last()].score.ToString("0");
        }

        if (currentClone == null)
        currentClone = Instantiate(currentPrefab, parent).GetComponent<RectTransform>();
        currentClone.SetParent(parent);
        currentClone.anchoredPosition = new Vector2(16, 20);

        // Slots count from the top: with MaxPage 6, commit 6 is slot 0 and commit 1 is slot 5.
        recSnapScroll.SetSlot(recSnapScroll.MaxPage - commitNum, false);
        curPos = commitNum;
    }

    public void GoReplay()
    {
        //下限：choiceAlt　上限：curLine
        if (toEvent < EventName.choice_Alt || nextLine != GameFlags.curLine)
        {
            detailText.text = "この座標は閲覧できません";
            return;
        }
        GameTemp.recName = toEvent;
        GameTemp.replay = true;
        FadeManager.FadeName("Call");
    }

    public void GoReset()
    {
        if (nextLine != GameFlags.curLine)
        {
            // Switching to another line only moves curLine and frontLine; no history is copied or
            // removed.
            GameFlags.curLine = nextLine;
            GameFlags.frontLine = GameFlags.flags[GameFlags.curLine].timeLine.Last().Key;
            FadeManager.FadeName("Home");
        }
        else
        {
            // The current event, or a later one, cannot be used as a fork point.
            if (toEvent >= GameFlags.frontLine)
            {
                detailText.text = "現在地です";
                return;
            }
            if (lockedReturn(toEvent))
            {
                detailText.text = "この座標には戻れません";
                return;
            }
            // Looks up the route entry just before the target; First throws if routeN has none.
            var prevRoute = GameBase.TalkEvent.routeN.First(x => x.eventName == toEvent - 1);
            //行けないシーンなら -> 停止
            if (prevRoute.moveType == MoveType.Stage)
            {
                detailText.text = "この座標には戻れません";
                return;
            }
            // The new line's key is the current count. This stays unique while the keys are 0
            // through Count-1, which CutBranch keeps true by renumbering to 0.
            int newkey = GameFlags.flags.Count;
            GameFlags.flags.Add(newkey, newLine(toEvent));
            GameFlags.curLine = newkey;
            // frontLine points at the event before the target. That event must still be in the
            // forked timeline for curFlag() to work.
            GameFlags.frontLine = toEvent - 1;
            // If the earlier route still has an event that was never reached, it is queued and the
            // game moves to the scene named by that route's move type.
            if (prevRoute.nextEvent != EventName.None && !GameController.isSceneKnown(prevRoute.nextEvent))
            {
                GameController.WaitEventList(prevRoute.nextEvent);
                FadeManager.FadeName(prevRoute.moveType.ToString());
                return;
            }
            FadeManager.FadeName("Home");
        }
    }

    GameLogLine newLine(EventName eve)
    {
        // The fork is built from a copy, so removing events below leaves the source line
        // unchanged.
        GameLogLine forkedLine = new GameLogLine(GameFlags.flags[GameFlags.curLine]);

        // A new dictionary is needed here; removing from a shared one would also cut events from
        // the original line.
        forkedLine.timeLine = forkedLine.timeLine.ToDictionary(entry => entry.Key, entry => entry.Value);
        // Removes keys from the timeline's latest event down to the target event, which drops the
        // target and every later event by enum value.
        for (int i = (int)forkedLine.timeLine.Keys.Max(); i >= (int)eve; i--)
        {
            EventName key = (EventName)i;
            forkedLine.timeLine.Remove(key);
        }
        return forkedLine;
    }

    bool lockedReturn(EventName toEvent)
    {
        // Only events from ExecuteAlt to ExecuteCtl, both included, can be returned to.
        return toEvent < EventName.ExecuteAlt || EventName.ExecuteCtl < toEvent;
    }
}

public class RecollectionObj : MonoBehaviour
{
    public RecollectionHome RecollectionHome;
    [SerializeField]
    public int lineNum;
    public EventName eveName;
    [SerializeField]
    public int commitNum;
    [SerializeField]
    public Button btn;

    private void Start()
    {
        btn.onClick.AddListener(() => SetCommitBtn());
        // The label is given the event name, with underscores turned into slashes, unless the text
        // belongs to an object whose name contains current.
        if(GetComponentInChildren<TextMeshProUGUI>() != null && !GetComponentInChildren<TextMeshProUGUI>().gameObject.name.Contains("current"))
        {
            GetComponentInChildren<TextMeshProUGUI>().text = eveName.ToString("g").Replace("_", "/");
        }
    }

    public void SetCommitBtn(bool tf = true)
    {
        // Passing false selects the commit without playing the click sound.
        if (tf)
        RecollectionHome.HomeController.AudioSource.PlayOneShot(RecollectionHome.HomeController.se[0]);
        btn.Select();
        RecollectionHome.Setcurrent(commitNum, transform, lineNum, eveName);
    }
}
