/*
 * Sets the EventSystem's current selection to this object, or clears it, for UI events to call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSelect : MonoBehaviour
{
    public void Select()
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void DeSelect()
    {
        EventSystem.current.SetSelectedGameObject(null);
    }
}
