/*
 * Switches a pause state on and off with each call to PauseP. Pausing spawns the pause UI under
 * Parent, stops time and lowers the global volume. Resuming removes that UI and restores the
 * volume. pauseflag and pauseUIInstance together record whether a pause is active.
 */
using UnityEngine;
/// <summary>
/// 一時停止中のwindowの処理
/// </summary>
public class PauseController : MonoBehaviour
{
    [SerializeField]
    public GameObject pauseUIPrefab;    //UIPrefab格納用

    public GameObject pauseUIInstance;  //UIInstace格納用
    public bool pauseflag = false;　//ポーズ中かどうかを判定
    public Transform Parent;    //生成先を指定

    public void PauseP() //ボタン操作
    {
        // A pause starts only while time is running and no pause UI exists, so a second press
        // falls through to the resume branch.
        if (Time.timeScale != 0 && pauseUIInstance == null)
        {
            //GameObjectを生成
            pauseUIInstance
                = Instantiate(
                    pauseUIPrefab,
                    new Vector3(0, 0, 0),
                    Quaternion.identity,
                    Parent
            );
            Time.timeScale = 0; //Updateの動きをとめる
            AudioListener.volume = 0.2f;
            pauseflag = true;
        }
        else if (pauseflag)
        {
            if (pauseUIInstance != null)　//pauseボタン押下後の処理
            {
                Destroy(pauseUIInstance);//生成したものを消去
            }
            // Time stays at zero while any object tagged QUI exists; the volume and the flag are
            // still restored.
            if (GameObject.FindGameObjectWithTag("QUI") == null)
            {
                Time.timeScale = 1;
            }
            AudioListener.volume = 1f;
            pauseflag = false;
        }
    }
}
