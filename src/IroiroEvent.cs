/*
 * Bundles shared resources. BlockCommon picks Skins by stage number and Secures by onSecure minus
 * one, and SoundPlayer picks SE by index.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create IroiroEvent")]
public class IroiroEvent : ScriptableObject
{
    public GameObject FadeObj;
    public GameObject balloonObj;
    public BlockSkin[] Skins;
    public MusicData[] Musics;
    public SecureInfo[] Secures;
    public FlagmentInfo[] Flags;
    public TipsInfo[] Tips;
    public AudioClip[] SE;
    
}
