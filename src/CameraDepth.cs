/*
 * Points this Canvas's worldCamera at the object tagged MainCamera, on Awake and again after every
 * scene load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraDepth : MonoBehaviour
{
    private Canvas canvas;
    private Camera MainCamera;
    void Awake()
    {
        // シーンがロードされた時に再検索
        SceneManager.sceneLoaded += OnSceneLoaded;
        BindMainCamera();
    }
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
       BindMainCamera();
    }
	
	void BindMainCamera()
    {
        MainCamera = GameObject.FindGameObjectWithTag("MainCamera")
        .GetComponent<Camera>();
        canvas = gameObject.GetComponent<Canvas>();
        canvas.worldCamera = MainCamera;
    }

    void OnDestroy()
    {
        // Unhooking is needed because the static sceneLoaded event would otherwise keep calling
        // this destroyed component.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
}
