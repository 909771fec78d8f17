/*
 * Holds settings and records kept apart from progress snapshots: mixer volume levels, text speed,
 * screen setting, known events, and best scores and turns in 11 slots.
 */
using System.Collections.Generic;
using System;
using ES3Types;

[ES3Serializable]
[Serializable]
public class SideFlags
{
    //テストクリアを確認する
    public bool testClear = false;

    //音量
    public float BGMVol = -3.219f;
    public float SEVol = -3.219f;

    //グリフの速度
    public float glyphSpeed = 0.02f;

    //スクリーンの位置を設定
    public int screenRatio = 1;

    //知っているイベント
    public List<EventName> knownEvent = new List<EventName>();

    public int[] topScore = new int[11];
    public int[] topTurn = new int[11];
}
