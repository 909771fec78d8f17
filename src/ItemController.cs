/*
 * Keeps the player's debris items as a list of ItemType entries and mirrors that list as icons
 * under UIHub.ItemParent and on four item buttons. Each base type has an upgraded type four values
 * above it. Collecting six of a base adds one upgraded entry and swaps its icons, and using an
 * item removes an entry and an icon found by matching sprite, so these methods alone keep the list
 * and the icons in step. The Item* methods apply a base item to the focused grid or the turn count
 * and then consume it through UseFlagment; the EV* methods do the same for upgraded items. Each
 * change ends by refreshing the buttons through SetItemBtn.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ItemController : MonoBehaviour
{
    public UIHub UIHub;
    public StageController StageController;
    public ButtonMethod ButtonMethod;
    public List<ItemType> itemStorage = new List<ItemType>();
    /// <summary>
    /// This tags tweens started here, and it is killed on destroy so the slide started in ItemDee
    /// stops with this object.
    /// </summary>
    private string ID = "item";

    public int modeTimer = 0;
    /// <summary>
    /// This is the turn count anchored by EVBsc, and 0 means no anchor is set.
    /// </summary>
    public int timeStamp = 0;
    
    private void OnDestroy()
    {
        GameController.TweenKiller(ID);
    }

    /// <summary>
    /// Consumes one item of the given type and does nothing when none is held.
    /// </summary>
    public void UseFlagment(ItemType itemType)
    {
        if (itemStorage.Contains(itemType))
        {
            // Using an upgraded item removes one upgraded entry, up to six base entries, and one
            // upgraded icon. List.Remove does nothing once no base entries are left.
            if (itemType >= ItemType.Ctrl_EV)
            {
                itemStorage.Remove(itemType);
                for(int i = 0; i < 6; i++) {
                    itemStorage.Remove(itemType - 4);
                }
                
                for (int i = 0; i < UIHub.ItemParent.childCount; i++)
                {
                    if (UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                        UIHub.itemIconImage[(int)itemType])
                    {
                        Destroy(UIHub.ItemParent.GetChild(i).gameObject);
                        break;
                    }
                }
            } else if(itemStorage.Where(item => item == itemType).Count() % 6 == 0) {
                itemStorage.Remove(itemType + 4);
                itemStorage.Remove(itemType);

                for (int i = 0; i < UIHub.ItemParent.childCount; i++) {
                    if (UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                        UIHub.itemIconImage[(int)itemType+4]) {
                        Destroy(UIHub.ItemParent.GetChild(i).gameObject);
                        break;
                    }
                }

                for(int i = 0; i < 5; i++) {
                    Instantiate(UIHub.itemIcon, UIHub.ItemParent).GetComponent<Image>().sprite = UIHub.itemIconImage[(int)itemType];
                }
                
            } else
            {
                // Otherwise one entry and the first icon with the same sprite are removed.
                itemStorage.Remove(itemType);

                for (int i = 0; i < UIHub.ItemParent.childCount; i++)
                {
                    if (UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                        UIHub.itemIconImage[(int) itemType])
                    {
                        Destroy(UIHub.ItemParent.GetChild(i).gameObject);
                        break;
                    }
                }
            }
            SetItemBtn();
        }
    }

    /// <summary>
    /// Uses one of each base type; each call does nothing for a type that isn't held.
    /// </summary>
    public void TrashFlagments() {
        UseFlagment(ItemType.Ctrl);
        UseFlagment(ItemType.BS);
        UseFlagment(ItemType.Alt);
        UseFlagment(ItemType.Dee);
    }

    /// <summary>
    /// Does the same for the four upgraded types.
    /// </summary>
    public void TrashEVFlagments() {
        UseFlagment(ItemType.Ctrl_EV);
        UseFlagment(ItemType.BS_EV);
        UseFlagment(ItemType.Alt_EV);
        UseFlagment(ItemType.Dee_EV);
    }

    public void GetFlagment(ItemType itemType)
    {
        // Fourteen icons is the limit, and an item picked up beyond it is dropped. childCount
        // still includes icons destroyed this frame, because Destroy takes effect at the end of
        // the frame.
        if (UIHub.ItemParent.childCount < 14)
        {
            itemStorage.Add(itemType);
            Instantiate(UIHub.itemIcon, UIHub.ItemParent).GetComponent<Image>().sprite = UIHub.itemIconImage[(int)itemType];
            // This runs on every pickup, so the sixth copy of a base type turns into an upgrade at
            // once.
            EVFlagment(itemType);
            SetItemBtn();
        }
    }

    /// <summary>
    /// Each full set of six without its upgrade yet turns into one upgrade icon and one upgraded
    /// entry, while the six base entries stay in the list. The icon loop stops only after seven
    /// removals, so it can remove one icon more than the set.
    /// </summary>
    public void EVFlagment(ItemType itemType) {
        if (itemStorage.Contains(itemType) && itemStorage.Where(item => item == itemType).Count() % 6 == 0) {
            for (int j = itemStorage.Where(item => item == itemType + 4).Count(); j < itemStorage.Where(item => item == itemType).Count() / 6; j++) {
                int destroyCount = 0;
                for (int i = 0; i < UIHub.ItemParent.childCount; i++) {
                    if (destroyCount > 6)
                        break;
                    if (UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                        UIHub.itemIconImage[(int)itemType]) {
                        Destroy(UIHub.ItemParent.GetChild(i).gameObject);
                        destroyCount++;
                    }
                }

                itemStorage.Add(itemType + 4);
                Instantiate(UIHub.itemIcon, UIHub.ItemParent).GetComponent<Image>().sprite = UIHub.itemIconImage[(int)itemType + 4];
            }
        }
    }

    public void InitFlagment() {
        // Stage 0 starts with three Alt, and later stages give three Dee once that scene is known.
        // Each goes through GetFlagment, so the icon limit applies.
        if (GameFlags.curFlag().stageNum == 0) {
            for(int i = 0; i < 3; i++)
                GetFlagment(ItemType.Alt);
        } else if (GameController.isSceneKnown(EventName.対話_信頼の起点)){
            for(int i = 0; i < 3; i++)
                GetFlagment(ItemType.Dee);

        }
        SetItemBtn();
    }
    
    public void ItemAlt()
    {
        // Every item effect acts on the grid under focusNum.
        BlockCommon[] blockCommons = UIHub.GridControllers[GameFlags.curFlag().focusNum].BlockCommons;
        for (int i = 0; i < blockCommons.Length; i++)
        {
            if (blockCommons[i] != null && blockCommons[i].BlockSetting != null && blockCommons[i].BlockCategory == BlockCategory.Normal)
            {
                // Normal blocks jump to their right letter, and on stage 10 the letter also
                // cracks.
                blockCommons[i].BlockSetting.blockNum = blockCommons[i].BlockSetting.rightNum;

                if (GameFlags.curFlag().stageNum == 10)
                {
                    blockCommons[i].BlockSetting.LetterCrack();
                }
                blockCommons[i].BlockSetting.NormalBlock.horrowMain.startColor = blockCommons[i].BlockAsset.blockColor;
                blockCommons[i].BlockSetting.horrow.Play();
                blockCommons[i].BlockSetting.LineAppear();
            }
        }
        UseFlagment(ItemType.Alt);
        UIHub.ConsoleLogger.OutputLog("Use Alt Debris.");
    }

    public void ItemBsc()
    {
        BlockCommon[] blockCommons = UIHub.GridControllers[GameFlags.curFlag().focusNum].BlockCommons;
        for (int i = 0; i < blockCommons.Length; i++)
        {
            if (blockCommons[i] != null && blockCommons[i].BlockSetting != null && blockCommons[i].BlockSetting.NormalBlock != null)
            {
                blockCommons[i].BlockSetting.NormalBlock.StopRandomize();
                blockCommons[i].BlockSetting.NormalBlock.horrowMain.startColor = blockCommons[i].BlockAsset.blockColor;
                blockCommons[i].BlockSetting.horrow.Play();
            }
        }
        // This counts before consuming. At six or fewer BS this use breaks the full set, so the
        // EVBsc anchor is cleared along with it. With six BS and one BS_EV, timeStamp becomes 0
        // and UseFlagment also removes BS_EV; with twelve BS the anchor stays.
        if (itemStorage.Where(item => item == ItemType.BS).Count() <= 6)
        {
            timeStamp = 0;
        }
        UseFlagment(ItemType.BS);
        UIHub.ConsoleLogger.OutputLog("Use BS Debris.");
    }
    
    public void ItemCtrl()
    {
        if (itemStorage.Contains(ItemType.Ctrl))
        {
            // Every Ctrl is spent at once for ten turns each, so holding four lowers turnCount by
            // 40. All Ctrl_EV entries go too.
            GameFlags.curFlag().turnCount -= itemStorage.Where(item => item == ItemType.Ctrl).Count() * 10;
            itemStorage.RemoveAll(item => item == ItemType.Ctrl);
            itemStorage.RemoveAll(item => item == ItemType.Ctrl_EV);
            // Indexing while destroying works because Destroy is deferred to the end of the frame,
            // so children don't shift during the loop.
            for (int i = 0; i < UIHub.ItemParent.childCount; i++)
            {
                if (UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                    UIHub.itemIconImage[(int) ItemType.Ctrl] || UIHub.ItemParent.GetChild(i).gameObject.GetComponent<Image>().sprite ==
                    UIHub.itemIconImage[(int) ItemType.Ctrl + 4])
                {
                    Destroy(UIHub.ItemParent.GetChild(i).gameObject);
                }
            }
            SetItemBtn();
            UIHub.ConsoleLogger.OutputLog("Use Ctrl Debris.");
        }
    }

    /// <summary>
    /// Replaces the focused layer with a fresh copy of its prefab. As an iterator it does nothing
    /// unless it is run as a coroutine.
    /// </summary>
    public IEnumerator ItemDee()
    {
        // counter caps at 25 and feeds the lostMo bonus in GridController.SetBlock.
        if(StageController.counter < 25) {
            StageController.counter++;
        }
        
        var old = UIHub.TilePrefabs[GameFlags.curFlag().focusNum];

        foreach (BlockCommon blockCommon in old.GetComponentsInChildren<BlockCommon>())
        {
            // The outgoing layer is made untouchable, then slides 14 units down over one second
            // and is destroyed when the tween completes.
            blockCommon.touchable = false;
        }
        old.transform
            .DOLocalMoveY(-14, 1).SetEase(Ease.InSine)
            .OnComplete(() =>
            {
                Destroy(old);
            }).SetId(ID);
        
        UIHub.TilePrefabs[GameFlags.curFlag().focusNum] =
            Instantiate(UIHub.Tiles[GameFlags.curFlag().focusNum], UIHub.GridParent);
        var tile = UIHub.TilePrefabs[GameFlags.curFlag().focusNum];
        
        UIHub.GridControllers[GameFlags.curFlag().focusNum] =
            tile.GetComponent<GridController>();
        
        // Layers count down from the front: with three grids, focusNum 0 gets layerNum 3. That
        // value also gives the layer stage 10 section 1 and sets its sibling index.
        UIHub.GridControllers[GameFlags.curFlag().focusNum].layerNum =
            UIHub.GridControllers.Length - GameFlags.curFlag().focusNum;
        
        tile.transform.SetSiblingIndex(UIHub.GridControllers[GameFlags.curFlag().focusNum].layerNum);
        
        // The new grid's Start doesn't run inside Instantiate, so these assignments are in place
        // when it reads them. Setting isActivated to true makes its first SetBlockColor draw the
        // layer opaque.
        UIHub.GridControllers[GameFlags.curFlag().focusNum].StageController = StageController;
        UIHub.GridControllers[GameFlags.curFlag().focusNum].isActivated = true;
        
        UIHub.GridControllers[GameFlags.curFlag().focusNum].mode = StageController.viewMode;
        
        // Waits for the new grid's setup to finish before showing it.
        yield return new WaitUntil(()=>UIHub.GridControllers[GameFlags.curFlag().focusNum].setComplete == true);
        UIHub.TilePrefabs[GameFlags.curFlag().focusNum].SetActive(true);

        // Every jammer under GridParent is removed, inactive ones included, not only those of the
        // focused layer.
        var jammers = UIHub.GridParent.GetComponentsInChildren<JammerController>(true);
        foreach (var jammer in jammers)
        {
            Destroy(jammer.gameObject);
        }
        
        UseFlagment(ItemType.Dee);
        UIHub.ConsoleLogger.OutputLog("Use Dee Debris.");
    }

    public void EVAlt() {
        // OverClock mode takes precedence and is left in place.
        if(GameFlags.curFlag().mode != DuggerMode.Dee_OverClock) {
            GameFlags.curFlag().mode = DuggerMode.Altra;
        }
        UseFlagment(ItemType.Alt_EV);
        modeTimer++;
        UIHub.ConsoleLogger.OutputLog("Alt.Grok();");
    }

    public void EVBsc() {
        // This works in two presses. The first stores the current turn count as an anchor and
        // consumes nothing; the second restores it and spends BS_EV. Anchoring at turn 30 and
        // pressing again at turn 18 sets turnCount back to 30. A turnCount of 0 reads as no
        // anchor.
        if(timeStamp == 0) {
            timeStamp = GameFlags.curFlag().turnCount;
            UIHub.ConsoleLogger.OutputLog("BS.Anchor("+ timeStamp + ")");
        } else {
            GameFlags.curFlag().turnCount = timeStamp;
            timeStamp = 0;
            UseFlagment(ItemType.BS_EV);
            UIHub.ConsoleLogger.OutputLog("Anchored.");
        }
    }

    public void EVCtrl() {
        // This only opens the confirmation and consumes nothing here.
        UIHub.SubUIHub.confirm.SetActive(true);
        UIHub.ConsoleLogger.OutputLog("Ctrl.Flew();");
    }

    public void EVDee() {
        GameFlags.curFlag().mode = DuggerMode.Dee_OverClock;
        UseFlagment(ItemType.Dee_EV);
        UIHub.ConsoleLogger.OutputLog("OverClock();");
    }

    public void RecycleItem() {
        // Costs four turns per list entry, counting upgraded entries and the base entries kept
        // behind them. Six Alt plus one Alt_EV makes seven entries, lowering turnCount by 28.
        GameFlags.curFlag().turnCount -= itemStorage.Count * 4;
        for(int i = 0; i < UIHub.ItemParent.childCount; i++) {
            Destroy(UIHub.ItemParent.GetChild(i).gameObject);
        }
        itemStorage.Clear();
        SetItemBtn();
        UIHub.ConsoleLogger.OutputLog("Purge Debris.");
    }

    public void SetItemBtn()
    {
        // Loops over the four base types, whose upgraded buttons sit at index i + 4.
        for (int i = 0; i < 4; i++)
        {
            if (itemStorage.Contains((ItemType)i))
            {
                UIHub.itemBtnCover[i].SetActive(true);
                // Six or more of a type shows its upgraded button with the narrow button image;
                // fewer hides it and uses the wide image.
                if (itemStorage.Where(item => item == (ItemType)i).Count() >= 6)
                {
                    UIHub.itemBtnObject[i+4].SetActive(true);
                    UIHub.itemBtn[i].sprite = UIHub.itemBtnImage[i];
                }
                else
                {
                    UIHub.itemBtnObject[i + 4].SetActive(false);
                    UIHub.itemBtn[i].sprite = UIHub.wideBtnImage[i];
                }
            }
            else
            {
                UIHub.itemBtnCover[i].SetActive(false);
            }
        }
    }
}
