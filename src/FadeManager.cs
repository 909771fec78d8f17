/*
 * Runs screen fades, flash overlays and music volume fades through static methods. Each overlay is
 * an instance of GameBase.IroiroEvent.FadeObj whose Image alpha is tweened with DOTween. A scene
 * change starts with FadeName: the screen goes opaque, the music fades out and the scene loads.
 * After the load, MusicSetting calls FadeIn1 and then FadeIn2: a black cover appears, the music
 * fades in, and the cover fades to clear and is destroyed. Fade and flash keep separate static
 * slots, so both can exist at once, with the fade canvas sorted above the flash.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RedBlueGames.Tools.TextTyper;

public class FadeManager : MonoBehaviour
{
  public static int nextScene = 1;
  public static string nextName = "gametitle";

  public static Image fadeImage;
  private static Canvas fadeCanvas;
  public static Image flashImage;
  private static Canvas flashCanvas;

  private static GameObject fadeCanvasObject;
  private static GameObject flashCanvasObject;


  private static string ID = "Fade";


  public static bool canvasCleared()
  {
    return fadeCanvasObject == null;
  }

  public static bool flashCleared()
  {
    return flashCanvasObject == null;
  }

  public static void ClearFade()
  {
    if(fadeCanvasObject != null)
    {
      GameController.TweenKiller(ID);
      Destroy(fadeCanvasObject);
    }
  }

  private static void ClearFlash()
  {
    if(flashCanvasObject != null)
    {
      // Kill(true) completes each tween before killing it, and because fade and music tweens share
      // this ID, starting a flash also finishes those.
      DOTween.TweensById(ID)?.ForEach(tween => tween.Kill(true));
      Destroy(flashCanvasObject);
    }
  }

  /// <summary>
  /// Creates the overlay only when none exists, so a second call keeps the current canvas and its
  /// colour.
  /// </summary>
  static void Init(Color cl, int order)
  {
    if(fadeCanvasObject == null)
    {
      fadeCanvasObject = Instantiate(GameBase.IroiroEvent.FadeObj, Vector3.zero, Quaternion.identity);
      fadeCanvas = fadeCanvasObject.GetComponent<Canvas>();
      fadeCanvas.sortingOrder = order;
      fadeImage = fadeCanvasObject.GetComponentInChildren<Image>();
      fadeImage.color = cl;
    }
  }

  static void InitFlash(Color cl, int order)
  {
    // Any earlier flash is removed first, so each FlashOut starts from a new overlay in the given
    // colour.
    ClearFlash();

    if(flashCanvasObject == null)
    {
      flashCanvasObject = Instantiate(GameBase.IroiroEvent.FadeObj, Vector3.zero, Quaternion.identity);
      flashCanvasObject.tag = "Flash";
      flashCanvas = flashCanvasObject.GetComponent<Canvas>();
      flashCanvas.sortingOrder = order;
      flashImage = flashCanvasObject.GetComponentInChildren<Image>();
      flashImage.color = cl;
    }
  }

  public static void FadeIn1()
  {
    Init(Color.black, 1000);
    FIMusic(0.2f);
    // With raycastTarget off, clicks pass through the black cover while it fades.
    fadeImage.raycastTarget = false;
  }

  public static void FadeIn2()
  {
    DOTween.ToAlpha(() => fadeImage.color, color => fadeImage.color = color, 0.0f, 0.2f).SetId(ID).OnComplete(() => Destroy(fadeCanvasObject));
  }

  public static void FadeName(string sceneName)
  { //フェード処理

    // Does nothing while a fade overlay exists, so repeated calls during one fade load only one
    // scene.
    if(!canvasCleared())
    {
      return;
    }

    Init(Color.clear, 1000);
    FOMusic(0.2f);
    // The overlay starts clear, so this 0.2 second tween from alpha 0 to 1 darkens the screen
    // before LoadScene runs.
    DOTween.ToAlpha(() => fadeImage.color, color => fadeImage.color = color, 1.0f, 0.2f).SetId(ID).OnComplete(() => SceneManager.LoadScene(sceneName));
  }


  public static void FOMusic(float fadeTime)
  {
    // Looks up the Music-tagged object on every call; FIMusic does the same and starts playback
    // when its tween starts.
    GameObject music = GameObject.FindGameObjectWithTag("Music");
    AudioSource audioSource = music.GetComponent<AudioSource>();
    DOTween.To(()=> audioSource.volume, num =>{
      audioSource.volume = num;
    }, 0.0f, fadeTime).SetId(ID).OnComplete(()=>{
      audioSource.Stop();
    });
  }
  public static void FIMusic(float fadeTime)
  {
    GameObject music = GameObject.FindGameObjectWithTag("Music");
    AudioSource audioSource = music.GetComponent<AudioSource>();
    DOTween.To(()=> audioSource.volume, num =>{
      audioSource.volume = num;
    }, 1.0f, fadeTime).SetId(ID).OnStart(()=>{
      audioSource.Play();
    });
  }

  public static void FlashOut(Color cl, float time)
  {//インスタンス
    InitFlash(cl, 400);
    // When time is 0 no tween runs, and the overlay stays at the alpha of cl.
    if(time != 0.0f)
    {
      DOTween.ToAlpha(() => flashImage.color, color => flashImage.color = color, 1.0f, time).SetId(ID);
    }
  }

  public static void FlashIn(float time)
  {//解除
    // Finds the overlay by the "Flash" tag that InitFlash sets, instead of using the static field.
    flashCanvasObject = GameObject.FindGameObjectWithTag("Flash");
    flashImage = flashCanvasObject.GetComponentInChildren<Image>();
    DOTween.ToAlpha(() => flashImage.color, color => flashImage.color = color, 0.0f, time).SetId(ID).OnComplete(() => Destroy(flashCanvasObject));
  }

  public static bool FlashOver()
  { //フラッシュの有無を確認する
    // True only when the flash alpha is exactly 1, as after a FlashOut tween ends or after an
    // opaque colour is given with time 0.
    return flashImage.color.a == 1.0f;
  }
}
