/*
 * Holds a tip entry: id, display name, image and text.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create TipsInfo")]
public class TipsInfo : ScriptableObject
{
    public Tips tipsName;
    public string dispName;
    public Sprite tipsImage;
    [TextArea(5,8)]
    public string tipsText;
}
