/*
 * Holds character data: name, display name, voice clip, face sprites and icon.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create CharaFile")]
public class CharaFile : ScriptableObject
{
    public CharaName charaName;
    public string displayName;
    public AudioClip voice;
    public Sprite[] face;
    public Sprite icon;
}
