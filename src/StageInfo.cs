/*
 * Holds settings for one stage. FlagRouter checks its passed scenes and necessary flagments when
 * deciding which stages open, and EyeCatchSetter shows its eye-catch picture and text.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create StageInfo")]
public class StageInfo : ScriptableObject
{
    public int stageOrder;
    public string stageName;
    public int turnLimit;
    public string stageDetail;
    public int scoreGoal;
    public AudioClip[] stageMusic;
    public TalkFiles stageTalk;
    public StageTalkEvent[] stageTalkEvent;
    public SceneInfo kickOff;
    public SceneInfo firstEvent;
    public SceneInfo[] passed;
    public FlagmentInfo[] necessary;
    public GameObject[] Tiles;
    public GameObject[] jammerPrefab;
    public Sprite eyeCatchPict;
    [TextArea(10, 16)]
    public string eyeCatchText;
}
