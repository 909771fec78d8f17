using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using RedBlueGames.Tools.TextTyper;
using ES3Types;

/// <summary>
/// ゲームのログをまとめるクラス
/// </summary>
[ES3Serializable]
[Serializable]
public class GameLogLine
{
    //１シナリオで獲得したフラグの記録
    //流れ
    //タイトルから弄り始めたタイミングで用意。
    //状況が起きると、現在のフラグクラスをここに記録
    //フラグクラスが改変済みでなければ記録しない
    public Dictionary<EventName, FlagClass> timeLine =new();
}
/// <summary>
/// スコアに関する記録
/// </summary>
[ES3Serializable]
[Serializable]
public class FlagClass
{
    //獲得時刻
    public int timeStamp = 0;
    //起こったイベント
    public bool[] stageFlags = null;
    //会話を始めたかが、キャラごとに記録
    public int[] stageTalkLv = null;
    //順番待ち状態のイベント
    public List<EventName> waitEvent;

    //欠片
    public List<FlagmentInfo> gottenFlag;
    //豆知識
    public List<TipsInfo> gottenTips;

    //前に出てるキャラ
    public int frontStage = 0;

    //遷移済み場所
    public int stageNum = 0;
    //フォーカスしている場所
    public int focusNum = 0;

    //経過ターン
    public int turnCount = 0;
    //総合の得点
    public int score = 0;
    //モードの記録。遷移記録と合わせて隠すために
    public DuggerMode mode;
    //ここまで捲れる記録。gottenFlagにあっても、ここを超えていれば見えない。表示はされない
    public int jzFlagment;
}
