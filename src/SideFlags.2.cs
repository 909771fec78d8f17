using System;
using System.Collections.Generic;
using RedBlueGames.Tools.TextTyper;
using ES3Types;

/// <summary>
/// ES3UserType_SideFlags saves these fields by name. A new field here needs a line there too, or it
/// is never saved.
/// </summary>
[ES3Serializable]
[Serializable]
public class SideFlags
{
    /// <summary>
    /// 以下ゲーム内で弄る数値
    /// </summary>
    //BGM。
    public float BGMVol;
    //SE
    public float SEVol;
    //会話文の速度
    public float glyphSpeed;    //0

    //画面比
    public int screenRatio = 0;//0

    //フラグ群
    //見たことあるイベントを記録。記録さえない場合でも、ストーリー的には無いはずだ

    public List<EventName> knownEvent;
    //ここから下は代入しない
    public bool testClear = false;
    public int[] topScore;
    public int[] topTurn;
}
