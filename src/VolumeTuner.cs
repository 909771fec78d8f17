/*
 * Links two sliders to the BGM and SE parameters of an AudioMixer, using each slider value as an
 * index into GameBase.volumeDB. Start applies the saved levels and OnEnable reads the mixer back.
 * The Change methods write the level whenever a slider moves, and OnDisable stores the chosen
 * levels in GameFlags.sideFlags.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Audio;

public class VolumeTuner : MonoBehaviour
{
    public AudioMixer mixer;
    public Slider BGMSlider;
    public Slider SESlider;
    public AudioSource SEChecker;
    public AudioClip checker;

    public GameObject Config;
    void Start()
    {
        mixer.SetFloat("BGM", GameFlags.sideFlags.BGMVol);
        mixer.SetFloat("SE", GameFlags.sideFlags.SEVol);

        //配列から0~GameBase.volumeDB.Length - 1へ変更することに注意
        BGMSlider.value = Array.IndexOf(GameBase.volumeDB, GameFlags.sideFlags.BGMVol);
        SESlider.value = Array.IndexOf(GameBase.volumeDB, GameFlags.sideFlags.SEVol);
    }

    void OnEnable() {
        // On the first activation Unity calls OnEnable before Start, so this first read sees the
        // mixer before the saved levels are applied.
        VolumeInit();
    }

    private void VolumeInit() {
        float[] volume = new float[2]{GameBase.volumeDB[8], GameBase.volumeDB[8]};
        mixer.GetFloat("BGM", out volume[0]);
        mixer.GetFloat("SE", out volume[1]);
        BGMSlider.value = Array.IndexOf(GameBase.volumeDB, volume[0]);
        SESlider.value = Array.IndexOf(GameBase.volumeDB, volume[1]);
    }

    void OnDisable() {
        // The int cast picks the table entry, so slider values must be whole numbers inside the
        // volumeDB range.
        GameFlags.sideFlags.BGMVol = GameBase.volumeDB[(int)BGMSlider.value];
        GameFlags.sideFlags.SEVol = GameBase.volumeDB[(int)SESlider.value];
    }

    public void ChangeBGMVolume()
    {
        mixer.SetFloat("BGM", GameBase.volumeDB[(int)BGMSlider.value]);
    }
    public void ChangeSEVolume()
    {
        mixer.SetFloat("SE", GameBase.volumeDB[(int)SESlider.value]);
        if(Config.activeSelf)
        {
            SEChecker.PlayOneShot(checker);
        }
    }

    public float CalcGetDbToVolume()
    {
        float dBValue;
        mixer.GetFloat("SE", out dBValue);
        // Converts decibels to a linear gain capped at 1; for example, -20 dB gives 10^(-1) = 0.1,
        // and any positive value gives 1.
        return Mathf.Pow(10f, Mathf.Min(dBValue, 0f) / 20f);
    }

    public void WindowSet(bool tf)
    {
        Config.SetActive(tf);
    }

    /// <summary>
    /// Deletes the save file and resets the volumes (flags, mixer and sliders) and testClear in
    /// memory, then goes back to the title screen.
    /// </summary>
    public void DeleteData()
    {
        //音量を初期化
        ES3.DeleteFile();
        GameFlags.sideFlags.BGMVol = GameBase.volumeDB[8];
        GameFlags.sideFlags.SEVol = GameBase.volumeDB[8];
        GameFlags.sideFlags.testClear = false;
        // Puts the mixer and the sliders on the reset levels, so OnDisable saves those.
        Start();
        FadeManager.FadeName("Title");
    }
}
