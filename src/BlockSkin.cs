/*
 * Holds a per-stage block skin: crack sounds plus normal and noise block sprite sets.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create BlockSkin")]
public class BlockSkin : ScriptableObject
{
    public AudioClip[] crackSE;
    public BlockInfo[] blockImage;
    public BlockInfo[] noiseBlock;

}
