// The Stage scene's prefabs, made once as the engine would load them: each stage's grid layers
// (GridController with its posOrder layout from Assets/stage/; stage 0's layer holds its
// TutorialBlocks, stage 10's last layer holds Eta), the block, the item block, jammers 1 to 6, the
// secure, and the pop-up, trail, focus, HP panel, link panel, item icon, pause window and letter
// the stage scripts instantiate. Layout rows: a letter is a block, J or Z a JZ block, a digit the
// item block of that ItemType, a lower-case letter a letter block (stage 10's codes).
using System.Collections.Generic;
using System.Linq;
using SpriteGlow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StagePrefabs
{
    /// <summary>Stage 10's layers with a letter code; Eta's layer comes after them.</summary>
    public const int CodeLayers = 9;
    /// <summary>Layers of every other stage.</summary>
    public const int LayerCount = 3;

    static readonly Dictionary<int, GameObject[]> layers = new Dictionary<int, GameObject[]>();
    static GameObject[] jammers;
    static GameObject secure, block, itemBlock, pop, trail, focus, hpPanel, linkPanel, itemIcon, pauseWindow, letter;
    static BlockAsset[] nBlock, sBlock, iBlock;
    static BlockAsset eBlock;

    static readonly Color[] Colours = { new Color(0f, 0f, 1f), new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(1f, 1f, 0f) };

    /// <summary>The grid layers of a stage, as StageInfo.Tiles holds them.</summary>
    public static GameObject[] Layers(int stage)
    {
        if (!layers.TryGetValue(stage, out var tiles))
        {
            if (stage == 10)
            {
                var code = Layer("Layer10", "stage/stage10.txt");
                var last = Layer("Layer10Eta", "stage/stage10.txt");
                AddEta(last);
                tiles = Enumerable.Repeat(code, CodeLayers).Append(last).ToArray();
            }
            else
            {
                var layer = Layer($"Layer{stage:00}", "stage/layout.txt");
                if (stage == 0) AddTutorialBlocks(layer);
                tiles = Enumerable.Repeat(layer, LayerCount).ToArray();
            }
            layers[stage] = tiles;
        }
        return tiles;
    }

    /// <summary>Jammers as UIHub.jammerPrefab is indexed: index i is Jammer i + 1.</summary>
    public static GameObject[] Jammers()
    {
        return jammers ??= Enumerable.Range(1, 6).Select(n => JammerPrefab((Jammer)n)).ToArray();
    }

    /// <summary>SecureInfo.securePrefab: the boss's figure, which SecureActor triggers.</summary>
    public static GameObject Secure() => secure ??= Prefab<Animator>("Secure", ui: false);

    public static GameObject Pop() => pop ??= Prefab<TextMeshProUGUI>("pop");
    public static GameObject Focus() => focus ??= Make.Prefab("focus", ui: true);
    public static GameObject HPPanel() => hpPanel ??= Prefab<Animator>("hpPanel");
    public static GameObject LinkPanel() => linkPanel ??= Make.Prefab("linkPanel", ui: true);
    public static GameObject ItemIcon() => itemIcon ??= Prefab<Image>("itemIcon");

    /// <summary>StageController.TrailSwipe's sweep.</summary>
    public static GameObject Trail() => trail ??= Make.Prefab("trail");

    /// <summary>PauseController's window.</summary>
    public static GameObject PauseWindow()
    {
        if (pauseWindow == null)
        {
            pauseWindow = Make.Prefab("PauseWindow", ui: true);
            Make.Text("PauseText", pauseWindow.transform, "PAUSE");
        }
        return pauseWindow;
    }

    // ---------------- layers ----------------

    static GameObject Layer(string name, string layout)
    {
        var layer = Make.Prefab(name);
        var grid = layer.AddComponent<GridController>();
        grid.blockParent = Make.Obj("Blocks", layer.transform);
        grid.ParticleObj = Make.Obj("Particle", layer.transform);
        grid.Particle = grid.ParticleObj.AddComponent<ParticleSystem>();
        grid.subParticleObj = Make.Obj("SubParticle", grid.ParticleObj.transform);
        grid.subParticleObj.AddComponent<ParticleSystem>();
        grid.posOrder = Make.Asset(layout);
        grid.block = Block(item: false);
        grid.item = Block(item: true);
        grid.pop = Pop();
        grid.blockClone = Enumerable.Range(0, 14).Select(i => new BlockClone { cloneLine = new GameObject[0] }).ToArray();
        MakeAssets();
        grid.nBlock = nBlock;
        grid.sBlock = sBlock;
        grid.iBlock = iBlock;
        grid.eBlock = eBlock;
        return layer;
    }

    /// <summary>Stage 0's blocks, placed as SetTutorialBlock expects: (number, row, column, colour).
    /// Blocks 4 and 5 are single; block 6 turns green on its first dig and groks its line; block 8
    /// ends the tutorial. A tap on blocks 4 to 6 moves the tutorial on (TapBlock to NextStep).</summary>
    static void AddTutorialBlocks(GameObject layer)
    {
        var grid = layer.GetComponent<GridController>();
        var placed = new (int num, int y, int x, BlockType colour)[]
        {
            (4, 0, 0, BlockType.Blue), (5, 1, 0, BlockType.Red), (6, 2, 0, BlockType.Red),
            (0, 2, 1, BlockType.Green), (8, 3, 0, BlockType.Yellow),
        };
        foreach (var line in grid.blockClone) line.cloneLine = new GameObject[4];
        var commons = new List<BlockCommon>();
        foreach (var (num, y, x, colour) in placed)
        {
            var go = Make.Obj($"TutorialBlock{num}", grid.blockParent.transform);
            go.transform.localPosition = new Vector3(x, -y, 0);
            var setting = NewBlock(go, item: false);
            setting.GridController = grid;
            setting.startColor = colour;
            setting.rightNum = Alphabet.A;
            setting.blockNum = Alphabet.B;
            setting.BlockCommon.GridController = grid;
            setting.BlockCommon.BlockAsset = nBlock[(int)colour];
            setting.BlockCommon.x = x;
            setting.BlockCommon.y = y;
            var tutorialBlock = go.AddComponent<TutorialBlock>();
            tutorialBlock.blockNum = num;
            tutorialBlock.BlockSetting = setting;
            if (num < 7) setting.TapBlock.AddPersistentListener(tutorialBlock.NextStep);
            grid.blockClone[y].cloneLine[x] = go;
            commons.Add(setting.BlockCommon);
        }
        grid.BlockCommons = commons.ToArray();
    }

    /// <summary>Eta on stage 10's last layer: a tap plays the final talk.</summary>
    static void AddEta(GameObject layer)
    {
        var eta = Make.Obj("Eta", layer.transform);
        eta.transform.localPosition = new Vector3(1.5f, -7f, 0);
        eta.AddComponent<SpriteRenderer>().sprite = Make.Sprite("eta");
        var talker = eta.AddComponent<EtaTalker>();
        talker.letterPrefab = Letter();
        talker.ParticleObj = Make.Obj("EtaParticle", eta.transform);
        talker.ParticleObj.AddComponent<ParticleSystem>();
        talker.subParticleObj = Make.Obj("EtaSubParticle", talker.ParticleObj.transform);
        talker.subParticleObj.AddComponent<ParticleSystem>();
    }

    // ---------------- blocks ----------------

    /// <summary>The block prefab, or the item block's.</summary>
    static GameObject Block(bool item)
    {
        ref GameObject prefab = ref item ? ref itemBlock : ref block;
        if (prefab == null)
        {
            prefab = Make.Prefab(item ? "ItemBlock" : "Block");
            NewBlock(prefab, item);
        }
        return prefab;
    }

    /// <summary>A block's parts on go: sprite, BlockSetting, BlockCommon, the animator it shows while
    /// animating, the grid cover, the particles; a NormalBlock with its outline, or an ItemBlock.</summary>
    static BlockSetting NewBlock(GameObject go, bool item)
    {
        var renderer = go.AddComponent<SpriteRenderer>();
        var setting = go.AddComponent<BlockSetting>();
        var common = go.AddComponent<BlockCommon>();
        setting.BlockCommon = common;
        common.BlockSetting = setting;
        common.blockRenderer = renderer;
        common.Animator = Make.Obj("Anim", go.transform, active: false).AddComponent<Animator>();
        common.gridCover = Make.Obj("Cover", go.transform, active: false);
        common.gridCoverRenderer = common.gridCover.AddComponent<SpriteRenderer>();
        common.gridCoverAnimator = common.gridCover.AddComponent<Animator>();
        setting.horrow = Make.Obj("Horrow", go.transform).AddComponent<ParticleSystem>();
        if (item)
        {
            var itemBlock = go.AddComponent<ItemBlock>();
            itemBlock.BlockSetting = setting;
            itemBlock.BlockCommon = common;
            itemBlock.gotten = Make.Clip("se_gotten");
            setting.ItemBlock = itemBlock;
            common.BlockCategory = BlockCategory.Item;
        }
        else
        {
            setting.SpriteGlowEffect = go.AddComponent<SpriteGlowEffect>();
            setting.NormalBlock = go.AddComponent<NormalBlock>();
        }
        return setting;
    }

    /// <summary>The block assets a layer uses: four colours, J and Z, eight items, the letters.</summary>
    static void MakeAssets()
    {
        if (nBlock != null) return;
        nBlock = Enumerable.Range(0, 4).Select(c => Asset($"Block_{(BlockType)c}", Colours[c], 0, 0)).ToArray();
        sBlock = new[] { Asset("Block_J", Color.white, 5, 3), Asset("Block_Z", Color.white, 5, 3) };
        iBlock = Enumerable.Range(0, 8).Select(i => Asset($"Item_{(ItemType)i}", Color.white, 1, 3)).ToArray();
        for (int i = 0; i < 8; i++) iBlock[i].itemNum = (ItemType)i;
        eBlock = Asset("Block_Letter", Color.white, 26, 1);
    }

    static BlockAsset Asset(string name, Color colour, int images, int damages)
    {
        var asset = Make.Data<BlockAsset>(name);
        asset.blockColor = colour;
        asset.blockMark = Make.Sprite(name + "_mark");
        asset.sImage = GameData.Infos(name + "_", images, damages);
        return asset;
    }

    // ---------------- jammers and small prefabs ----------------

    static GameObject JammerPrefab(Jammer kind)
    {
        var go = Make.Prefab(kind.ToString());
        var renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Make.Sprite("jammer_" + kind);
        var animator = go.AddComponent<Animator>();
        var common = go.AddComponent<BlockCommon>();
        common.BlockCategory = BlockCategory.Jammer;
        common.blockRenderer = renderer;
        common.Animator = animator;
        var jammer = go.AddComponent<JammerController>();
        jammer.Animator = animator;
        jammer.jammerNum = kind;
        jammer.SpriteRenderer = renderer;
        jammer.BlockCommon = common;
        jammer.appear = Make.Clip("se_jammer_appear");
        jammer.act = Make.Clip("se_jammer_act");
        jammer.delete = Make.Clip("se_jammer_delete");
        return go;
    }

    /// <summary>One of EtaTalker's floating letters.</summary>
    static GameObject Letter()
    {
        if (letter == null)
        {
            letter = Make.Prefab("letter", ui: true);
            var letters = letter.AddComponent<EtaLetters>();
            letters.text = letter.AddComponent<TextMeshProUGUI>();
            letters.letters = new[] { "E", "T", "A" };
        }
        return letter;
    }

    /// <summary>A prefab with the one component the scripts look up on it.</summary>
    static GameObject Prefab<T>(string name, bool ui = true) where T : Component
    {
        var prefab = Make.Prefab(name, ui);
        prefab.AddComponent<T>();
        return prefab;
    }
}
