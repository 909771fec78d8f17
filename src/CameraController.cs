/*
 * Keeps an orthographic camera's size fitted to the screen's height-to-width ratio. It checks the
 * ratio every physics step and recomputes the size only when the ratio differs from the last one
 * seen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]

public class CameraController : MonoBehaviour
{
    public Camera mCamera;
    public Physics2DRaycaster physics2D;
    Vector2 baseSize = new Vector2(270f, 480f);
    float oldAspect;
    float pixelPerUnit = 64;

    void FixedUpdate()
    {
        SetCameraSize();
    }

    private void SetCameraSize()
    {
        float aspect = (float)Screen.height / Screen.width;
        if (Mathf.Approximately(oldAspect, aspect))
        {
            return;
        }
        oldAspect = aspect;

        float baseAspect = baseSize.y / baseSize.x;


        float baseRelativeSize = baseSize.y / pixelPerUnit;

        // The base ratio is 480/270 ≈ 1.78. A screen less tall than that, such as 3:4 (ratio
        // 1.33), keeps size 7.5 (480/64). A taller screen scales the size so the visible width
        // stays fixed: ratio 2.17 gives 7.5 × 2.17/1.78 ≈ 9.14.
        if (baseAspect > oldAspect)
        {
            mCamera.orthographicSize = baseRelativeSize;
        }
        else
        {
            float cameraRelativeWidth = oldAspect / baseAspect;
            mCamera.orthographicSize = baseRelativeSize * cameraRelativeWidth;
        }
    }
}
