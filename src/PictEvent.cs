/*
 * Holds a still-image base prefab and its pictures.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "MyScriptable/Create PictEvent")]
public class PictEvent : ScriptableObject
{
    public GameObject StilBase;
    public Sprite[] Pictures;
}
