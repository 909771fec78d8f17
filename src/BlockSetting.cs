/*
 * Decides how one block reacts to taps and cracks. OnPointerClick goes through DuggerOnSeed to the
 * letter, noise, item or normal handler. The crack methods step startColor through BlockType,
 * lower lostCh and finish with DamagePlus and LineAppear. DamageInner turns the gap between lostCh
 * and lostMo into CRACK, BREAK or LOST, and destroys the block after its third damaging hit. Stage
 * numbers from GameFlags.curFlag() switch behaviour in several places. TapBlock and DisableBlock
 * let sibling components such as LinkBlock react without BlockSetting knowing them.
 */
using SpriteGlow;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Animations;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class BlockSetting : MonoBehaviour, IPointerClickHandler
{
    public NormalBlock NormalBlock;
    public ItemBlock ItemBlock;
    public BlockCommon BlockCommon;
    public HPBlock HPBlock;
    public NoiseBlock NoiseBlock;

    public GridController GridController;
    public StageController StageController;
    public ItemController ItemController;

    public SpriteGlowEffect SpriteGlowEffect;
    public Material Material;

    public AudioClip[] crack;
    public ParticleSystem horrow;

    public int damage;
    /// <summary>
    /// Threshold for DamageInner: real damage only lands once lostCh drops below this value.
    /// </summary>
    public int lostMo = 20;

    public Alphabet rightNum;
    public Alphabet blockNum;

    public BlockType startColor;

    /// <summary>
    /// Countdown compared against lostMo. Each crack takes 5, each non-damaging hit takes 1, and a
    /// damaging hit with tf set adds some back.
    /// </summary>
    public int lostCh;

    public int modified;

    public bool ghost;

    public UnityEvent TapBlock = new UnityEvent();
    public UnityEvent DisableBlock = new UnityEvent();

    void Awake()
    {
        // Stages 0 and 10 start lostCh and modified at 100; stage 0 also makes the block
        // untouchable. Other stages draw both from 0 to 99, since the int Range excludes its
        // maximum.
        if (GameFlags.curFlag().stageNum == 0 || GameFlags.curFlag().stageNum == 10)
        {
            if (GameFlags.curFlag().stageNum == 0)
            {
                BlockCommon.touchable = false;
            }
            lostCh = 100;
            modified = 100;
        }
        else
        {
            lostCh = UnityEngine.Random.Range(0, 100);
            modified = UnityEngine.Random.Range(0, 100);
        }
    }

    void Update()
    {
        // SetActive is only called when the popOut state differs from GridController.isActivated,
        // so it mirrors the grid every frame without redundant calls.
        if (BlockCommon.popOut != null && BlockCommon.popOut.activeSelf != GridController.isActivated)
        {
            BlockCommon.popOut.SetActive(GridController.isActivated);
        }
    }

    void OnEnable()
    {
        // Each enable starts the block out of ghost state, whatever it was when disabled.
        ghost = false;
    }

    void OnDisable()
    {
        // LinkBlock subscribes CancelLink here, so disabling a block drops its link.
        DisableBlock.Invoke();
    }

    void OnDestroy()
    {
        // HPCrack guards itself with a null hpPanel, so a block already cracked through
        // DuggerCrack costs no second HP here.
        if (HPBlock != null)
        {
            HPBlock.HPCrack();
        }

        if (NoiseBlock != null)
        {
            Destroy(NoiseBlock);
        }

        if (this.gameObject.GetComponent<NormalBlock>() != null)
        {
            Destroy(this.gameObject.GetComponent<NormalBlock>());
        }

        // Kills tweens tagged with BlockCommon.ID, such as NoiseBlock's delayed animator calls.
        GameController.TweenKiller(BlockCommon.ID);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // While Stage07Freeze exists, a tap only counts a turn, plays the crack sound and
        // particle, and queues DuggerOnSeed on clearFreeze. TapBlock still fires at once either
        // way.
        if(StageController.UIHub.GimmickSetter.Stage07Freeze != null)
        {
            StageController.TurnCount(true, true);
            StageController.PlaySE(crack[(int)startColor]);
            horrow.Play();
            StageController.UIHub.GimmickSetter.Stage07Freeze.clearFreeze.AddListener(DuggerOnSeed);
        }
        else
        {
            DuggerOnSeed();
        }
        TapBlock.Invoke();
    }

    private void DuggerOnSeed()
    {
        // Taps are ignored while SecureActor is executing.
        if (StageController.UIHub.SecureActor.excuting)
        {
            return;
        }

        if (GameFlags.curFlag().stageNum == 10)
        {
            // The code layer is indexed from the end: with 4 grids and layerNum 1, codes[3] is
            // read. The letter branch does not return, so the noise and dig checks below still
            // run.
            if (StageController.UIHub.StageCreater.codes[StageController.UIHub.GridControllers.Length - GridController.layerNum].sets.Any(x => x.codeNum == rightNum) || BlockCommon.BlockCategory == BlockCategory.Letter)
            {
                StageController.TurnCount(true, true);
                StageController.PlaySE(StageController.UIHub.SE[11]);
                horrow.Play();
                LetterCrack();
            }
        }

        if (NoiseBlock != null)
        {
            if (StageController.UIHub.GimmickSetter.Stage07Freeze != null)
            {
                StageController.PlaySE(crack[(int)startColor]);
                StageController.UIHub.GimmickSetter.Stage07Freeze.clearFreeze.AddListener(NoiseBlock.NoiseCrack);
            }
            else
            {
                NoiseBlock.NoiseCrack();
            }
        }

        // Untouchable, ghost or inactive-grid blocks skip all digging. A ghost block reaches the
        // restore step below instead.
        if (BlockCommon.touchable && !ghost && GridController.isActivated)
        {
            // On a protected grid the tap is spent on the first F4_Flow jammer found, which is
            // killed with a GUARD message. The block itself is not dug.
            if (GridController.protect)
            {
                var jammers = UnityEngine.Object.FindObjectsByType<JammerController>(FindObjectsSortMode.None);
                for (int i = 0; i < jammers.Length; i++)
                {
                    if (Jammer.F4_Flow == jammers[i].jammerNum)
                    {
                        BlockCommon.PopMessage("GUARD");
                        jammers[i].KillJammer();
                        break;
                    }
                }
            }
            else if (BlockCommon.BlockCategory == BlockCategory.Item)
            {
                ItemBlock.GetFlagmentItem();
            }
            else if (BlockCommon.BlockCategory == BlockCategory.Normal || BlockCommon.BlockCategory == BlockCategory.JZ)
            {
                if (BlockCommon.BlockCategory == BlockCategory.JZ)
                {
                    StageController.UIHub.ConsoleLogger.OutputLog("/// JZ");
                }

                NormalBlock.DuggerOn();
            }
        }

        if (ghost)
        {
            // Tapping a ghost restores it rather than digging it.
            AliveChange();
        }
    }

    public void GhostAct(bool tf)
    {
        // Toggles only when the requested state differs, so GHOST and ALIVE messages are not
        // repeated.
        if (tf && !ghost)
        {
            GhostChange();
        }
        else if (!tf && ghost)
        {
            AliveChange();
        }
    }

    public void GhostChange()
    {
        // Keeps the RGB and sets alpha to 0.4 to mark the ghost state.
        BlockCommon.blockRenderer.color = new Color(BlockCommon.blockRenderer.color.r, BlockCommon.blockRenderer.color.g, BlockCommon.blockRenderer.color.b, 0.4f);
        ghost = true;
        BlockCommon.PopMessage("GHOST");
    }

    public void AliveChange()
    {
        BlockCommon.blockRenderer.color = new Color(BlockCommon.blockRenderer.color.r, BlockCommon.blockRenderer.color.g, BlockCommon.blockRenderer.color.b, 1f);
        BlockCommon.PopMessage("ALIVE");
        ghost = false;
    }

    public void ResetChange()
    {
        if (GridController.isActivated)
        {
            if (BlockCommon.BlockCategory == BlockCategory.Letter)
            {
                // Letter blocks show a random particle colour from nBlock entries 0 to 3 and keep
                // their own colour.
                GridController.ParticlePlay(this.gameObject.transform.position, GridController.nBlock[UnityEngine.Random.Range(0, 4)].blockColor);
            }
            else
            {
                lostCh -= 5;
                GridController.ParticlePlay(this.gameObject.transform.position, BlockCommon.BlockAsset.blockColor);

                if (BlockCommon.BlockCategory != BlockCategory.Item && BlockCommon.BlockCategory != BlockCategory.Jammer)
                {
                    // Steps startColor backward with wraparound: Blue goes to Yellow. DuggerCrack
                    // steps the other way.
                    if (startColor > BlockType.Blue)
                    {
                        startColor--;
                    }
                    else
                    {
                        startColor = BlockType.Yellow;
                    }

                    if (BlockCommon.BlockCategory == BlockCategory.Normal)
                    {
                        // nBlock is indexed by the BlockType value, so its order must match the
                        // enum.
                        BlockCommon.BlockAsset = GridController.nBlock[(int)startColor];
                        modified = UnityEngine.Random.Range(0, 100);
                    }
                }
            }
            DamagePlus(true);
            LineAppear();
        }
    }

    public void CrackDamage()
    {
        if (GridController.isActivated)
        {
            StageController.PlaySE(crack[(int)startColor]);
            lostCh -= 5;
            GridController.ParticlePlay(this.gameObject.transform.position, BlockCommon.BlockAsset.blockColor);

            // Unlike ResetChange and DuggerCrack, this leaves startColor unchanged and only
            // refreshes the asset from it.
            if (BlockCommon.BlockCategory != BlockCategory.Item && BlockCommon.BlockCategory != BlockCategory.Jammer)
            {
                if (BlockCommon.BlockCategory == BlockCategory.Normal)
                {
                    BlockCommon.BlockAsset = GridController.nBlock[(int)startColor];
                    modified = UnityEngine.Random.Range(0, 100);
                }
            }
            DamagePlus(true);
            LineAppear();
        }
    }

    public void DuggerCrack()
    {
        void NormalCrack()
        {
            // Same gate as digging in DuggerOnSeed: an untouchable, ghost or inactive block gets
            // no colour shift or lostCh loss here.
            if (BlockCommon.touchable && !ghost && GridController.isActivated)
            {
                lostCh -= 5;
                GridController.ParticlePlay(this.gameObject.transform.position, BlockCommon.BlockAsset.blockColor);

                if (BlockCommon.BlockCategory != BlockCategory.Item && BlockCommon.BlockCategory != BlockCategory.Jammer)
                {
                    // Steps startColor forward with wraparound: Yellow goes back to Blue.
                    if (startColor < BlockType.Yellow)
                    {
                        startColor++;
                    }
                    else
                    {
                        startColor = BlockType.Blue;
                    }

                    if (BlockCommon.BlockCategory == BlockCategory.Normal)
                    {
                        BlockCommon.BlockAsset = GridController.nBlock[(int)startColor];
                        modified = UnityEngine.Random.Range(0, 100);
                    }
                }
            }
        }

        if (HPBlock != null)
        {
            HPBlock.HPCrack();
        }

        // Stage 0 shifts colour without lowering lostCh or rerolling modified. It expects a
        // TutorialBlock on the same object.
        if (GameFlags.curFlag().stageNum == 0)
        {
            if (GridController.isActivated)
            {
                GridController.ParticlePlay(this.gameObject.transform.position, BlockCommon.BlockAsset.blockColor);

                if (BlockCommon.BlockCategory != BlockCategory.Item && BlockCommon.BlockCategory != BlockCategory.Jammer)
                {
                    if (startColor < BlockType.Yellow)
                    {
                        startColor++;
                    }
                    else
                    {
                        startColor = BlockType.Blue;
                    }

                    if (BlockCommon.BlockCategory == BlockCategory.Normal)
                    {
                        BlockCommon.BlockAsset = GridController.nBlock[(int)startColor];

                    }
                }

                if (this.gameObject.GetComponent<TutorialBlock>().blockNum == 8)
                {
                    DamagePlus(true);
                    LineAppear();
                    // Cracking block 8 at tutorial step 7 starts the final tutorial coroutine.
                    if (StageController.UIHub.SubUIHub.TutorialPlayer.tutorialCount == 7)
                    {
                        StartCoroutine(StageController.UIHub.SubUIHub.TutorialPlayer.TutorialLast());
                    }
                }
                else
                {
                    DamagePlus(true);
                    LineAppear();
                }
            }
        }
        else
        {
            if (GameFlags.curFlag().stageNum == 10)
            {
                if (StageController.UIHub.StageCreater.codes[StageController.UIHub.GridControllers.Length - GridController.layerNum].sets.Any(x => x.codeNum == rightNum))
                {
                    LetterCrack();
                }
                else
                {
                    NormalCrack();
                }
            }
            else
            {
                NormalCrack();
            }
            // Damage is applied even when NormalCrack() skipped its own work for an untouchable or
            // ghost block.
            DamagePlus(true);
            LineAppear();
        }
    }

    public void LetterCrack()
    {
        GridController.ParticlePlay(this.gameObject.transform.position, GridController.nBlock[UnityEngine.Random.Range(0, 4)].blockColor);

        if (BlockCommon.BlockCategory == BlockCategory.Letter)
        {
            int i = StageController.UIHub.GridControllers.Length - GridController.layerNum;
            var sets = StageController.UIHub.StageCreater.codes[i].sets;
            // Only an uncleared set matching this letter counts. The first such set is marked, so
            // duplicate letters clear one set per crack.
            if (sets.Any(x => x.codeNum == blockNum && !x.codeCleared))
            {
                BlockCommon.PopMessage(blockNum.ToString("g")); //文字をポップアップ
                StageController.UIHub.ConsoleLogger.OutputLog(blockNum.ToString("g"));
                sets.First(x => x.codeNum == blockNum && !x.codeCleared).codeCleared = true;
                // When the layer's code is complete, turnCount drops by 64 and the grid scrolls by
                // -1. A matching letter block is destroyed either way.
                if (StageController.UIHub.StageCreater.ClearLayerCode(i))
                {
                    StageController.UIHub.ConsoleLogger.OutputLog(StageController.UIHub.StageCreater.codeText[i]);
                    GameFlags.curFlag().turnCount -= 64;
                    StageController.UIHub.ButtonMethod.ScrollGrid(-1);
                }
                StageController.DestroyDelay(this.gameObject);
            }
            else
            {
                if (blockNum == Alphabet.Y)
                {
                    blockNum = Alphabet.A;
                }
                else if (blockNum == Alphabet.I)
                {
                    blockNum = Alphabet.K;
                }
                else
                {
                    blockNum = blockNum + 1;
                }
                BlockCommon.SpriteSetting();
            }
        }
        else
        {
            NormalBlock.ChangingLetter(this);
        }
    }

    public void LineAppear()
    {
        if (SpriteGlowEffect != null && GridController.isActivated)
        {
            // The outline shows only while the block's letter equals rightNum. The width is
            // written only when it changes.
            if (blockNum == rightNum)
            {
                if (SpriteGlowEffect.OutlineWidth != 1)
                {
                    SpriteGlowEffect.OutlineWidth = 1;
                }
            }
            else
            {
                if (SpriteGlowEffect.OutlineWidth != 0)
                {
                    SpriteGlowEffect.OutlineWidth = 0;
                }
            }
        }
    }

    public void DamagePlus(bool tf = false)
    {
        // Jammer blocks never take damage.
        if (BlockCommon.BlockCategory != BlockCategory.Jammer)
        {
            if (GameFlags.curFlag().stageNum == 9)
            {
                BlockCommon.AnimSetting();
                // Stage 9 plays the block animation and applies damage 0.5 s later. The call is
                // tagged with popID so it can be killed with the block's tweens.
                DOVirtual.DelayedCall(0.5f, () => { DamageInner(tf); }).SetId(BlockCommon.popID);
            }
            else
            {
                DamageInner(tf);
            }
        }
    }

    void DamageInner(bool tf = false)
    {
        // Example: lostMo 20, lostCh 30. A crack drops lostCh to 25, then this else branch drops
        // it to 24 with CRACK. After more cracks lostCh hits 19: damage becomes 1, tf adds 20 × 2
        // back (59), and BREAK shows.
        if (lostMo > lostCh)
        {
            // A third damaging hit, with damage already at 2, shows LOST, scores the block's row
            // after 0.5 s and destroys the block.
            if (damage < 2)
            {
                damage++;
                StormChange();
                if (tf)
                {
                    lostCh += 20 * (3 - damage);
                }
                // WEAK is pinned instead of popped once damage is 2 and lostCh is within 10 of
                // lostMo.
                if (damage == 2 && Mathf.Abs(lostMo - lostCh) <= 10)
                {
                    BlockCommon.FixMessage("WEAK!");
                }
                else
                {
                    BlockCommon.PopMessage("BREAK!");
                }
            }
            else
            {
                BlockCommon.PopMessage("LOST.");
                DOVirtual.DelayedCall(0.5f, () => { StageController.ScoreLine(BlockCommon.y); }).SetId(BlockCommon.popID);
                StageController.DestroyDelay(this.gameObject);
            }
        }
        else
        {
            lostCh -= 1;
            StormChange();
            if (damage == 2 && Mathf.Abs(lostMo - lostCh) <= 10)
            {
                BlockCommon.FixMessage("WEAK!");
            }
            else
            {
                BlockCommon.PopMessage("CRACK!");
            }
        }
    }

    void StormChange()
    {
        // On stage 5, any lostCh divisible by 4 switches the block to the storm look. Otherwise it
        // follows the grid's current mode.
        if (GameFlags.curFlag().stageNum == 5 && lostCh % 4 == 0)
        {
            BlockCommon.ChangeAppearance(ViewerMode.Storm);
        }
        else
        {
            BlockCommon.ChangeAppearance(GridController.mode);
        }
    }
}
