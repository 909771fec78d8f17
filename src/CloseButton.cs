/*
 * Plays a sound effect on the root object's AudioSource, then destroys this object.
 */
using UnityEngine;

public class CloseButton : MonoBehaviour
{
    public void CloseBalloon()
    {
        transform.root.GetComponent<AudioSource>().PlayOneShot(
            GameBase.IroiroEvent.SE[0]
        );
        Destroy(gameObject);
    }
}
