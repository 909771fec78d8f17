/*
 * Lets a block shift the focused grid layer when tapped. Start puts linkPanel over the block and
 * subscribes to BlockSetting's TapBlock and DisableBlock. LinkLayer then fires once, and disabling
 * the block removes the link.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class LinkBlock : MonoBehaviour
{
    public StageController StageController;

    public GameObject linkPanel;
    public BlockSetting blockSetting;
    // Start is called before the first frame update
    void Start()
    {
        Vector3 p = linkPanel.transform.parent.InverseTransformPoint(this.transform.position);
        linkPanel.transform.localPosition = new Vector3(p.x, p.y, 0);
        blockSetting.TapBlock.AddListener(LinkLayer);
        blockSetting.DisableBlock.AddListener(CancelLink);
    }

    /// <summary>
    /// レイヤーをずらす
    /// </summary>
    public void LinkLayer()
    {
        // Example: focusNum 1, startColor cast to 2, four grids gives (1 + 1 + 2) % 4 = 0. The
        // modulo keeps the target in range.
        StageController.GridMove((GameFlags.curFlag().focusNum + 1 + (int)blockSetting.startColor) % StageController.UIHub.GridControllers.Length);
        Destroy(linkPanel);
        blockSetting.TapBlock.RemoveListener(LinkLayer);
    }

    public void CancelLink()
    {
        Destroy(linkPanel);
        blockSetting.TapBlock.RemoveListener(LinkLayer);
        // Removes only this component. The block stays.
        Destroy(this);
    }
}
