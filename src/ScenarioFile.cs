/*
 * Declares serializable containers for episodes, dialogue lines, talk hooks, tap steps, block rows
 * and break codes; they carry data only, with no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using RedBlueGames.Tools.TextTyper;
using System;

[Serializable]
public class ScenarioFile
{//エピソード
    public SceneInfo[] episode;
}

[Serializable]
public class ChatData
{
    //会話の段階
    public int chatLv;

    //テキスト
    public TextMeshProUGUI chatText;

    //会話要素
    public List<TalkElements> chatElements = new List<TalkElements>();
}

[Serializable]
public class TalkElements
{
    //会話文
    public DialogueLine[] serifs;

    //声
    public AudioClip ownerVoice;

    //アイコン
    public Sprite ownerIcon;

    //名前
    public string ownerName;

    //完了後のAsk[質問形式]
    public string question;
}

[Serializable]
public class CommandElements
{
    //命令タグ
    public string commandTag;

    //命令説明
    public string commandDetail;
}

[Serializable]
public class ActElements
{
    //アクションタグ
    public string actTag;
    //アクション数値
    public int actInt;
    //アクション文章
    public string actString;
}

[Serializable]
public class TalkFiles
{
    public TextAsset[] fileSet;
}

[Serializable]
public class DialogueLine
{//会話テキスト

    //会話ポートレート
    public Sprite face;

    //会話テキスト
    public string serifText;
}


[Serializable]
public class LogObj
{//表示テキスト
    public GameObject logTextObj;//テキスト
    public TextMeshProUGUI logText;
    public TextTyper TextTyper;
}

/// <summary>
/// Links a hook number and a start and end value to a UnityEvent set in the Inspector.
/// </summary>
[Serializable]
public class StageTalkEvent
{
    //何番のフックか
    public int hookNum;

    //始点
    public int start;

    //終点
    public int end;

    //処理を実行
    public UnityEvent hookEvent;
}

[Serializable]
public class Taps
{
    public int orderNum;//順番
    public float wait;//ウェイト
    public int serifNum;
    public Vector3 windowPos;//表示座標
    public Vector3 windowSize;//ウィンドウサイズ
    public UnityEngine.UI.Image tapObj;//タップ
    public UnityEngine.UI.Button tapBtn;//実行ボタン
    public bool pass;//スキップ
}

[Serializable]
public class BlockClone
{//ブロックのクローン
  //ブロックのクローンの横リスト
  public GameObject[] cloneLine;
}

[Serializable]
public class BreakCode
{
    /// <summary>
    /// Each entry pairs an Alphabet value with a flag telling whether it is cleared.
    /// </summary>
    [Serializable]
    public class codeSet
    {
        public Alphabet codeNum;
        public bool codeCleared;
    }

    public codeSet[] sets;
}
