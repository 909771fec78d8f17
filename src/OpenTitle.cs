/*
 * Plays the title music on Start and sends the start button to the Stage scene until that named
 * event is known, then to Home.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class OpenTitle : MonoBehaviour
{
    public AudioMixer mixer;
    public GameObject Credit;
    void Start(){
        MusicSetting.PlayMusic(BGMName.タイトル);
    }

    public void GameStart(){
        if (!GameController.isSceneKnown(EventName.独白_誰かの決意)){
            FadeManager.FadeName("Stage");
        }else{
            FadeManager.FadeName("Home");
        }
    }
    public void OpenCredit(){
        Credit.SetActive(true);
    }
    public void CloseCredit(){
        Credit.SetActive(false);
    }
}
