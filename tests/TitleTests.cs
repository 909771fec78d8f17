// The start: the title, its start button, the credits panel, save and load, and the fade
// of a scene change, through the player.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TitleTests
{
    /// <summary>
    /// Reads the name of the active scene from SceneManager, so the tests can tell which side of a
    /// scene change the game is on.
    /// </summary>
    static string Scene() => SceneManager.GetActiveScene().name;

    [Fact]
    public void StartShowsTheTitleWithItsMusic() => Sandbox.Run(() =>
    {
        // Player.Start takes the folder used for saves; every test here except the save test gets
        // its folder from Sandbox.SaveFolder.
        Player.Start(Sandbox.SaveFolder());
        var look = Player.Run("look");
        Assert.Contains("scene: Title", look);
        Assert.Contains("tap Start", look);
        Assert.Contains("tap Credit", look);
        // The CloseCredit button is listed only while the credits panel is open, as the credits
        // test shows, so here it proves the panel starts closed.
        Assert.DoesNotContain("tap CloseCredit", look);
        var music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
        Assert.Equal("bgm_タイトル", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void TitleStartGoesToStageOnANewSave() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Assert.Contains("scene: Stage", Sandbox.TapStart());
        // On a new save the flags start at stage number zero.
        Assert.Equal(0, GameFlags.curFlag().stageNum);
    });

    [Fact]
    public void TitleLoadedAgainKeepsOneOfEachLastingObject() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        // These instances are captured before the reload so that Assert.Same can show the reloaded
        // Title kept these same objects and made no duplicates.
        var controller = UnityEngine.Object.FindFirstObjectByType<GameController>();
        var music = UnityEngine.Object.FindFirstObjectByType<MusicSetting>();
        // One second lets the opening fade finish, as the fade test checks with canvasCleared.
        Player.Run("wait 1");
        FadeManager.FadeName("Title");
        Player.Run("wait 1");
        Assert.Equal("Title", Scene());
        Assert.Same(controller, UnityEngine.Object.FindObjectsByType<GameController>(FindObjectsSortMode.None).Single());
        Assert.Same(music, UnityEngine.Object.FindObjectsByType<MusicSetting>(FindObjectsSortMode.None).Single());
        Assert.Single(UnityEngine.Object.FindObjectsByType<GameFlags>(FindObjectsSortMode.None));
        Assert.Contains("tap Start", Player.Run("look"));
        Assert.Empty(EngineHost.Errors);
    });

    [Fact]
    public void CreditsPanelOpensAndCloses() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Run("tap Credit");
        Assert.Contains("tap CloseCredit", Player.Run("look"));
        Player.Run("tap CloseCredit");
        Assert.DoesNotContain("tap CloseCredit", Player.Run("look"));
    });

    [Fact]
    public void SaveIsWrittenAndTheNextStartLoadsIt()
    {
        // The folder is kept in AppContext so both Sandbox.Run calls, the one that writes the save
        // and the one that loads it, start the player on the same folder.
        AppContext.SetData("TitleTests.save", Sandbox.SaveFolder());
        Sandbox.Run(() =>
        {
            Player.Start((string)AppContext.GetData("TitleTests.save"));
            // On the first start no LOADING text is shown; the second run expects it once the save
            // file exists.
            Assert.DoesNotContain("LOADING", Player.Run("look"));
            // Marking this event as known gives the save something to carry, which the second run
            // checks with isSceneKnown.
            GameController.AddScene(EventName.独白_誰かの決意);
            UnityEngine.Object.FindFirstObjectByType<GameController>().SaveMethod();
            Assert.Contains("text SystemText: DATASAVE", Player.Run("look"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "SaveFile.es3")));
        });
        Sandbox.Run(() =>
        {
            Player.Start((string)AppContext.GetData("TitleTests.save"));
            Assert.Contains("text SystemText: LOADING", Player.Run("look"));
            Assert.True(GameController.isSceneKnown(EventName.独白_誰かの決意));
            // With a save loaded, Start leads to Home instead of Stage as on a new save.
            Assert.Contains("scene: Home", Sandbox.TapStart());
        });
    }

    [Fact]
    public void SceneChangeFadesTheCoverAndTheMusic() => Sandbox.Run(() =>
    {
        Player.Start(Sandbox.SaveFolder());
        Player.Run("wait 1");
        Assert.True(FadeManager.canvasCleared());
        var music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();

        Player.Run("tap Start");
        // At 0.1 s the fade is partway, at 0.25 s the Stage scene is up under full black, and 0.5
        // s later the cover has cleared.
        Player.Run("wait 0.1");
        // The cover darkens and the music fades out; the scene waits for the fade.
        Assert.False(FadeManager.canvasCleared());
        // The 0.01 to 0.99 range leaves out both ends, so alpha and volume must be caught
        // mid-fade.
        Assert.InRange(FadeManager.fadeImage.color.a, 0.01f, 0.99f);
        Assert.InRange(music.volume, 0.01f, 0.99f);
        Assert.Equal("Title", Scene());

        Player.Run("wait 0.15");
        // The music has stopped, the next scene is loaded under a black cover.
        Assert.Equal("Stage", Scene());
        Assert.False(FadeManager.canvasCleared());
        // An alpha of exactly 1 means the cover is fully opaque while the new scene loads.
        Assert.Equal(1f, FadeManager.fadeImage.color.a);

        Player.Run("wait 0.5");
        // The cover clears and the music is back.
        Assert.True(FadeManager.canvasCleared());
        // Volume is back to exactly 1 and the music plays again after the fade-in.
        Assert.Equal(1f, music.volume);
        Assert.True(music.isPlaying);
    });
}
