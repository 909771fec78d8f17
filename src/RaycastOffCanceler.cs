/*
 * Turns the image's raycast target back on whenever it has been switched off, checking every
 * physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastOffCanceler : MonoBehaviour
{
    public Image image;
    void FixedUpdate()
    {
        if (!image.raycastTarget)
        {
            image.raycastTarget = true;
        }
    }
}
