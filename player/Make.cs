// Helpers the scene builders use to create objects as the engine's scene and asset loader would.
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Make
{
    /// <summary>A plain object, under parent when given.</summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        return Place(go, parent, active);
    }

    /// <summary>A UI object (RectTransform), under parent when given.</summary>
    public static GameObject UI(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        return Place(go, parent, active);
    }

    static GameObject Place(GameObject go, Transform parent, bool active)
    {
        if (parent != null) go.transform.SetParent(parent);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>A prefab: an asset that runs nothing until it is instantiated.</summary>
    public static GameObject Prefab(string name, bool ui = false)
    {
        return ui ? EngineHost.NewPrefab(name, typeof(RectTransform)) : EngineHost.NewPrefab(name);
    }

    public static TextMeshProUGUI Text(string name, Transform parent, string text = "", bool active = true)
    {
        var t = UI(name, parent, active).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, bool active = true) =>
        UI(name, parent, active).AddComponent<Image>();

    /// <summary>An Image stretched over the screen (anchors from corner to corner): while it takes
    /// raycasts, it takes every tap behind it.</summary>
    public static Image Cover(string name, Transform parent, bool active = true)
    {
        var image = Image(name, parent, active);
        var rect = (RectTransform)image.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        return image;
    }

    /// <summary>A button (an Image and a Button) whose onClick calls the given method, with an optional label.</summary>
    public static Button Button(string name, Transform parent, UnityAction onClick, string label = null, bool active = true)
    {
        var image = Image(name, parent, active);
        var button = image.gameObject.AddComponent<Button>();
        button.onClick.AddPersistentListener(onClick);
        if (label != null) Text(name + "Label", image.transform, label);
        return button;
    }

    /// <summary>Missing art: a blank sprite with just a name.</summary>
    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static Sprite[] Sprites(string name, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Sprite($"{name}{i}");
        return sprites;
    }

    /// <summary>Missing sound: a blank clip with just a name.</summary>
    public static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>A text asset read from player/Assets/.</summary>
    public static TextAsset Asset(string path)
    {
        var file = Path.Combine(AppContext.BaseDirectory, "Assets", path);
        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
    }

    /// <summary>A ScriptableObject asset with its name.</summary>
    public static T Data<T>(string name) where T : ScriptableObject
    {
        var data = ScriptableObject.CreateInstance<T>();
        data.name = name;
        return data;
    }
}
