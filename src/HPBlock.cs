/*
 * Ties a block to one HP panel of the SecureActor. Start places the panel over the block, and
 * HPCrack spends one HP, unregisters the panel and block, and ends the secure with a random
 * message when HP reaches zero.
 */
using UnityEngine;

public class HPBlock : MonoBehaviour
{
    public SecureActor SecureActor;

    public GameObject hpPanel;
    public Animator hpAnimator;

    void Start()
    {
        // Converts the block's world position into the panel parent's local space, keeping z at 0.
        Vector3 p = hpPanel.transform.parent.InverseTransformPoint(this.transform.position);
        hpPanel.transform.localPosition = new Vector3(p.x, p.y, 0);
    }

    public void HPCrack()
    {
        // hpPanel is set to null once its Destroy is queued, so a second crack (e.g. from OnDestroy)
        // costs no HP.
        if (hpPanel != null)
        {
            SecureActor.currentHP -= 1;
            hpAnimator.SetTrigger("BreakTrigger");
            SecureActor.panels.Remove(hpPanel);
            SecureActor.onBlocks.Remove(this.GetComponent<BlockSetting>());
            Destroy(hpPanel, 0.5f);
            hpPanel = null;

            if (SecureActor.currentHP == 0)
            {
                // The closing text is the secure's codeName plus one message chosen at random from
                // its list.
                string s = SecureActor.currentSecure.codeName + ":\n" + SecureActor.currentSecure.messages[UnityEngine.Random.Range(0, SecureActor.currentSecure.messages.Length)];
                SecureActor.RemoveSetting(s, true);
            }
        }
    }
}
