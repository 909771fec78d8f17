/*
 * Runs one stage: it builds the stack of layer grids, tracks turns and score, and scores matched
 * lines on the focused layer. Awake instantiates the layers and sets the starting focus from the
 * shared state in GameFlags.curFlag(). LateUpdate then watches snapshots of turn count, turn limit
 * and score, and redraws the HUD only when one of them changed. Moves feed
 * TurnCount/TurnCountSeed, which advance turns, jammers and the secure actor. Line checks go
 * through ScoreTune to ScoreLine or LineGrok, and then to GetScore, whose delayed tweens all carry
 * the ID tag so OnDestroy can kill them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Needs its UIHub, JammerHost, ItemController and StageColorChanger references assigned before
/// Awake runs, because Awake uses them at once.
/// </summary>
public class StageController : MonoBehaviour
{
    public UIHub UIHub;
    public JammerHost JammerHost;
    public ItemController ItemController;

    public StageColorChanger StageColorChanger;

    /// <summary>
    /// Snapshot of the turn count taken by FlagInit; FlagCheck compares against it to detect a
    /// change.
    /// </summary>
    private int tempTurnCount;
    /// <summary>
    /// Snapshot of the stage turn limit; the starting 100 is overwritten by FlagInit in Awake.
    /// </summary>
    private int tempTurnLimit = 100;
    public int stageScore = 0;
    /// <summary>
    /// Snapshot of stageScore taken after FlagInit clamps it, so a score change triggers one HUD
    /// refresh.
    /// </summary>
    private int tempScore;

    /// <summary>
    /// One row per grid line (14) with four columns; SetKillCount fills it with hidden pop-up text
    /// objects.
    /// </summary>
    public GameObject[][] killCounts = new GameObject[14][];

    public int counter;

    /// <summary>
    /// Reset to false on every turn that has jammers; nothing else in this class sets it.
    /// </summary>
    public bool SEPlaying;

    /// <summary>
    /// Tween id shared by every delayed call here, so OnDestroy can kill them all in one call.
    /// </summary>
    private string ID = "stage";

    /// <summary>
    /// Counts calls to TurnCountSeed; unlike turnCount it is never reduced by scoring.
    /// </summary>
    public int turnLog;

    private string mission;

    /// <summary>
    /// Raises the score threshold at which SecureTurn spawns the secure actor.
    /// </summary>
    public int secureBonus;

    /// <summary>
    /// Viewer mode that GridMove reapplies to the newly focused layer after its zoom tween
    /// finishes.
    /// </summary>
    public ViewerMode viewMode;

    /// <summary>
    /// Turns remaining for display. On stage 2 before its first talk the limit is halved with
    /// integer division: a limit of 40 with turnCount 5 gives 40 / 2 - 5 = 15.
    /// </summary>
    private int TurnsLeft()
    {
        if (GameFlags.curFlag().stageNum == 2 && GameFlags.curFlag().stageTalkLv[2] == 0)
        {
            return (GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit / 2 - GameFlags.curFlag().turnCount);
        }

        return (GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit - GameFlags.curFlag().turnCount);
    }

    private void Awake()
    {
        // Tiles and jammer prefabs must be copied from the stage data first, because GridSetter
        // and JammerHost read them from UIHub.
        UIHub.Tiles = GameBase.StageInfo[GameFlags.curFlag().stageNum].Tiles;
        UIHub.jammerPrefab = GameBase.StageInfo[GameFlags.curFlag().stageNum].jammerPrefab;
        // Each stage starts at turn zero and in Deete mode, whatever state the last stage left.
        GameFlags.curFlag().turnCount = 0;
        GameFlags.curFlag().mode = DuggerMode.Deete;
        FlagInit();
        // GridSetter must run before TurnSet, which reads TilePrefabs.Length, and before
        // SetKillCount, which reads GridControllers[0].
        GridSetter();
        TurnSet();
        UIHub.canvas.worldCamera = FindAnyObjectByType<Camera>();
        SetKillCount();
        ItemController.InitFlagment();
        UIHub.alert.color = Color.white;

        // The first check keeps stage 10 out of the stageFlags lookup. Otherwise sprite 0 is used
        // once the next stage is unlocked, and the tiled sprite 1 is used while it is still
        // locked.
        if (GameFlags.curFlag().stageNum != 10 && GameFlags.curFlag().stageFlags[GameFlags.curFlag().stageNum + 1])
        {
            UIHub.windowImage.sprite = UIHub.windowSprites[0];
        }
        else
        {
            UIHub.windowImage.sprite = UIHub.windowSprites[1];
            UIHub.windowImage.type = Image.Type.Tiled;
        }

        // The purge button is shown only once the hacking dialogue scene has been seen.
        UIHub.PurgeBtnObject.SetActive(GameController.isSceneKnown(EventName.対話_ハッキング));

        stageScore = 0;
    }

    private void LateUpdate()
    {
        // The HUD is redrawn only when the turn count, turn limit or score differs from the last
        // snapshot; TurnSet takes a new snapshot through FlagInit.
        if (!FlagCheck())
        {
            TurnSet();

            // This uses the full stage limit, not the halved count that TurnsLeft shows on stage
            // 2.
            if (GameFlags.curFlag().turnCount >= GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit)
            {
                // Shows the game-over text, swaps the visible retry button and opens the result
                // panel. This is rechecked on every later change while the count stays at or over
                // the limit.
                UIHub.SubUIHub.scoreResult.text = "ゲームオーバー！";
                UIHub.SubUIHub.retryBtn[0].SetActive(false);
                UIHub.SubUIHub.retryBtn[1].SetActive(true);
                UIHub.SubUIHub.result.SetActive(true);
            }
        }

        // CanGoAhead is evaluated every frame, but the button is written only when its value
        // differs.
        if(UIHub.goAheadBtn.interactable != CanGoAhead())
        {
            UIHub.goAheadBtn.interactable = CanGoAhead();
        }
    }

    private void OnDestroy()
    {
        GameController.TweenKiller(ID);
    }

    public void PlaySE(AudioClip SE)
    {
        UIHub.AudioSource.clip = SE;
        UIHub.AudioSource.Play();
    }

    /// <summary>
    /// Decides whether the player may advance from the focused layer. Stage 10 defers to the
    /// layer's code state. Otherwise the last layer never allows it, and any other layer needs
    /// onSecure == 0 and at most 8 JammerController components under it.
    /// </summary>
    private bool CanGoAhead()
    {
        if(GameFlags.curFlag().stageNum == 10)
        {
            return(UIHub.StageCreater.ClearLayerCode(GameFlags.curFlag().focusNum));
        }

        if (GameFlags.curFlag().focusNum >= UIHub.TilePrefabs.Length - 1)
        {
            return (false);
        }

        GridController curGridController = UIHub.GridControllers[GameFlags.curFlag().focusNum];
        return (curGridController.onSecure == 0 && curGridController.GetComponentsInChildren<JammerController>().Length <= 8);
    }

    /// <summary>
    /// Checks all 14 lines of the focused layer. In Dee_OverClock every line is grokked whatever
    /// its colours. In Altra only linePos is grokked and the rest need a colour match. In every
    /// other mode all lines need a match. The HUD is then refreshed, and matched lines on the
    /// layers just above and below are cleared.
    /// </summary>
    public void ScoreTune(int linePos)
    {
        for (int i = 0; i < 14; i++)
        {
            if (GameFlags.curFlag().mode == DuggerMode.Dee_OverClock)
            {
                LineGrok(i);
            }
            else if(GameFlags.curFlag().mode == DuggerMode.Altra)
            {
                if(i == linePos)
                {
                    LineGrok(i);
                }
                else
                {
                    ScoreLine(i);
                }
            }
            else
            {
                ScoreLine(i);
            }
        }

        TurnSet();
        DestroyHorrowGrok(GameFlags.curFlag().focusNum + 1);
        DestroyHorrowGrok(GameFlags.curFlag().focusNum - 1);
    }

    /// <summary>
    /// Scores line i only when its non-item, non-letter blocks number 2 to 4 and share one
    /// startColor. One lone block never scores.
    /// </summary>
    public void ScoreLine(int i)
    {
        if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine != null)
        {
            BlockSetting[] lineBlocks = new BlockSetting[4];
            BlockSetting[] itemBlockSetting = new BlockSetting[4];
            int blockCount = 0;
            int itemCount = 0;

            // Sorts the four cells: items are collected for their fragment reward, letters are
            // ignored, and every other block joins the match check.
            for (int j = 0; j < 4; j++)
            {
                if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j] != null && UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>() != null)
                {
                    if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>().BlockCommon.BlockCategory == BlockCategory.Item)
                    {
                        itemBlockSetting[itemCount] = UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                        itemCount++;
                    }else if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>().BlockCommon.BlockCategory == BlockCategory.Letter)
                    {

                    }
                    else
                    {
                        lineBlocks[blockCount] = UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                        blockCount++;
                    }
                }
            }

            // GetScore clears touchable on the first block straight away, so a line that is still
            // waiting for its delayed destruction cannot score a second time.
            if (lineBlocks[0] != null && lineBlocks[0].BlockCommon.touchable)
            {
                if (blockCount == 2 && lineBlocks[0].startColor == lineBlocks[1].startColor)
                {
                    GetScore(i, lineBlocks, itemBlockSetting);
                }
                else if (blockCount == 3 && lineBlocks[0].startColor == lineBlocks[1].startColor && lineBlocks[0].startColor == lineBlocks[2].startColor)
                {
                    GetScore(i, lineBlocks, itemBlockSetting);
                }
                else if (blockCount == 4 && lineBlocks[0].startColor == lineBlocks[1].startColor && lineBlocks[0].startColor == lineBlocks[2].startColor && lineBlocks[0].startColor == lineBlocks[3].startColor)
                {
                    GetScore(i, lineBlocks, itemBlockSetting);
                }
            }
        }
    }

    /// <summary>
    /// Grok path: any line with at least one non-item block is scored without a colour check.
    /// Unlike ScoreLine, letter blocks count here, and the null check is on blockClone[i] rather
    /// than cloneLine.
    /// </summary>
    public void LineGrok(int i)
    {
        if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i] != null)
        {
            BlockSetting[] lineBlocks = new BlockSetting[4];
            BlockSetting[] itemBlockSetting = new BlockSetting[4];
            int blockCount = 0;
            int itemCount = 0;

            for (int j = 0; j < 4; j++)
            {
                if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j] != null && UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>() != null)
                {
                    if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>().BlockCommon.BlockCategory == BlockCategory.Item)
                    {
                        itemBlockSetting[itemCount] = UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                        itemCount++;
                    }
                    else
                    {
                        lineBlocks[blockCount] = UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                        blockCount++;
                    }
                }
            }
            
            if (lineBlocks[0] != null)
            {
                GetScore(i, lineBlocks, itemBlockSetting);
            }
        }
    }

    /// <summary>
    /// Scores and removes one line. Ordinary blocks add score and turn-refund seeds through the
    /// local DestroyBlock; JZ blocks add fragments and raise jzAdd, which multiplies both seeds.
    /// Destruction and the "GROK!" pop-ups are staggered in 0.2 s steps.
    /// </summary>
    private void GetScore(int i, BlockSetting[] lineBlocks, BlockSetting[] itemBlockSetting)
    {
        FocusSet(i);
        // killTime advances only for non-JZ blocks. The first block pops at 0.2 s, is destroyed at
        // 0.3 s and gets its mark at 0.6 s; the second pops at 0.4 s.
        int killTime = 1;
        float tSeed = 0;
        int sSeed = 0;
        int jzAdd = 1;
        for (int j = 0; j < lineBlocks.Length; j++)
        {
            // The trail is scheduled on the last array slot, so it fires once per scored line even
            // when that slot is empty.
            if (j == (lineBlocks.Length - 1))
            {
                DOVirtual.DelayedCall(0.2f, delegate { TrailSwipe(i); }).SetId(ID);
            }

            if (lineBlocks[j] != null)
            {
                BlockSetting tempBlockSetting = lineBlocks[j];
                BlockCommon tempBlockCommon = lineBlocks[j].BlockCommon;
                // Cleared at once rather than after the delay, so the pending line cannot match
                // again before it is destroyed.
                tempBlockCommon.touchable = false;

                if (tempBlockCommon.BlockCategory == BlockCategory.JZ)
                {
                    jzAdd++;
                    // Fragment gain falls with damage: damage 1 gives (4 - 1) * 10 = 30.
                    GameFlags.curFlag().jzFlagment += (4 - tempBlockSetting.damage) * 10;
                    DOVirtual.DelayedCall(0.2f * killTime + 0.1f, delegate { DestroyDelay(tempBlockSetting.gameObject); }).SetId(ID);
                    DOVirtual.DelayedCall(0.2f * killTime, delegate { tempBlockCommon.PopMessage("GROK?"); }).SetId(ID);
                }
                else
                {
                    DestroyBlock(lineBlocks[j], 0.2f * killTime + 0.1f);
                    SpriteRenderer tempSprite = tempBlockCommon.blockRenderer;
                    DOVirtual.DelayedCall(0.2f * killTime, delegate { tempBlockCommon.PopMessage("GROK!"); }).SetId(ID);
                    killTime++;
                    DOVirtual.DelayedCall(0.2f * killTime + 0.2f, delegate {
                        tempSprite.sprite = tempBlockCommon.BlockAsset.blockMark;
                        tempBlockCommon.seed = true;
                        tempBlockCommon.ChangeAppearance(viewMode);
                    }).SetId(ID);
                }
            }
        }
        for(int j = 0; j < itemBlockSetting.Length; j++)
        {
            if (itemBlockSetting[j] != null)
            {
                itemBlockSetting[j].ItemBlock.GetFlagmentItem();
            }
        }

        // DestroyBlock runs synchronously inside the loop, so sSeed and tSeed are complete by now.
        // With one JZ block jzAdd is 2: two Red blocks give tSeed 1.6, floored to 1, and refund 2
        // turns.
        stageScore += sSeed * jzAdd;
        GameFlags.curFlag().turnCount -= Mathf.FloorToInt(tSeed) * jzAdd;
        tSeed = 0;
        sSeed = 0;

        // On the tutorial stage, the first scored line advances the tutorial to step 7.
        if(GameFlags.curFlag().stageNum == 0)
        {
            UIHub.SubUIHub.TutorialPlayer.TutorialCoroutine(7);
        }

        // Local function so that it can add to the enclosing sSeed and tSeed. Jammer and letter
        // blocks are skipped entirely.
        void DestroyBlock(BlockSetting block, float blockKillTime)
        {
            if (block.BlockCommon.BlockCategory != BlockCategory.Jammer && block.BlockCommon.BlockCategory != BlockCategory.Letter)
            {
                // Score is added only while stageScore is under the 999999999 cap that FlagInit
                // enforces.
                if ((block.NoiseBlock == null || block.NoiseBlock.noise != Noise.None) && stageScore < 999999999)
                {
                    // A block in its correct slot adds straight to stageScore and is not
                    // multiplied by jzAdd. With (int)mode 1, stage 3 and damage 0, that adds 4 *
                    // 10000 * 1 * 3 = 120000. Stage 0 makes every term zero.
                    if (block.blockNum == block.rightNum)
                    {
                        stageScore += (4 - block.damage) * 10000 * (int)GameFlags.curFlag().mode * GameFlags.curFlag().stageNum;
                    }
                    else if (block.startColor == BlockType.Jammer)
                    {
                        sSeed += (4 - block.damage) * 100 * (int)GameFlags.curFlag().mode * GameFlags.curFlag().stageNum;
                        tSeed += 1f;
                    }
                    else if (block.startColor == BlockType.Red)
                    {
                        // Pricier colours return fewer turns: Jammer gives 1 turn, Red 0.8, Green
                        // 0.6 and Yellow 0.4 per block before flooring.
                        sSeed += (4 - block.damage) * 500 * (int)GameFlags.curFlag().mode * GameFlags.curFlag().stageNum;
                        tSeed += 0.8f;
                    }
                    else if (block.startColor == BlockType.Green)
                    {
                        sSeed += (4 - block.damage) * 1000 * (int)GameFlags.curFlag().mode * GameFlags.curFlag().stageNum;
                        tSeed += 0.6f;
                    }
                    else if (block.startColor == BlockType.Yellow)
                    {
                        sSeed += (4 - block.damage) * 5000 * (int)GameFlags.curFlag().mode * GameFlags.curFlag().stageNum;
                        tSeed += 0.4f;
                    }
                }

                DOVirtual.DelayedCall(blockKillTime, delegate { Destroy(block); }, true).SetId(ID);
            }
        }
    }

    private void TrailSwipe(int y)
    {
        GameObject trail = Instantiate(UIHub.trail, UIHub.GridParent);
        trail.transform.localPosition = new Vector3(-0.4f, y * -1 + 6, 0);
        trail.SetActive(true);
        trail.transform.DOMoveX(3.5f, 0.5f).SetRelative();
        UIHub.ConsoleLogger.OutputLog("Grok Data!");
    }

    /// <summary>
    /// Plays the focus sound, then places a marker on each non-item block of line y and removes
    /// each marker after 0.5 s.
    /// </summary>
    private void FocusSet(int y)
    {
        UIHub.AudioSource.PlayOneShot(UIHub.SE[0]);
        for (int i = 0; i < 4; i++)
        {
            if (UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[y].cloneLine[i] != null && UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[y].cloneLine[i].GetComponent<BlockSetting>().BlockCommon.BlockCategory != BlockCategory.Item)
            {
                GameObject focusPrefab = Instantiate(UIHub.focus, UIHub.SubUIHub.popParent);
                focusPrefab.GetComponent<RectTransform>().position = UIHub.GridControllers[GameFlags.curFlag().focusNum].blockClone[y].cloneLine[i].transform.position;
                DOVirtual.DelayedCall(0.5f, () => DestroyDelay(focusPrefab)).SetId(ID);
            }
        }
    }

    /// <summary>
    /// Redraws the HUD and then takes new snapshots through FlagInit, which is what stops
    /// LateUpdate from calling it again until something changes.
    /// </summary>
    public void TurnSet()
    {
        MissionSet();
        FlagInit();
        UIHub.texts[0].text = TurnsLeft().ToString("00");
        UIHub.texts[2].text = (GameFlags.curFlag().focusNum + 1).ToString("00") + "<size=16> / " + UIHub.TilePrefabs.Length.ToString("00") + "</size>";
        UIHub.texts[3].text = "スコア：" + stageScore.ToString("0") + "\n" + mission;
        // The red tint starts halfway through the limit. With limit 40 and turnCount 30, 2 - 30 /
        // 40 * 2 = 0.5, so the green and blue channels fall to half; at 20 or fewer turns used it
        // stays white.
        float alert = Mathf.Clamp(2f - (float)GameFlags.curFlag().turnCount / (float)GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit * 2f,0f,1f);
        UIHub.alert.color = new Color(1, alert, alert, 1);
        // Warns while the turns left are no more than the number of layers. The flash and sound
        // repeat on every HUD refresh in that range.
        if(TurnsLeft() <= UIHub.Tiles.Length)
        {
            StageColorChanger.GlitchFlash(0.5f);
            PlaySE(UIHub.SE[13]);
        }
        Set02Eventer();
    }

    /// <summary>
    /// Starts the stage-2 event when exactly 12 turns are left before the first talk and no
    /// tutorial panel is open. The halved TurnsLeft applies here.
    /// </summary>
    private void Set02Eventer()
    {
        if (GameFlags.curFlag().stageNum == 2 && GameFlags.curFlag().stageTalkLv[2] == 0 && !UIHub.SubUIHub.tutorial.activeSelf &&
            TurnsLeft() == 12)
        {
            StartCoroutine(UIHub.SubUIHub.TutorialPlayer.Set02Event());
        }
    }

    /// <summary>
    /// Builds the mission line for the HUD. Stages 0 and 1 always show the same text. Stage 10
    /// lists the focused layer's code digits on layers 0 to 8 and shows its own text on any higher
    /// layer. Other stages show one text until the next stage is unlocked and the stages 0–1 text
    /// after that.
    /// </summary>
    private void MissionSet()
    {
        if(GameFlags.curFlag().stageNum < 2)
        {
            mission = "ぶじにりだつする";
            return;
        }

        if(GameFlags.curFlag().stageNum == 10)
        {
            if (GameFlags.curFlag().focusNum < 9)
            {
                string codeDigits = "";
                for(int i = 0; i < UIHub.StageCreater.codes[GameFlags.curFlag().focusNum].sets.Length; i++)
                {
                    if (UIHub.StageCreater.codes[GameFlags.curFlag().focusNum].sets[i].codeCleared)
                    {
                        // Digits already cleared are wrapped in a grey rich-text colour tag, so
                        // they stay in place but look dimmed.
                        codeDigits += ("<color=#585858>" + UIHub.StageCreater.codes[GameFlags.curFlag().focusNum].sets[i].codeNum.ToString() + "</color>");
                    }
                    else
                    {
                        codeDigits += UIHub.StageCreater.codes[GameFlags.curFlag().focusNum].sets[i].codeNum.ToString();
                    }
                }
                mission = "コード：" + codeDigits;
            }else 
            {
                mission = "イータにふれる";
            }
            return;
        }

        if (!GameFlags.curFlag().stageFlags[GameFlags.curFlag().stageNum + 1])
        {
            mission = "さいごのレイヤーにすすむ";
        }
        else
        {
            mission = "ぶじにりだつする";
        }
    }

    /// <summary>
    /// Once placed, the secure actor acts only on turns when its grid is the active layer. Until
    /// then it spawns on the focused layer once the score passes 1000000 + secureBonus.
    /// </summary>
    private void SecureTurn()
    {
        if(UIHub.SecureActor.onGrid != null)
        {
            if (UIHub.SecureActor.onGrid.isActivated)
            {
                UIHub.SecureActor.SecureAction();
            }
        }
        else
        {
            if (stageScore > 1000000f + secureBonus)
            {
                // The secure type rises every three stages: stage 5 gives 5 / 3 + 1 = 2.
                UIHub.SecureActor.secNum = (Secure)(GameFlags.curFlag().stageNum / 3 + 1);
                UIHub.SecureActor.Init(GameFlags.curFlag().focusNum);
            }
        }
    }

    /// <summary>
    /// Clamps the score to 999999999 before snapshotting it, so the cap itself never counts as a
    /// change.
    /// </summary>
    private void FlagInit()
    {
        tempTurnCount = GameFlags.curFlag().turnCount;
        tempTurnLimit = GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit;
        if (stageScore >= 999999999)
        {
            stageScore = 999999999;
        }
        tempScore = stageScore;
    }

    private bool FlagCheck()
    {
        return tempTurnCount == GameFlags.curFlag().turnCount && tempTurnLimit == GameBase.StageInfo[GameFlags.curFlag().stageNum].turnLimit && tempScore == stageScore;
    }

    /// <summary>
    /// Instantiates every layer, links each controller back to this stage and picks the starting
    /// focus. Layers in front of the focus are enlarged to 1.1 and layers behind it are shrunk to
    /// 0.9, then hidden, which matches the end states of GridMove's tweens.
    /// </summary>
    private void GridSetter()
    {
        UIHub.TilePrefabs = new GameObject[UIHub.Tiles.Length];
        UIHub.GridControllers = new GridController[UIHub.Tiles.Length];

        for (int i = 0; i < UIHub.Tiles.Length; i++)
        {
            // Instantiated from the last index down, so index 0 ends up as the last child of
            // GridParent.
            UIHub.TilePrefabs[UIHub.Tiles.Length - 1 - i] = Instantiate(UIHub.Tiles[UIHub.Tiles.Length - 1 - i], UIHub.GridParent);
        }

        for (int i = 0; i < UIHub.GridControllers.Length; i++)
        {
            UIHub.GridControllers[i] = UIHub.TilePrefabs[i].GetComponent<GridController>();
            UIHub.GridControllers[i].StageController = this;

            // layerNum counts down from the top: with 5 tiles, index 0 gets 5 and index 4 gets 1.
            UIHub.GridControllers[i].layerNum = UIHub.GridControllers.Length - i;
        }

        if (GameFlags.curFlag().stageNum ==1 && GameFlags.curFlag().stageTalkLv[1] == 0)
        {
            // The tutorial and stage 1 before its first talk start in the middle layer: 5 tiles
            // give focus 2.
            GameFlags.curFlag().focusNum = UIHub.Tiles.Length / 2;
        }
        else if (GameFlags.curFlag().stageNum == 0)
        {
            GameFlags.curFlag().focusNum = UIHub.Tiles.Length / 2;
        }
        else
        {
            GameFlags.curFlag().focusNum = 0;
        }

        for (int i = 0; i < UIHub.TilePrefabs.Length; i++)
        {
            if (i == GameFlags.curFlag().focusNum)
            {
                UIHub.TilePrefabs[GameFlags.curFlag().focusNum].SetActive(true);
                UIHub.GridControllers[GameFlags.curFlag().focusNum].isActivated = true;
                UIHub.GridControllers[GameFlags.curFlag().focusNum].SetBlockColor();
            }
            else if (i < GameFlags.curFlag().focusNum)
            {
                if (UIHub.TilePrefabs[i] != null && UIHub.TilePrefabs[i].activeSelf)
                {
                    GameObject tempObj = UIHub.TilePrefabs[i];
                    tempObj.GetComponent<GridController>().isActivated = false;
                    tempObj.transform.localScale = Vector3.one * 1.1f;
                    tempObj.SetActive(false);
                }
            }
            else
            {
                if (UIHub.TilePrefabs[i] != null && UIHub.TilePrefabs[i].activeSelf)
                {
                    GameObject tempObj = UIHub.TilePrefabs[i];
                    tempObj.GetComponent<GridController>().isActivated = false;
                    tempObj.transform.localScale = Vector3.one * 0.9f;
                    tempObj.SetActive(false);
                }
            }
            UIHub.GridControllers[i].SetBlockColor();
        }
    }

    /// <summary>
    /// A positive dir moves the focus to a lower index. On stages above 1 other than 10, each move
    /// also spawns a random jammer.
    /// </summary>
    public void GridFocus(int dir)
    {
        if (GameFlags.curFlag().stageNum > 1 && GameFlags.curFlag().stageNum != 10)
        {
            JammerHost.JammerAppear(UnityEngine.Random.Range(0, UIHub.jammerPrefab.Length), false);
        }

        GridMove(GameFlags.curFlag().focusNum - dir);
    }

    /// <summary>
    /// Clears the old layer's viewer mode, then zooms the new focus back to scale 1 and restores
    /// viewMode once its tween ends. The other visible layers grow or shrink as they fade out. The
    /// destination is written before the loop, so the loop compares every layer against the new
    /// focus.
    /// </summary>
    public void GridMove(int destination)
    {
        SetViewerMode(GameFlags.curFlag().focusNum, ViewerMode.None);

        GameFlags.curFlag().focusNum = destination;

        for (int i = 0; i < UIHub.TilePrefabs.Length; i++)
        {
            if (i == GameFlags.curFlag().focusNum)
            {
                UIHub.TilePrefabs[GameFlags.curFlag().focusNum].transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.Linear).OnComplete(() => SetViewerMode(GameFlags.curFlag().focusNum, viewMode));
                UIHub.TilePrefabs[GameFlags.curFlag().focusNum].SetActive(true);
                UIHub.GridControllers[GameFlags.curFlag().focusNum].isActivated = true;

                if (GameFlags.curFlag().stageNum == 10)
                {
                    UIHub.StageCreater.BGSetting(i + 1);
                }

                // Reaching the last layer unlocks the next stage once. The flag check keeps the
                // sound and log from repeating, and stage 10 is excluded.
                if (GameFlags.curFlag().stageNum != 10 && GameFlags.curFlag().focusNum == UIHub.TilePrefabs.Length - 1 && !GameFlags.curFlag().stageFlags[GameFlags.curFlag().stageNum + 1])
                {
                    GameFlags.curFlag().stageFlags[GameFlags.curFlag().stageNum + 1] = true;
                    UIHub.ConsoleLogger.OutputLog("Next Stage Anchored!");
                    UIHub.windowImage.sprite = UIHub.windowSprites[0];
                    PlaySE(UIHub.SE[2]);
                }
            }
            else if (i < GameFlags.curFlag().focusNum)
            {
                if (UIHub.TilePrefabs[i] != null && UIHub.TilePrefabs[i].activeSelf)
                {
                    GameObject tempObj = UIHub.TilePrefabs[i];
                    tempObj.GetComponent<GridController>().isActivated = false;
                    // The completion callback checks for null because the layer may be destroyed
                    // before the 0.2 s tween ends.
                    tempObj.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetEase(Ease.Linear).OnComplete(() => { if (tempObj != null) { tempObj.SetActive(false); } });
                }
            }
            else
            {
                if (UIHub.TilePrefabs[i] != null && UIHub.TilePrefabs[i].activeSelf)
                {
                    GameObject tempObj = UIHub.TilePrefabs[i];
                    tempObj.GetComponent<GridController>().isActivated = false;
                    tempObj.transform.DOScale(Vector3.one * 0.9f, 0.2f).SetEase(Ease.Linear).OnComplete(() => { if (tempObj != null) { tempObj.SetActive(false); } });
                }
            }
            UIHub.GridControllers[i].SetBlockColor();
        }

        UIHub.texts[2].text = (GameFlags.curFlag().focusNum + 1).ToString("00") + "<size=16> / " + UIHub.TilePrefabs.Length.ToString("00") + "</size>";
        UIHub.SecureActor.ActivateSetting();
    }

    /// <summary>
    /// Clears matching lines on a neighbouring layer at once and gives no score. It runs after
    /// scoring, so matches on hidden layers do not wait for a visit. Out-of-range layers and the
    /// tutorial stage are ignored.
    /// </summary>
    private void DestroyHorrowGrok(int layer)
    {
        if(GameFlags.curFlag().stageNum == 0)
        {
            return;
        }

        if (layer >= 0 && layer < UIHub.GridControllers.Length)
        {
            for (int i = 0; i < 14; i++)
            {
                if (UIHub.GridControllers[layer].blockClone[i] != null)
                {
                    BlockSetting[] lineBlocks = new BlockSetting[4];
                    int blockCount = 0;

                    // Non-block children are skipped so that blockCount counts only real blocks.
                    // If a line has more than 4 blocks, the lineBlocks array overflows.
                    for (int j = 0; j < UIHub.GridControllers[layer].blockClone[i].cloneLine.Length; j++)
                    {
                        if (UIHub.GridControllers[layer].blockClone[i].cloneLine[j] != null && UIHub.GridControllers[layer].blockClone[i].cloneLine[j].GetComponent<BlockSetting>() != null)
                        {
                            lineBlocks[blockCount] = UIHub.GridControllers[layer].blockClone[i].cloneLine[j].GetComponent<BlockSetting>();
                            blockCount++;
                        }
                    }

                    // Unlike ScoreLine, items and letters count toward the match here, and
                    // touchable is not checked.
                    if (blockCount == 2 && lineBlocks[0].startColor == lineBlocks[1].startColor)
                    {
                        DestroyDelay(lineBlocks[0].gameObject);
                        DestroyDelay(lineBlocks[1].gameObject);
                    }
                    else if (blockCount == 3 && lineBlocks[0].startColor == lineBlocks[1].startColor && lineBlocks[0].startColor == lineBlocks[2].startColor)
                    {
                        DestroyDelay(lineBlocks[0].gameObject);
                        DestroyDelay(lineBlocks[1].gameObject);
                        DestroyDelay(lineBlocks[2].gameObject);
                    }
                    else if (blockCount == 4 && lineBlocks[0].startColor == lineBlocks[1].startColor && lineBlocks[0].startColor == lineBlocks[2].startColor && lineBlocks[0].startColor == lineBlocks[3].startColor)
                    {
                        DestroyDelay(lineBlocks[0].gameObject);
                        DestroyDelay(lineBlocks[1].gameObject);
                        DestroyDelay(lineBlocks[2].gameObject);
                        DestroyDelay(lineBlocks[3].gameObject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scheduled callbacks may fire after the object is already gone; Unity's overloaded null check
    /// makes that a no-op.
    /// </summary>
    public void DestroyDelay(GameObject obj)
    {
        if (obj != null)
        {
            Destroy(obj);
        }
    }

    /// <summary>
    /// While a Stage07Freeze gimmick exists, no turn passes here; a call with count set starts its
    /// freeze count instead. The flash plays in either case.
    /// </summary>
    public void TurnCount(bool tf = true, bool count = false)
    {
        UIHub.StageColorChanger.GlitchFlash(0.04f);
        if (UIHub.GimmickSetter.Stage07Freeze != null)
        {
            if (count)
            {
                StartCoroutine(UIHub.GimmickSetter.Stage07Freeze.FreezeCount());
            }
        }
        else
        {
            TurnCountSeed(tf);
        }
    }

    /// <summary>
    /// Advances one turn, or four in Dee_OverClock, then ages the mode timer and moves jammers.
    /// Passing false for tf keeps the turn but skips the jammer move and spawn.
    /// </summary>
    public void TurnCountSeed(bool tf = true)
    {
        if (GameFlags.curFlag().mode == DuggerMode.Dee_OverClock)
        {
            GameFlags.curFlag().turnCount += 4;
        }
        else
        {
            GameFlags.curFlag().turnCount++;
        }

        turnLog++;
        // A running mode timer goes up once per turn and resets the mode to Deete on the turn
        // after it passes 10. A timer started at 1 resets on its 11th turn.
        if (ItemController.modeTimer > 0)
        {
            if(ItemController.modeTimer > 10)
            {
                GameFlags.curFlag().mode = DuggerMode.Deete;
                ItemController.modeTimer = 0;
            }else
            {
                ItemController.modeTimer++;
            }
        }

        if (UIHub.jammerPrefab.Length != 0)
        {
            if (tf)
            {
                JammerHost.JammerTurn();
                JammerHost.JammerAppear(UnityEngine.Random.Range(0, UIHub.jammerPrefab.Length), false);
            }
            SEPlaying = false;
        }
        // The secure actor is updated on every counted turn, even on stages without jammers.
        SecureTurn();
    }

    /// <summary>
    /// Grid cell (j, i) maps to world position (j, -i). The pop-ups are cloned from layer 0's pop
    /// prefab, so GridSetter must already have run.
    /// </summary>
    private void SetKillCount()
    {
        for (int i = 0; i < 14; i++)
        {
            killCounts[i] = new GameObject[4];
            for (int j = 0; j < 4; j++)
            {
                killCounts[i][j] = Instantiate(UIHub.GridControllers[0].pop, UIHub.GridView);
                killCounts[i][j].GetComponent<TextMeshProUGUI>().fontSize = 20;
                killCounts[i][j].transform.position = new Vector3(j, -1 * i);
                killCounts[i][j].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Indexes past the last layer are ignored, and so is setting the same mode twice. Storm blocks
    /// keep their look whatever the mode.
    /// </summary>
    public void SetViewerMode(int i, ViewerMode mode)
    {
        if (UIHub.TilePrefabs.Length - 1 < i || UIHub.GridControllers[i].mode == mode)
        {
            return;
        }

        UIHub.GridControllers[i].mode = mode;
        
        for (int j = 0; j < UIHub.GridControllers[i].BlockCommons.Length; j++)
        {
            if (UIHub.GridControllers[i].BlockCommons[j] != null && !UIHub.GridControllers[i].BlockCommons[j].isStorm)
            {
                UIHub.GridControllers[i].BlockCommons[j].ChangeAppearance(mode);
            }
        }
    }
}
