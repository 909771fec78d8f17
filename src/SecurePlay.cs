/*
 * Coroutines for three grid effects that turn normal blocks into noise blocks and then hide them.
 * Each effect collects Block-category cells from SecureActor.onGrid and gives each one a
 * NoiseBlock with a start delay. It then plays a sound, runs the noise animation, swaps the sprite
 * when the grid has no viewer mode, and deactivates the block's animator object. All three clear
 * SecureActor.excuting as their last step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SecurePlay : MonoBehaviour
{
    public SecureActor SecureActor;
    public UIHub UIHub;

    //For Andrah
    private int andrah;

    /// <summary>
    /// Only Block-category cells change. The NoiseBlock is added once and linked to the block's
    /// BlockCommon; later calls only change its noise and restart it with the new delay.
    /// </summary>
    private void ChangeNoise(BlockSetting block, Noise n, float time)
    {
        if (block.BlockCommon.BlockCategory == BlockCategory.Block)
        {
            if (block.NoiseBlock == null)
            {
                block.NoiseBlock = block.gameObject.AddComponent<NoiseBlock>();
                block.NoiseBlock.BlockCommon = block.BlockCommon;
            }
            block.NoiseBlock.noise = n;
            block.NoiseBlock.NoiseStart(time, (int)SecureActor.secNum - 1, (int)n);
        }
    }

    private void NoiseSprite(BlockSetting block)
    {
        // The damage sprite is only swapped while the grid has no viewer mode, so other modes keep
        // their current sprite.
        if (SecureActor.onGrid.mode == ViewerMode.None)
        {
            // The damage image is chosen first by the noise type and then by the block's
            // startColor.
            block.BlockCommon.blockRenderer.sprite = SecureActor.currentSecure.noiseBlock[(int)block.NoiseBlock.noise].damageImage[(int)block.startColor];
        }
    }

    // コランダム崩壊
    public IEnumerator ActCorundum()
    {
        // With no on-blocks, the effect does nothing except clear the flag.
        if (SecureActor.onBlocks.Count != 0)
        {
            int x = SecureActor.onBlocks[0].BlockCommon.x;
            int j = 0;
            var blockList = new List<BlockSetting>();
            yield return new WaitForSeconds(0.20f);
            // Walks column x from the first on-block's row through row 13. Each block found starts
            // 0.16 s after the previous one, so three blocks start at 0.16, 0.32 and 0.48 s.
            for (int i = SecureActor.onBlocks[0].BlockCommon.y; i < 14; i++)
            {
                if (SecureActor.onGrid.blockClone[i].cloneLine[x] != null)
                {
                    var block = SecureActor.onGrid.blockClone[i].cloneLine[x].GetComponent<BlockSetting>();
                    if (block != null && block.BlockCommon.BlockCategory == BlockCategory.Block)
                    {
                        blockList.Add(block);
                        ChangeNoise(block, Noise.White, (j + 1) * 0.16f);
                        j++;
                    }
                }
            }
            if (blockList.Count != 0)
            {
                UIHub.StageController.PlaySE(SecureActor.currentSecure.actSE[1]);
                // The wait covers the last delay plus one step; with three blocks, j is 3 and the
                // wait is 0.64 s.
                yield return new WaitForSeconds((j + 1) * 0.16f);
                j = 0;
                // The animations run in reverse list order, 0.48 s apart, so the block with the
                // highest row index goes first. Entries that have become null are skipped.
                for (int i = blockList.Count - 1; i >= 0; i--)
                {
                    if (blockList[i] != null && blockList[i].BlockCommon.BlockCategory == BlockCategory.Block)
                    {
                        blockList[i].NoiseBlock.NoiseAnim(0.48f * j, SecureActor.currentSecure.actSE[2]);
                        j++;
                    }
                }
                // Waits one step past the last animation delay; with three blocks this is 4 × 0.48
                // = 1.92 s.
                yield return new WaitForSeconds((j + 1) * 0.48f);
                for (int i = blockList.Count - 1; i >= 0; i--)
                {
                    if (blockList[i] != null && blockList[i].BlockCommon.BlockCategory == BlockCategory.Block)
                    {
                        NoiseSprite(blockList[i]);
                        blockList[i].BlockCommon.Animator.gameObject.SetActive(false);
                        j++;
                    }
                }
                yield return new WaitForSeconds(0.5f);
            }
            UIHub.ConsoleLogger.OutputLog("SECURE:BLEACH");
        }
        SecureActor.excuting = false;
    }

    // ビックスビー崩壊
    public IEnumerator ActBixby()
    {
        if (SecureActor.onBlocks.Count != 0)
        {
            var blockList = new List<BlockSetting>();
            int currentY = SecureActor.onBlocks[0].BlockCommon.y;
            // The width is the on-block count capped at 4. The rows are the two before the first
            // on-block's row, clamped at 0. For example, y 5 with 3 on-blocks covers rows 3–4 and
            // columns 0–2, while y 0 covers nothing.
            int width = Mathf.Clamp(SecureActor.onBlocks.Count, 0, 4);
            yield return new WaitForSeconds(0.20f);
            for (int i = Mathf.Clamp(currentY - 2, 0, 13); i < currentY; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (SecureActor.onGrid.blockClone[i].cloneLine[j] != null)
                    {
                        var block = SecureActor.onGrid.blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                        if (block != null && block.BlockCommon.BlockCategory == BlockCategory.Block)
                        {
                            blockList.Add(block);
                            // All these blocks start their noise together with no delay, unlike
                            // the staggered bleach effect.
                            ChangeNoise(block, Noise.Black, 0f);
                        }
                    }
                }
            }
            if (blockList.Count != 0)
            {
                UIHub.StageController.PlaySE(SecureActor.currentSecure.actSE[1]);
                yield return new WaitForSeconds(0.80f);
                // After 0.8 s, every collected block is animated, given its damage sprite and
                // hidden in the same pass.
                for (int i = 0; i < blockList.Count; i++)
                {
                    if (blockList[i] != null && blockList[i].BlockCommon.BlockCategory == BlockCategory.Block)
                    {
                        blockList[i].NoiseBlock.NoiseAnim(0f, null);
                        NoiseSprite(blockList[i]);
                        blockList[i].BlockCommon.Animator.gameObject.SetActive(false);
                    }
                }
            }
            UIHub.ConsoleLogger.OutputLog("SECURE:HEAT");
        }
        SecureActor.excuting = false;
    }

    // アンドラー崩壊
    public IEnumerator ActAndrah()
    {
        var blockList = new List<BlockSetting>();
        // The column is random from 0 to 3, because integer Range excludes 4. The noise alternates
        // with andrah's parity, cast from 0 or 1 to Noise.
        int x = UnityEngine.Random.Range(0, 4);
        Noise n = (Noise)(andrah % 2);
        yield return new WaitForSeconds(0.20f);
        for (int i = 0; i < 14; i++)
        {
            if (SecureActor.onGrid.blockClone[i].cloneLine[x] != null)
            {
                var block = SecureActor.onGrid.blockClone[i].cloneLine[x].GetComponent<BlockSetting>();
                if (block != null && block.BlockCommon.BlockCategory == BlockCategory.Block)
                {
                    blockList.Add(block);
                    // The delay rises 0.012 s per row, so row 13 starts 0.156 s after row 0.
                    ChangeNoise(block, n, i * 0.012f);
                }
            }
        }
        if (blockList.Count != 0)
        {
            // The sound follows the same parity: actSE[1] when andrah is even, actSE[2] when it is
            // odd.
            UIHub.StageController.PlaySE(SecureActor.currentSecure.actSE[andrah % 2 + 1]);
            yield return new WaitForSeconds(0.50f);
            for (int i = 0; i < blockList.Count; i++)
            {
                if (blockList[i] != null && blockList[i].BlockCommon.BlockCategory == BlockCategory.Block)
                {
                    blockList[i].NoiseBlock.NoiseAnim(0f, null);
                    NoiseSprite(blockList[i]);
                    blockList[i].BlockCommon.Animator.gameObject.SetActive(false);
                }
            }
            // andrah advances only when a block was hit, so a column with no blocks keeps the same
            // noise for the next call.
            andrah++;
        }
        // Unlike the other two effects, this one logs even when it found no blocks.
        UIHub.ConsoleLogger.OutputLog("SECURE:IRRADIATE");
        SecureActor.excuting = false;
    }
}
