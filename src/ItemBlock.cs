/*
 * Collects a debris item when an item block is dug. The block counts a turn, passes its itemNum to
 * ItemController, shows GET with particle and sound, and is destroyed 0.2 s later.
 */
using DG.Tweening;
using UnityEngine;

public class ItemBlock : MonoBehaviour
{
    public BlockSetting BlockSetting;
    public BlockCommon BlockCommon;

    /// <summary>
    /// Tag for the delayed destroy, so OnDestroy can kill it.
    /// </summary>
    string ID = "itemBlock";

    public AudioClip gotten;

    void OnDestroy()
    {
        GameController.TweenKiller(ID);
    }

    /// <summary>
    /// 破片アイテム取得
    /// </summary>
    public void GetFlagmentItem()
    {
        // With 14 or more items already held, the tap does nothing and no turn is counted.
        if (BlockSetting.StageController.UIHub.ItemParent.childCount < 14)
        {
            BlockSetting.StageController.UIHub.ConsoleLogger.OutputLog("Get " + BlockCommon.BlockAsset.itemNum.ToString() + " Debris.");
            BlockSetting.StageController.TurnCount(true, false);
            //破片取得
            BlockSetting.StageController.ItemController.GetFlagment(BlockCommon.BlockAsset.itemNum);

            //ポップアップ
            BlockCommon.PopMessage("GET!");
            //破片取得の粒子
            BlockSetting.GridController.ParticlePlay(this.gameObject.transform.position, BlockCommon.BlockAsset.blockColor);
            //取得音
            BlockSetting.StageController.PlaySE(gotten);

            DOVirtual.DelayedCall(0.2f, () => { BlockSetting.StageController.DestroyDelay(this.gameObject); }).SetId(ID);
        }
    }
}
