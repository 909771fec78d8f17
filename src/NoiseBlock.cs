/*
 * Handles noise blocks. NoiseCrack charges turns and removes the block, while NoiseStart and
 * NoiseAnim set animator integers after delays tagged with BlockCommon.ID, so
 * BlockSetting.OnDestroy can cancel them.
 */
using DG.Tweening;
using UnityEngine;

public class NoiseBlock: MonoBehaviour
{
    public BlockCommon BlockCommon;
    public Noise noise;

    public void NoiseCrack()
    {
        BlockCommon.BlockSetting.StageController.PlaySE(BlockCommon.BlockSetting.crack[(int)BlockCommon.BlockSetting.startColor]);
        // Costs 2 × noise + 1 turns: a noise value of 3 adds 7.
        GameFlags.curFlag().turnCount += ((int)noise * 2) + 1;
        // Marked untouchable at once so the block cannot be dug during its 0.2 s destroy delay.
        BlockCommon.touchable = false;
        BlockCommon.PopMessage("NOISE");
        Destroy(this.gameObject, 0.2f);
    }

    public void NoiseStart(float time, int secNum, int noiseColor)
    {
        DOVirtual.DelayedCall(time, () => 
        {
            BlockCommon.Animator.gameObject.SetActive(true);
            BlockCommon.Animator.SetInteger("noiseInt", secNum);
            BlockCommon.Animator.SetInteger("noiseColorInt", noiseColor);
        }).SetId(BlockCommon.ID);
    }

    public void NoiseAnim(float time, AudioClip se = null)
    {
        DOVirtual.DelayedCall(time, () => 
        { 
          // The delay can outlive the block, so BlockCommon is checked before use.
          if (BlockCommon != null)
          {
            BlockCommon.Animator.SetInteger("noiseInt", 4);
            if (se != null)
            {
              BlockCommon.BlockSetting.StageController.PlaySE(se);
            }
          }
        }).SetId(BlockCommon.ID);
    }
}
