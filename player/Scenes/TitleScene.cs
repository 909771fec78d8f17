// The scene "Title" as the engine would load it: the objects that live across scenes (GameController
// with GameFlags, its canvas with CameraDepth and the save text, the camera, the event system, the
// input, the sound player; the music object), then OpenTitle with its buttons and credit panel.
// Loading Title again makes them again; GameController's and MusicSetting's Awake destroy the copies.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

public static class TitleScene
{
    public static void Build()
    {
        BuildLasting();

        var canvas = Make.UI("TitleCanvas");
        canvas.AddComponent<Canvas>();
        var title = canvas.AddComponent<OpenTitle>();
        Make.Button("Start", canvas.transform, title.GameStart, "スタート");
        Make.Button("Credit", canvas.transform, title.OpenCredit, "クレジット");
        title.Credit = Make.UI("CreditPanel", canvas.transform, active: false);
        Make.Text("CreditText", title.Credit.transform, "クレジット");
        Make.Button("CloseCredit", title.Credit.transform, title.CloseCredit, "とじる");
    }

    /// <summary>The objects that live across scenes; GameController keeps its whole object.</summary>
    static void BuildLasting()
    {
        var root = Make.Obj("GameController");
        var gameFlags = root.AddComponent<GameFlags>();
        var controller = root.AddComponent<GameController>();
        controller.tempIroiro = GameData.Iroiro;
        controller.tempStageInfo = GameData.Stages;
        controller.tempTalkEvent = GameData.Talk;
        controller.gameFlags = gameFlags;

        var cameraObj = Make.Obj("Main Camera", root.transform);
        cameraObj.tag = "MainCamera";
        var camera = cameraObj.AddComponent<Camera>();
        var cameraController = cameraObj.AddComponent<CameraController>();
        cameraObj.AddComponent<CameraSetting>();
        cameraController.mCamera = camera;
        cameraController.physics2D = cameraObj.AddComponent<Physics2DRaycaster>();

        var canvas = Make.UI("SystemCanvas", root.transform);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CameraDepth>();
        controller.textObj = Make.Text("SystemText", canvas.transform, "", active: false);

        Make.Obj("EventSystem", root.transform).AddComponent<EventSystem>();

        var actions = ScriptableObject.CreateInstance<InputActionAsset>();
        actions.AddAction("Click");
        Make.Obj("PlayerInput", root.transform).AddComponent<PlayerInput>().actions = actions;

        var sound = Make.Obj("SoundPlayer", root.transform);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundPlayer>();

        var music = Make.Obj("Music");
        music.tag = "Music";
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicSetting>();
    }
}
