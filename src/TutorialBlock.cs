using UnityEngine;

/// <summary>
/// One of stage 0's blocks placed in the scene. blockNum is the tutorial step (4 to 7) that lets
/// it be tapped; block 8 ends the tutorial once cracked.
/// </summary>
public class TutorialBlock : MonoBehaviour
{
    public int blockNum;
    public TutorialPlayer TutorialPlayer;
    public BlockSetting BlockSetting;

    /// <summary>
    /// Wired to the block's BlockSetting.TapBlock on blocks 4 to 6: a tap that dug the block its
    /// step opened moves the tutorial on a step.
    /// </summary>
    public void NextStep()
    {
        if (BlockSetting.BlockCommon.touchable)
        {
            TutorialPlayer.TutorialCoroutine(blockNum + 1);
        }
    }
}
