using UnityEngine;

/// <summary>
/// The dig on a normal or JZ block: changes the shown letter, cracks the block, scores the lines
/// and spends a turn. The shown letter keeps changing with each dig until StopRandomize.
/// </summary>
public class NormalBlock : MonoBehaviour
{
    public ParticleSystem.MainModule horrowMain;

    private BlockSetting blockSetting;
    private bool randomize = true;

    void Awake()
    {
        blockSetting = GetComponent<BlockSetting>();
        horrowMain = blockSetting.horrow.main;
    }

    /// <summary>
    /// Called by BlockSetting.DuggerOnSeed for a touchable Normal or JZ block. The tapped row is
    /// the line Altra grokks in ScoreTune.
    /// </summary>
    public void DuggerOn()
    {
        blockSetting.StageController.PlaySE(blockSetting.crack[(int)blockSetting.startColor]);
        blockSetting.horrow.Play();
        ChangingLetter(blockSetting);
        blockSetting.DuggerCrack();
        blockSetting.StageController.ScoreTune(blockSetting.BlockCommon.y);
        // The turn ends after the dig, so jammers and the secure act on the new layout.
        blockSetting.StageController.TurnCount();
    }

    /// <summary>
    /// Shows a random letter, never J or Z (those are moved one value down, as in GridController).
    /// </summary>
    public void ChangingLetter(BlockSetting block)
    {
        if (randomize)
        {
            block.blockNum = (Alphabet)Random.Range(0, System.Enum.GetValues(typeof(Alphabet)).Length);
            if (block.blockNum == Alphabet.J || block.blockNum == Alphabet.Z)
            {
                block.blockNum -= 1;
            }
        }
        block.LineAppear();
    }

    /// <summary>
    /// The BS item fixes the shown letter for good.
    /// </summary>
    public void StopRandomize()
    {
        randomize = false;
    }
}
