/*
 * Builds one layer of the puzzle grid and keeps its look in step with whether the layer is active.
 * On Start it either wires up blocks already placed in the scene (stage 0) or, through SetBlock,
 * instantiates 14 rows of blocks from a section of the posOrder text asset. SetBlock gives each
 * block a prefab, asset and category from its token, collects the new renderers and glows, calls
 * SetBlockColor, and then starts every block falling. setComplete is raised as the last step of
 * either setup path, and ItemController.ItemDee waits on it before showing a rebuilt layer.
 */
using DG.Tweening;
using SpriteGlow;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GridController : MonoBehaviour
{
    [SerializeField]
    public StageController StageController;

    public GameObject ParticleObj;
    public ParticleSystem Particle;
    public GameObject subParticleObj;
    public bool isActivated = false;

    public int layerNum;

    public TextAsset posOrder;
    public GameObject block;
    public BlockClone[] blockClone = new BlockClone[14];
    public GameObject[][] jammerClone = new GameObject[14][];
    public GameObject item;
    
    public BlockCommon[] BlockCommons = default;
    public SpriteRenderer[] SpriteRenderers;
    public SpriteGlowEffect[] SpriteGlows;
    
    public GameObject blockParent;
    
    public BlockAsset[] nBlock = new BlockAsset[4];
    public BlockAsset[] sBlock = new BlockAsset[2];
    public BlockAsset[] iBlock = new BlockAsset[8];
    public BlockAsset eBlock;

    public ViewerMode mode;
    private string ID = default;
    private string layerPop = default;
    public GameObject pop;
    
    public bool setComplete;
    public bool protect;

    public Secure onSecure;
    
    private void Start()
    {
        // These are two-digit tags, so layerNum 3 gives "Grid03" and "POP03". OnDestroy kills the
        // tweens that carry them.
        ID = "Grid" + layerNum.ToString("00");
        layerPop = "POP" + layerNum.ToString("00");
        
        mode = StageController.viewMode;

        // Stage 0 uses blocks already placed under the grid, so it skips both the text layout and
        // the Stage02Link hookup.
        if (GameFlags.curFlag().stageNum == 0)
        {
            SetTutorialBlock();
            return;
        }
        
        if (GameFlags.curFlag().stageNum == 10)
        {
            // Stage 10 picks its section from the layer, counting from the top: with 3 grids,
            // layerNum 3 reads section 1 and layerNum 1 reads section 3. This branch also returns
            // before the Stage02Link hookup.
            SetBlock(StageController.UIHub.GridControllers.Length - layerNum + 1);

            return;
        }
        SetBlock(GameFlags.curFlag().stageNum);
        
        // Only the general stages reach this, and the link is given this grid after its blocks
        // exist.
        if(StageController.UIHub.GimmickSetter.Stage02Link != null) {
            StageController.UIHub.GimmickSetter.Stage02Link.LinkSet(this);
        }
        
    }
    
    private void OnDestroy()
    {
        GameController.TweenKiller(ID);
        GameController.TweenKiller(layerPop);
    }

    /// <summary>
    /// Brings every renderer and glow in line with layerNum and isActivated. It must run after
    /// SpriteRenderers, SpriteGlows and BlockCommons are filled, as SetBlock and SetTutorialBlock
    /// do before calling it.
    /// </summary>
    public void SetBlockColor()
    {
        foreach (SpriteRenderer spriteRenderer in SpriteRenderers)
        {
            if (spriteRenderer != null)
            {
                if (spriteRenderer.sortingOrder != layerNum)
                {
                    spriteRenderer.sortingOrder = layerNum;   
                }

                if(!isActivated)
                {
                    // An inactive layer dims only sprites that are exactly opaque white, taking
                    // them to 40% alpha; other colours are left alone.
                    if (spriteRenderer.color == new Color(1, 1, 1, 1))
                    {
                        spriteRenderer.color = new Color(1, 1, 1, 0.4f);
                    }
                }
                else
                {
                    // An active layer forces every sprite, whatever its tint, back to opaque
                    // white.
                    if(spriteRenderer.color != new Color(1, 1, 1, 1))
                    {
                        spriteRenderer.color = new Color(1, 1, 1, 1);
                    }
                }
            }
        }

        foreach (BlockCommon blockCommon in BlockCommons)
        {
            if (blockCommon != null)
            {
                // The cover sits one above the blocks' order, so it draws over the blocks of its
                // own layer.
                blockCommon.gridCoverRenderer.sortingOrder = layerNum+1;
            }
        }

        for (int i = 0; i < SpriteGlows.Length; i++)
        {
            if (SpriteGlows[i] != null)
            {
                if(!isActivated)
                {
                    if (SpriteGlows[i].OutlineWidth != 0)
                    {
                        SpriteGlows[i].OutlineWidth = 0;
                    }
                }
                else
                {
                    if(SpriteGlows[i].gameObject != null)
                    {
                        BlockSetting blockSetting = SpriteGlows[i].gameObject.GetComponent<BlockSetting>();
                        // An active layer outlines only blocks whose shown letter matches
                        // rightNum; blocks that don't match keep whatever width they had.
                        if (blockSetting != null && blockSetting.BlockCommon != null && blockSetting.blockNum == blockSetting.rightNum)
                        {
                            if (SpriteGlows[i].OutlineWidth != 1)
                            {
                                SpriteGlows[i].OutlineWidth = 1;
                            }
                        }
                    }
                }
            }
        }
    }

    public void ParticlePlay(Vector3 pos,Color cl)
    {
        ParticleObj.transform.position = pos;
        // main is a module handle, so setting startColor on this local copy writes through to the
        // particle system itself. ParticleObj and subParticleObj are recoloured, and only Particle
        // is played.
        var main = ParticleObj.GetComponent<ParticleSystem>().main;
        main.startColor = cl;
        var main2 = subParticleObj.GetComponent<ParticleSystem>().main;
        main2.startColor = cl;
        Particle.Play();
    }

    private void SetBlock(int section)
    {
        // A stage starts at a line that begins with "////", under any newline style.
        // stageText[section] is taken directly, so section 0 is the text before the first
        // separator.
        string[] stageSeparator = new string[] {"\r\n////","\n////","\r////"};
        string[] stageText = posOrder.text.Split(stageSeparator,System.StringSplitOptions.None);

        // Each row ends with "-" plus a newline. The loop reads exactly 14 rows, so the section
        // needs at least 14.
        string[] rowSeparator = new string[] { "-\r\n" ,"-\n","-\r"};
        string[] rows = stageText[section].Split(rowSeparator, System.StringSplitOptions.None);
        
        for (int i = 0; i < 14; i++)
        {
            string[] letterSeparator = new string[] { "_"};
            // Tokens are separated by "_", and up to four fit, the size of cloneLine.
            string[] blockNums = rows[i].Split(letterSeparator, System.StringSplitOptions.None);

            blockClone[i].cloneLine = new GameObject[4];
            jammerClone[i] = new GameObject[4];

            // Each row gets a random starting colour. Each normal block adds 1 or 2 and takes the
            // result mod 4, so a normal block never shares the colour of the normal block placed
            // just before it in the row. For example, starting at 3, adding 2 gives 5 % 4 = 1,
            // then adding 1 gives 2.
            int colorIndex = Random.Range(0, 4);
            
            for (int j = 0; j < blockNums.Length; j++)
            {
                // A digit places an item block (the iBlock of that number) and a lower-case letter
                // a letter block showing that letter (stage 10's codes).
                char mark = blockNums[j].Trim()[0];
                blockClone[i].cloneLine[j] = Instantiate(char.IsDigit(mark) ? item : block,blockParent.transform);
                var blockSetting = blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                BlockCommon blockCommon = blockSetting.BlockCommon;
                
                
                blockSetting.GridController = this;
                blockCommon.GridController = this;
                blockSetting.StageController = StageController;
                // section also indexes the skins list, so each section number needs a matching
                // skin.
                blockSetting.crack = GameBase.IroiroEvent.Skins[section].crackSE;
                
                blockCommon.y = i;
                blockCommon.x = j;
                
                // This adds twice StageController.counter, which ItemController.ItemDee raises up
                // to 25, so layers rebuilt later get a larger addition.
                blockSetting.lostMo += StageController.counter * 2;
                
                // Enum.Parse ignores case here, reads a digit as the letter of that value, and
                // throws when a token is neither, including an empty token from a trailing "_".
                blockSetting.rightNum =
                    (Alphabet) System.Enum.Parse(typeof (Alphabet), blockNums[j], true);
                if (char.IsDigit(mark))
                {
                    // The digit's parsed value indexes iBlock.
                    blockCommon.BlockAsset = iBlock[(int)blockSetting.rightNum];
                    blockCommon.BlockCategory = BlockCategory.Item;
                }
                else if (char.IsLower(mark))
                {
                    blockCommon.BlockAsset = eBlock;
                    blockCommon.BlockCategory = BlockCategory.Letter;
                    // Letter blocks start out already showing their right letter.
                    blockSetting.blockNum = blockSetting.rightNum;
                }
                else if (blockNums[j] == System.Enum.GetName(typeof(Alphabet), Alphabet.J))
                {
                    blockCommon.BlockAsset = sBlock[0];
                    blockCommon.BlockCategory = BlockCategory.JZ;
                }
                else if (blockNums[j] == System.Enum.GetName(typeof(Alphabet), Alphabet.Z))
                {
                    blockCommon.BlockAsset = sBlock[1];
                    blockCommon.BlockCategory = BlockCategory.JZ;
                }
                else
                {
                    colorIndex += Random.Range(1, 3);
                    blockSetting.startColor = (BlockType)(colorIndex % 4);
                    
                    blockCommon.BlockAsset = nBlock[(int)blockSetting.startColor];
                    blockSetting.blockNum =
                        (Alphabet)Random.Range(0, System.Enum.GetValues(typeof (Alphabet)).Length);
                    blockCommon.BlockCategory = BlockCategory.Normal;
                    if(blockSetting.blockNum == Alphabet.J || blockSetting.blockNum == Alphabet.Z)
                    {
                        blockSetting.blockNum -= 1;
                    }
                }
            }
        }

        // These are collected after all instantiation, so the arrays include the new blocks;
        // SetBlockColor and other classes read them.
        BlockCommons = GetComponentsInChildren<BlockCommon>();
        SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        SpriteGlows = GetComponentsInChildren<SpriteGlowEffect>();
        SetBlockColor();
        
        foreach (BlockCommon blockCommon in BlockCommons)
        {
            blockCommon.Falling();
        }
        
        // This is set last, and ItemController.ItemDee waits on it before activating a rebuilt
        // layer.
        setComplete = true;
    }

    private void SetTutorialBlock()
    {
        // Stage 0 blocks are authored in the scene, so they only need their references wired;
        // BlockCommons is not refreshed here.
        BlockSetting[] tuBlocks = GetComponentsInChildren<BlockSetting>();
        for(int i = 0;i<tuBlocks.Length;i++) {
            tuBlocks[i].GridController = this;
            tuBlocks[i].BlockCommon.GridController = this;
            tuBlocks[i].StageController = StageController;
        }
        SpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
        SpriteGlows = GetComponentsInChildren<SpriteGlowEffect>();
        
        SetBlockColor();
        foreach (TutorialBlock tutorialBlock in gameObject.GetComponentsInChildren<TutorialBlock>())
        {
            tutorialBlock.TutorialPlayer = StageController.UIHub.SubUIHub.TutorialPlayer;
        }
        
        setComplete = true;
    }
    
}
