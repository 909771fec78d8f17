/*
 * Drives one block on a grid. It drops into place with a bounce, picks its sprite from its
 * category, damage and color, and shows or hides itself and a grid cover for each viewer mode. It
 * also shows short text pop-ups at its position. Falling and ChangeAppearance lead through
 * MiniAppear to SpriteSetting and SetGridColor, which read the GridController's mode and the
 * BlockSetting component found in Start. Tweens are tagged with ID or popID so they can be killed
 * by those strings.
 */
using DG.Tweening;
using UnityEngine;

public class BlockCommon : MonoBehaviour
{
    public Animator Animator;
    public BlockAsset BlockAsset;
    public BlockCategory BlockCategory;
    public GridController GridController;

    /// <summary>
    /// Row in the grid, which Falling uses as both the drop distance and the duration factor.
    /// </summary>
    public int y;
    /// <summary>
    /// Column, used as the local x position while falling.
    /// </summary>
    public int x;
    public string ID;
    public string layerPop;
    public string popID;
    public GameObject popOut;
    public BlockSetting BlockSetting;
    /// <summary>
    /// Cleared while the Falling tween runs and set back when it completes.
    /// </summary>
    public bool touchable = true;
    public SpriteRenderer blockRenderer;
    /// <summary>
    /// Seeds show blockMark and keep their renderer on in Type and Storm modes. They never show the
    /// grid cover.
    /// </summary>
    public bool seed;
    
    //グリッドのおおいに関する項目
    public GameObject gridCover;
    public SpriteRenderer gridCoverRenderer;
    public Animator gridCoverAnimator;
    /// <summary>
    /// True only after MiniAppear runs in Storm mode; every other mode clears it.
    /// </summary>
    public bool isStorm;
    
    void Start()
    {
        // Coordinates are padded to two digits, so x 3 and y 12 give Block0312 and POP0312.
        ID = "Block" + x.ToString("00") + y.ToString("00");
        popID = "POP" + x.ToString("00") + y.ToString("00");
        layerPop = "POP" + GridController.layerNum.ToString("00");
        // Replaces any assigned BlockSetting with the component on this object, which is null when
        // none is attached; MiniAppear and SetGridColor check for that.
        BlockSetting = gameObject.GetComponent<BlockSetting>();
    }

    void OnDestroy()
    {
        // The pop-up is parented under the UI, not this block, so it has to be removed here along
        // with the tweens tagged popID.
        if (popOut != null)
        {
            GameController.TweenKiller(popID);
            Destroy(popOut);
        }
    }

    public void PopMessage(string message)
    {
        // Comparing this to null uses Unity's check, which is true once the block has been
        // destroyed, so a late call does nothing.
        if (this !=  null && GridController.isActivated)
        {
            // Only one pop-up is kept per block; the old one is removed first, and each timer
            // removes only the pop-up it was made for.
            if (popOut != null)
            {
                GameController.TweenKiller(popID);
                Destroy(popOut);
            }

            popOut = Instantiate(GridController.pop,
                GridController.StageController.UIHub.SubUIHub.popParent);
                
            popOut.GetComponent<TMPro.TextMeshProUGUI>().text = message;

            var pop = popOut.GetComponent<RectTransform>();

            pop.position = transform.position;
            // The scale is reset before the punch so each pop starts from its normal size.
            pop.localScale = Vector3.one;
                    
            pop.DOPunchScale(Vector3.one, 0.2f, 3, 0.4f).SetId(ID);
            
            var popped = popOut;
            DOVirtual.DelayedCall(1f, () =>
            {
                GridController.StageController.DestroyDelay(popped);
            }).SetId(popID).SetId(layerPop);
        }
    }

    public void FixMessage(string message)
    {
        // Reuses the current pop-up instead of replacing it, and starts no removal timer of its
        // own.
        if (this !=  null && GridController.isActivated)
        {
            if (popOut == null)
            {
                popOut = Instantiate(GridController.pop,
                    GridController.StageController.UIHub.SubUIHub.popParent);
            }
            
            
            popOut.GetComponent<TMPro.TextMeshProUGUI>().text = message;

            var pop = popOut.GetComponent<RectTransform>();

            pop.position = transform.position;
            pop.localScale = Vector3.one;
                    
            pop.DOPunchScale(Vector3.one, 0.2f, 3, 0.4f).SetId(ID);
        }
    }
    
    public void Falling()
    {
        // Taps are blocked until the drop finishes.
        touchable = false;
        transform.localPosition = new Vector3(x, 1f, 0);
        // The block starts one unit above the grid and drops to minus y. The duration is y times a
        // random 0.05 to 0.1 seconds, so y 4 takes 0.2 to 0.4 seconds and row 0 lands at once.
        transform.DOLocalMoveY(y * -1f, y * Random.Range(0.05f, 0.1f))
            .SetEase(Ease.OutBounce, Random.Range(0.05f, 0.1f))
            .OnComplete(() =>
            {
                touchable = true;
            });
        ChangeAppearance(GridController.mode);
    }

    public void ChangeAppearance(ViewerMode view)
    {
        // Only the four listed modes reach MiniAppear; any other value leaves the block unchanged.
        switch (view)
        {
            case ViewerMode.None:
                MiniAppear(ViewerMode.None);
                break;
            case ViewerMode.Type:
                MiniAppear(ViewerMode.Type);
                break;
            case ViewerMode.TypeOn:
                MiniAppear(ViewerMode.TypeOn);
                break;
            case ViewerMode.Storm:
                MiniAppear(ViewerMode.Storm);
                break;
        }
    }

    void MiniAppear(ViewerMode mode)
    {
        // The sprite and grid cover are refreshed before visibility, even for blocks that return
        // early below.
        SpriteSetting();
        
        // Without a BlockSetting, non-seed blocks only clear isStorm and keep their current
        // renderer state.
        if (BlockSetting == null && !seed)
        {
            isStorm = false;
            return;
        }
        
        if(mode == ViewerMode.None)
        {
            blockRenderer.enabled = true;
            isStorm = false;
        }
        else if (mode == ViewerMode.Type)
        {

            // In Type mode only seeds, items and letters stay visible; other blocks are left to
            // the grid cover.
            if (seed || BlockCategory == BlockCategory.Item || BlockCategory == BlockCategory.Letter)
            {
                blockRenderer.enabled = true;
            }
            else
            {
                blockRenderer.enabled = false;
            }

            isStorm = false;
            
        }
        else if (mode == ViewerMode.TypeOn)
        {
            blockRenderer.enabled = true;
            isStorm = false;

        }
        else if (mode == ViewerMode.Storm)
        {
            isStorm = true;
            
            if (seed || BlockCategory == BlockCategory.Item || BlockCategory == BlockCategory.Letter)
            {
                blockRenderer.enabled = true;
            }
            else
            {
                blockRenderer.enabled = false;
            }
            // Storm hides the same blocks as Type, but it turns on the cover's animator instead of
            // setting a cover sprite.
            SetGridColor(true, ViewerMode.Storm);
        }
    }

    void SetGridColor(bool tf, ViewerMode mode)
    {
        // Seeds and blocks without a BlockSetting never show the cover, whatever tf is.
        if (BlockSetting == null || seed)
        {
            gridCover.SetActive(false);
            return;
        }
        
        if (tf)
        {
            // Items and letters hide the cover and stop its animator even when tf asks for the
            // cover.
            if (seed || BlockCategory == BlockCategory.Item || BlockCategory == BlockCategory.Letter)
            {
                gridCoverAnimator.enabled = false;
                gridCover.SetActive(false);
                return;
            }
            else
            {
                if(mode  == ViewerMode.Storm)
                {
                    gridCoverAnimator.enabled = true;
                }
                else
                {
                    gridCoverAnimator.enabled = false;
                    if (mode == ViewerMode.Type)
                    {
                        // The cover sprite is picked by the block's start color, then by its
                        // damage level, from the UI hub's mini-mode sets.
                        gridCoverRenderer.sprite =  BlockSetting.StageController.UIHub.miniModeImage[(int)BlockSetting.startColor].damageImage[BlockSetting.damage];
                    }
                    else if(mode == ViewerMode.TypeOn)
                    {
                        gridCoverRenderer.sprite = BlockSetting.StageController.UIHub.miniModeOnImage[(int)BlockSetting.startColor].damageImage[BlockSetting.damage];
                    }

                }
            }
        }

        // When tf is false, the cover is hidden and its sprite and animator are left as they were.
        gridCover.SetActive(tf);



    }
    
    public void SpriteSetting()
    {
        // Categories other than the four handled here keep their current sprite.
        if (BlockCategory == BlockCategory.Secure)
        {
            OnSecureChange();
        }
        else if (BlockCategory == BlockCategory.JZ)
        {
            blockRenderer.sprite = BlockAsset.sImage[(int)BlockSetting.startColor].damageImage[BlockSetting.damage];
        }
        else if (BlockCategory == BlockCategory.Item)
        {
            // Items always use the first sprite set, indexed by damage only.
            blockRenderer.sprite = BlockAsset.sImage[0].damageImage[BlockSetting.damage];
        }
        else if (BlockCategory == BlockCategory.Letter)
        {
            // Letters pick a set by blockNum and always show its first image.
            blockRenderer.sprite = BlockAsset.sImage[(int)BlockSetting.blockNum].damageImage[0];
        }
        
        // GridController.mode decides whether the cover shows. StageController.viewMode decides
        // which cover sprite or animation it uses.
        SetGridColor(GridController.mode == ViewerMode.TypeOn || GridController.mode == ViewerMode.Type, GridController.StageController.viewMode);
        
    }

    public void OnSecureChange()
    {
        // Seeds show blockMark whatever their category.
        if (seed)
        {
            blockRenderer.sprite = BlockAsset.blockMark;
            return;
        }
        if (BlockCategory == BlockCategory.Secure)
        {
            // onSecure 0 uses the stage skin, and any other value n uses Secures[n - 1], so
            // onSecure 1 reads Secures[0].
            if (GridController.onSecure == 0)
            {
                int stage = 0;

                if (GameFlags.curFlag().stageNum == 10)
                {
                    // On stage 10 each layer picks its own skin: with 3 grid controllers, layer 1
                    // uses skin 3 and layer 3 uses skin 1.
                    stage = BlockSetting.StageController.UIHub.GridControllers.Length - GridController.layerNum + 1;
                }
                else
                {
                    stage = GameFlags.curFlag().stageNum;
                }

                if (BlockSetting.NoiseBlock == null)
                {
                    blockRenderer.sprite = GameBase.IroiroEvent.Skins[stage]
                        .blockImage[(int)BlockSetting.startColor].damageImage[BlockSetting.damage];
                }
                else
                {
                    // Noise blocks index their damage images by start color instead of by damage.
                    blockRenderer.sprite = GameBase.IroiroEvent.Skins[stage]
                        .noiseBlock[(int)BlockSetting.NoiseBlock.noise].damageImage[(int)BlockSetting.startColor];
                }
            }
            else
            {
                if (BlockSetting.NoiseBlock == null)
                {
                    blockRenderer.sprite = GameBase.IroiroEvent.Secures[(int)GridController.onSecure - 1]
                        .onBlock[(int)BlockSetting.startColor].damageImage[BlockSetting.damage];
                }
                else
                {
                    blockRenderer.sprite = GameBase.IroiroEvent.Secures[(int)GridController.onSecure - 1]
                        .noiseBlock[(int)BlockSetting.NoiseBlock.noise].damageImage[(int)BlockSetting.startColor];
                }
            }
        }
    }

    public void AnimSetting()
    {
        // Plays only while tapInt isn't 4. The timer leaves tapInt at 4, so later calls do nothing
        // until something else changes it.
        if (Animator.GetInteger("tapInt") != 4)
        {
            blockRenderer.enabled = false;
            Animator.gameObject.SetActive(true);
            // The start color's number selects the tap animation, and the static sprite stays
            // hidden meanwhile.
            Animator.SetInteger("tapInt", (int)BlockSetting.startColor);

            // OnComplete runs right after the 0.7 second callback. The ID tag lets this delay be
            // killed with the block's other tweens, which also skips restoring the renderer.
            DOVirtual.DelayedCall(0.7f, () => { Animator.SetInteger("tapInt", 4); })
                .SetId(ID)
                .OnComplete(() =>
                {
                    Animator.gameObject.SetActive(false);
                    blockRenderer.enabled = true;
                });
        }
    }
}
