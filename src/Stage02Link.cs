/*
 * Gives stage 2 its link gimmick. Every Block-category block in the first grid gets a tap
 * listener. Each tap picks one random block that has no LinkBlock yet and attaches one, giving it
 * a new link panel and the stage controller. Once all blocks are linked, taps add nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using System.Linq;

public class Stage02Link : MonoBehaviour
{
    public UIHub UIHub;

    void Start()
    {
        LinkSet(UIHub.GridControllers[0]);
    }

    public void LinkSet(GridController grid)
    {
        // Only blocks present when LinkSet runs get the listener. The candidates are looked up
        // again on each tap, so blocks that have left the grid are not chosen.
        var blocks = grid.gameObject.GetComponentsInChildren<BlockSetting>().Where(o => o.BlockCommon.BlockCategory == BlockCategory.Block
        && o != null)
            .ToArray();
        foreach (var block in blocks)
        {
            block.TapBlock.AddListener(() => { LinkSetSeed(grid);});
        }
    }

    private void LinkSetSeed(GridController grid)
    {
        var blocks = grid.gameObject.GetComponentsInChildren<BlockSetting>().Where(o => o.BlockCommon.BlockCategory == BlockCategory.Block
        && o != null)
            .ToArray();
        if (blocks.Any(o => o.gameObject.GetComponent<LinkBlock>() == null))
        {
            var unlinkedBlocks = blocks.Where(o => o.gameObject.GetComponent<LinkBlock>() == null).ToArray();
            // Integer Random.Range excludes its upper bound, so any of the unlinked blocks can be
            // picked.
            var block = unlinkedBlocks[Random.Range(0, unlinkedBlocks.Length)];
            var link = block.gameObject.AddComponent<LinkBlock>();
            link.linkPanel = Instantiate(UIHub.GimmickSetter.linkPanel, UIHub.gimmickParent);
            link.blockSetting = block;
            link.StageController = UIHub.StageController;
        }
    }
}
