/*
 * Holds data for one flagment: name, caption, type, cost, three images, body text and two linked
 * scenes.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create FlagmentInfo")]
public class FlagmentInfo : ScriptableObject
{
    public string flagName;
    [TextArea(10, 16)]
    public string flagCaption;
    public FlagType flagType;
    public int flagCost;
    public Sprite flagIcon;
    public Sprite flagSumb;
    public Sprite flagImage;
    [TextArea(10, 16)]
    public string flagText;
    public SceneInfo openInfo;
    public SceneInfo addInfo;
}
