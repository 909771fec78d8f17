/*
 * Stores a FlagClass snapshot for each EventName for redoing; the copy constructor shares the
 * source's dictionary instead of copying it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ES3Types;

[ES3Serializable]
[Serializable]
public class GameLogLine
{ //やり直しログの保存

    //イベント名とFlagClassの集合
    public Dictionary<EventName, FlagClass> timeLine;

    //初期化
    public GameLogLine()
    {
        timeLine = new Dictionary<EventName, FlagClass>();
    }

    //初期化(コピー)
    public GameLogLine(GameLogLine source)
    {
        timeLine = source.timeLine;
    }
}
