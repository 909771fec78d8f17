/*
 * Holds story data; EventStarter looks up each event's SceneInfo in routeN by name.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create TalkEvent")]
public class TalkEvent : ScriptableObject
{
    public SceneInfo[] routeN;
    public TextAsset[] chatN;
    public CharaFile[] charaFile;
    public Sprite[] still;

}
