/*
 * Invokes an inspector-configured UnityEvent as soon as a pointer is pressed on this object,
 * without waiting for the pointer to be released.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ButtonAid : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// FormerlySerializedAs lets data saved under the old field name onClick keep its listeners.
    /// </summary>
    [FormerlySerializedAs("onClick")]
    [SerializeField]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    public void OnPointerDown(PointerEventData eventData)
    {
        m_OnClick.Invoke();
    }
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
        public ButtonClickedEvent()
        {
        }
    }
}
