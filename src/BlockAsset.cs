/*
 * Holds shared settings for one kind of block as an editor-created asset, including its damage
 * sprite sets.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "MyScriptable/Create BlockAsset")]
public class BlockAsset : ScriptableObject
{
    public BlockType colorNum;
    public int blockLifeTime;
    public Color blockColor;
    public Sprite blockMark;
    public BlockInfo[] sImage;
    public ItemType itemNum;

}
