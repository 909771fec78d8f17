/*
 * Holds one snapshot of game progress that Easy Save (ES3) can serialise. The copy constructor
 * builds new arrays and lists, so adding to or removing from the copy's collections leaves the
 * source unchanged.
 */
using UnityEngine;
using System;
using ES3Types;

[ES3Serializable]
[Serializable]
public class FlagClass
{
    public int timeStamp;
    public bool[] stageFlags;
    public int[] stageTalkLv;

    //使用済みのイベントがリストに登録される
    public System.Collections.Generic.List<EventName> waitEvent;
    //取得したフラグメント(ステージでの取得分、イベントでの取得分)
    public System.Collections.Generic.List<FlagmentInfo> gottenFlag;
    //取得したTips
    public System.Collections.Generic.List<TipsInfo> gottenTips;

    //段階数
    public int frontStage;
    //遷移位置
    public int stageNum;
    //フォーカスの位置
    public int focusNum;
    //手数
    public int turnCount;
    //スコア
    public int score;
    //モード
    public DuggerMode mode;

    //謎めいた鍵
    public int jzFlagment;

    public FlagClass()
    {
        timeStamp = 0;
        stageFlags = new bool[]{true, true, true, false, false, false, false, false, false, false, false};
        stageTalkLv = new int[11];
        waitEvent = new System.Collections.Generic.List<EventName>();
        gottenFlag = new System.Collections.Generic.List<FlagmentInfo>();
        gottenTips = new System.Collections.Generic.List<TipsInfo>();

        frontStage = -1;
        stageNum = 0;
        focusNum = 0;
        turnCount = 0;
        score = 0;

        mode = DuggerMode.Deete;

        jzFlagment = 0;
    }

    public FlagClass(FlagClass source)
    {
        timeStamp = source.timeStamp;
        // The copy starts from the same 11-entry defaults and then copies the source over them. A
        // shorter source array leaves its tail at the default values, and a longer one makes
        // Array.Copy throw.
        stageFlags = new bool[]{true, true, true, false, false, false, false, false, false, false, false};
        stageTalkLv = new int[11];
        //クローンの配列をstageFlags配列へクローンの配列の長さの分コピーする
        Array.Copy(source.stageFlags, stageFlags, source.stageFlags.Length);
        Array.Copy(source.stageTalkLv, stageTalkLv, source.stageTalkLv.Length);
        // The new lists hold the same elements as the source lists; only list membership is
        // independent.
        waitEvent = new System.Collections.Generic.List<EventName>(source.waitEvent);
        gottenFlag = new System.Collections.Generic.List<FlagmentInfo>(source.gottenFlag);
        gottenTips = new System.Collections.Generic.List<TipsInfo>(source.gottenTips);

        frontStage = source.frontStage;
        stageNum = source.stageNum;
        focusNum = source.focusNum;
        turnCount = source.turnCount;
        score = source.score;

        mode = source.mode;

        jzFlagment = source.jzFlagment;
    }
}
