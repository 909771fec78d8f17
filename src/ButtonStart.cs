/*
 * Gives this object's Selectable focus each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonStart : MonoBehaviour
{
    void OnEnable()
    {
        // 有効化された時
        GetComponent<Selectable>().Select();
    }
}
