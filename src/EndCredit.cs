/*
 * Plays the ending credits in time with the music. Awake finds the "Click" action, splits the
 * credit file into screens and starts a coroutine that waits for the scene fade, starts the audio,
 * flashes the logo, then shows one screen at each Music cue. Update leaves for the happy-end event
 * on a click or at the final cue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class EndCredit : MonoBehaviour
{
    public AudioSource AudioSource;
    public TextAsset creditFile;
    public Image titleLogo;
    public TextMeshProUGUI creditText;
    /// <summary>
    /// Credit screens; TellingCredit reads indices 0 to 11, so the file needs at least twelve
    /// segments.
    /// </summary>
    string[] SplitLine;
    /// <summary>
    /// Tag on every tween here, letting ToTitle find and end them together.
    /// </summary>
    string ID = "credit";

    private PlayerInput PlayerInput;
    private InputAction talkAction;

    void Awake() {
        if (talkAction == null) {
            if (PlayerInput == null) {
                PlayerInput = FindAnyObjectByType<PlayerInput>();
            }
            talkAction = PlayerInput.actions.FindAction("Click");
        }
        ReadCredit();
        StartCoroutine(TellingCredit());
    }

    void ReadCredit() {
        SplitLine = null;
        // Splits on five bars plus a line break of any style; CRLF is listed first so it is
        // consumed whole rather than leaving a stray LF.
        SplitLine = creditFile.text.Split(new string[] { "|||||\r\n", "|||||\n", "|||||\r" }, StringSplitOptions.None);
    }

    void TextAppear(int n) {
        creditText.text = SplitLine[n];
        // Fades in over a fifth of UnitPerBeat, holds one unit, fades out: with UnitPerBeat 0.5,
        // 0.1 s in, 0.5 s held, 0.1 s out.
        DOTween.ToAlpha(() => creditText.color, color => creditText.color = color, 1f, Music.UnitPerBeat * .2f).SetId(ID).OnComplete(
            () => DOTween.ToAlpha(() => creditText.color, color => creditText.color = color, 0f, Music.UnitPerBeat * .2f).SetId(ID).SetDelay(Music.UnitPerBeat)
        );
    }

    IEnumerator TellingCredit() {
        yield return new WaitUntil(() => FadeManager.canvasCleared());
        AudioSource.Play();
        DOTween.ToAlpha(() => titleLogo.color, color => titleLogo.color = color, 1f, Music.UnitPerBeat * .2f).SetId(ID).OnComplete(
            () => DOTween.ToAlpha(() => titleLogo.color, color => titleLogo.color = color, 0f, Music.UnitPerBeat * .2f).SetId(ID).SetDelay(Music.UnitPerBeat)
        );

        // Each screen waits until Music.IsNearChangedAt is true for its cue, two apart, keeping
        // text in step with the audio.
        yield return new WaitUntil(() => Music.IsNearChangedAt(4));
        TextAppear(0);

        yield return new WaitUntil(() => Music.IsNearChangedAt(6));
        TextAppear(1);

        yield return new WaitUntil(() => Music.IsNearChangedAt(8));
        TextAppear(2);

        yield return new WaitUntil(() => Music.IsNearChangedAt(10));
        TextAppear(3);

        yield return new WaitUntil(() => Music.IsNearChangedAt(12));
        TextAppear(4);

        yield return new WaitUntil(() => Music.IsNearChangedAt(14));
        TextAppear(5);

        yield return new WaitUntil(() => Music.IsNearChangedAt(16));
        TextAppear(6);

        yield return new WaitUntil(() => Music.IsNearChangedAt(18));
        TextAppear(7);

        yield return new WaitUntil(() => Music.IsNearChangedAt(20));
        TextAppear(8);

        yield return new WaitUntil(() => Music.IsNearChangedAt(22));
        TextAppear(9);

        yield return new WaitUntil(() => Music.IsNearChangedAt(24));
        TextAppear(10);

        yield return new WaitUntil(() => Music.IsNearChangedAt(27, 3));
        TextAppear(11);
    }

    void Update() {
        // Polled each frame.
        if (talkAction.WasPressedThisFrame() || Music.IsNearChangedAt(30))
        {
            ToTitle();
        }
    }

    void ToTitle() {
        // Runs once: a later click or frame at the end cue no longer reaches Update.
        enabled = false;
        // Kill(true) sends each tagged tween to its end before removing it.
        if (DOTween.TweensById(ID) != null) {
            DOTween.TweensById(ID).ForEach(tween => tween.Kill(true));
        }
        GameController.WaitEventList(EventName.ハッピーエンド);
        GameController.GoEvent();
    }
}
