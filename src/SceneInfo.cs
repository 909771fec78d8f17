/*
 * Holds settings for one story event. EventStarter finds it in TalkEvent.routeN by eventName and
 * queues its nextEvent.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create SceneInfo")]
public class SceneInfo : ScriptableObject
{
   public EventName eventName;
   public int nextStage;
   public MoveType moveType;
   public Route route;
   public EventName nextEvent;
   public BGMName bgm;
   public Vector3Int face;
   public bool isMonologue;
   public TextAsset detail;
   public bool dontReset;
}
