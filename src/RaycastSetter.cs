/*
 * While enabled, blocks raycasts on every cover image and, outside stage 0, turns off tap objects
 * through GameController. Disabling restores both.
 */
using UnityEngine;
using UnityEngine.UI;

public class RaycastSetter : MonoBehaviour
{
    public Image[] covers;
    private Button[] btns;

    void OnEnable()
    {
        SetRaycast(false);
        // On stage 0 the tap objects are left as they are in both directions.
        if (GameFlags.curFlag().stageNum != 0)
        {
            GameController.SetTapObject(false);
        }
    }

    void OnDisable()
    {
        SetRaycast(true);
        if (GameFlags.curFlag().stageNum != 0)
        {
            GameController.SetTapObject(true);
        }
    }
    public void SetRaycast(bool tf)
    {
        for (int i = 0; i < covers.Length; i++)
        {
            covers[i].raycastTarget = tf;
        }
    }
}
