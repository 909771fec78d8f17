/*
 * Holds an asset pairing a flagment's name with a number and an icon.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create FlagmentItem")]
public class FlagmentItem : ScriptableObject
{
    public string flagmentName;
    public int flagmentNum;
    public Sprite flagmentIcon;
}
