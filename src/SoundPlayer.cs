/*
 * Keeps the last awakened AudioSource in a static field so PlaySE can play IroiroEvent.SE[se] once
 * from anywhere.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SoundPlayer : MonoBehaviour
{
    private static AudioSource AudioSource;
    void Awake()
    {
        AudioSource = GetComponent<AudioSource>();
    }

    public static void PlaySE(int se)
    {
        AudioSource.PlayOneShot(GameBase.IroiroEvent.SE[se]);
    }
}
