/*
 * Inspector data: crack sprites for a block, and a BGM name paired with its audio clip.
 */
using UnityEngine;
using System;
using RedBlueGames.Tools.TextTyper;

[Serializable]
public class BlockInfo
{
  //ひびを入れる
  public Sprite[] damageImage;
}

[Serializable]
public class MusicData
{
  public BGMName musicTitle;//題名
  public AudioClip MusicFile;//音源
}
