/*
 * Groups text assets into the attEvents, subEvents and mainEvents lists.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create SceneEvent")]
public class SceneEvent : ScriptableObject
{
    public TextAsset[] attEvents;
    public TextAsset[] subEvents;
    public TextAsset[] mainEvents;
}
