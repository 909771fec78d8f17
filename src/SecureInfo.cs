/*
 * Holds data for one secure: messages, colors, sprite sets, sounds, hit points and prefab.
 * BlockCommon reads its onBlock and noiseBlock sprites.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create SecureInfo")]
public class SecureInfo : ScriptableObject
{
    public string codeName;
    public string[] messages;
    public Color ZeroColor;
    public Color OneColor;
    public Color BGColor;
    public BlockInfo[] onBlock;
    public BlockInfo[] noiseBlock;
    public AudioClip[] actSE;
    public int hp;
    public GameObject securePrefab;
}
