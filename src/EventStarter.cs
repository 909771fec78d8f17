/*
 * Runs one story event scene. Awake chooses the event and its SceneInfo. Start waits until some
 * caller passes the story coroutine to SetStory, then fades in, runs the story and moves to the
 * next scene. A skip request, seen in Update, ends the event early through the same EndEvent path.
 * The chosen event and the story coroutine are static, so every instance shares them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventStarter : MonoBehaviour
{
    public GameObject thx;
    public bool testMode;
    public EventName testEvent;

    public TipsHome TipsHome;

    static EventName eventName;
    /// <summary>
    /// Set by SetStory and cleared by EndEvent; StoryPlay starts the story only once this is
    /// non-null.
    /// </summary>
    public static IEnumerator Coroutine;
    public GameObject  skipPanel;

    public EventActionRouter EventActionRouter;
    void Awake()
    {
        SetEvent();
    }

    void Start()
    {
        TipsHome.SetTips();

        StartCoroutine(StoryPlay());
    }

    private void Update()
    {
        if (GameTemp.skip)
        {
            EndEvent();
        }
    }

    void SetEvent()
    {
        // A replay reads the recorded event, and it records, queues and saves nothing.
        if (GameTemp.replay)
        {
            eventName = GameTemp.recName;
            EventActionRouter.info = GameBase.TalkEvent.routeN.First(s => s.eventName == eventName);

            EventActionRouter.enabled = true;
            return;
        }

        if (testMode)
        {
            eventName = testEvent;
        }
        else
        {
            // Takes the first queued event off the list, so the queue must hold one when the scene
            // loads.
            eventName = GameFlags.curFlag().waitEvent.GetAndRemove(0);
        }

        GameController.AddScene(eventName);
        // First throws if routeN has no SceneInfo with this event name.
        EventActionRouter.info = GameBase.TalkEvent.routeN.First(s => s.eventName == eventName);

        EventActionRouter.enabled = true;

        if (EventActionRouter.info.nextEvent != EventName.NONE)
        {
            // The follow-up event is queued only if its scene isn't known yet, which keeps a known
            // event from being queued again.
            if (!GameController.isSceneKnown(EventActionRouter.info.nextEvent))
            {
                GameController.WaitEventList(EventActionRouter.info.nextEvent);
                FindFirstObjectByType<GameController>().SaveMethod();
            }
        }
        
        FindFirstObjectByType<GameController>().SaveMethod();
    }

    IEnumerator StoryPlay()
    {
        yield return new WaitUntil(eventSet);
        yield return new WaitForEndOfFrame();

        FadeManager.FadeIn2();
        // Yielding the IEnumerator runs the story as a nested coroutine, so EndEvent follows its
        // end.
        yield return Coroutine;

        EndEvent();
    }

    bool eventSet()
    {
        return Coroutine != null;
    }

    public static void SetStory(IEnumerator cr)
    {
        Coroutine = cr;
    }

    /// <summary>
    /// Clears skip first, or Update would call EndEvent again on every frame, and stops the story,
    /// or a skipped one would end the event again when it finishes.
    /// </summary>
    void EndEvent()
    {
        GameTemp.skip = false;
        StopAllCoroutines();
        
        Coroutine = null;

        MoveScene();
    }

    public void MoveScene()
    {
        // Replays always return to Home. Otherwise GameTemp.moveType decides: TestEnd shows thx,
        // Call starts the next queued event, and any other value loads the scene named after it.
        if (GameTemp.replay)
        {
            FadeManager.FadeName("Home");
        }
        else
        {
            if (GameTemp.moveType == MoveType.TestEnd)
            {
                thx.SetActive(true);
            }
            else if (GameTemp.moveType == MoveType.Call)
            {
                GameController.GoEvent();
            }
            else
            {
                FadeManager.FadeName(GameTemp.moveType.ToString());
            }
        }
    }

    public void SkipPanelAct(bool tf)
    {
        skipPanel.SetActive(tf);
    }

    /// <summary>
    /// The skip panel's confirm button: Update ends the event, and a talk in progress ends its wait.
    /// </summary>
    public void SkipEvent()
    {
        EventActionRouter.TalkController.skippable = true;
        GameTemp.skip = true;
    }

    public void EndTest()
    {
        // Marks the test as cleared before going back to the title.
        GameFlags.sideFlags.testClear = true;
        FadeManager.FadeName("Title");
    }
}
