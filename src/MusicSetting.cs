/*
 * Keeps one persistent music object across scenes and plays background music through static
 * methods. Awake keeps the first instance found and destroys later duplicates. It also hooks
 * sceneLoaded, so each new scene starts with FadeManager's black cover fading out and the music
 * fading in. SetMusic swaps the clip and fades it in after a delay, while PlayMusic and
 * PlayStageBGM play at full volume at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using RedBlueGames.Tools.TextTyper;

public class MusicSetting : MonoBehaviour
{
	private static MusicSetting _instance = null;
	
	public static AudioSource AudioSource;

	private static string ID = "Fade";

	private static MusicSetting instance
	{
		get
		{
			return _instance ?? (_instance = FindAnyObjectByType<MusicSetting>());
		}
	}

	void Awake()
	{
		//別のインスタンスが存在する場合
		if(this != instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject); //シーン切り替え時に削除しない

		AudioSource = gameObject.GetComponent<AudioSource>();

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if(!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		StartCoroutine(WaitSettingStart());
	}

	IEnumerator WaitSettingStart()
	{
		FadeManager.FadeIn1();
		// Waits the same 0.2 seconds as FadeIn1's music fade before the cover starts to clear.
		yield return new WaitForSeconds(0.2f);
		FadeManager.FadeIn2();
	}

	void OnDestroy()
	{
		// Only the kept instance kills the shared tweens; a copy destroying itself leaves them.
		if(this == instance)
		{
			_instance = null;
			GameController.TweenKiller(ID);
		}
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}


	public static void SetMusic(BGMName MusicName)
	{
		var musics = GameBase.IroiroEvent.Musics.Where(o =>
		{
			return o.musicTitle == MusicName;
		});
		// Uses the first MusicData whose title matches; with no match, indexing the empty array
		// throws.
		AudioClip clip = musics.ToArray()[0].MusicFile;
		if(AudioSource.clip != clip)
		{
			if(AudioSource.isPlaying)
			{
				AudioSource.Stop();
			}
			AudioSource.clip = clip;
			// One second later, unaffected by timeScale, FIMusic plays the new clip and raises its
			// volume to 1 over 0.2 seconds.
			DOVirtual.DelayedCall(1.0f, new TweenCallback(() =>
			{
				FadeManager.FIMusic(0.2f);
			}), true).SetId(ID);
		}
		
	}

	public static bool NotSilent()
	{
		return AudioSource.volume != 0.0f;
	}

	public static void PlayMusic(BGMName MusicName)
	{
		var musics = GameBase.IroiroEvent.Musics.Where(o =>
		{
			return o.musicTitle == MusicName;
		});
		AudioClip clip = musics.ToArray()[0].MusicFile;

		if(AudioSource.clip != clip)
		{
			StopMusic();
			AudioSource.clip = clip;
		}
		
		if(AudioSource.volume != 1.0f)
		{
			AudioSource.volume = 1.0f;
		}

		// Play also runs when the clip is unchanged, which restarts the track from the beginning.
		AudioSource.Play();
	}

	public static void StopMusic()
	{
		if(AudioSource.isPlaying)
		{
			AudioSource.Stop();
		}
	}

	public static void PlayStageBGM(int num)
	{
		if(AudioSource.clip != GameBase.StageInfo[GameFlags.curFlag().stageNum].stageMusic[num])
		{
			StopMusic();
			AudioSource.clip = GameBase.StageInfo[GameFlags.curFlag().stageNum].stageMusic[num];
		}
		if(AudioSource.volume != 1.0f)
		{
			AudioSource.volume = 1.0f;
		}
		AudioSource.Play();
	}
}
