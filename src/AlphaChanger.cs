/*
 * Fades the attached canvas group in, then hands audio to the background music singleton, waits
 * for Escape, and tears down scene data before loading the main menu. One coroutine started from
 * Start runs these steps in order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class AlphaChanger : MonoBehaviour 
{
	[SerializeField]
	private Image blackImage;
	[SerializeField]
	private Image logoImage;
	
	private CanvasGroup group;
	
	// Use this for initialization
	void Start () 
	{
		group = GetComponent<CanvasGroup>();
		StartCoroutine(ChangeAlpha());
	}

	IEnumerator ChangeAlpha()
	{
		while(true)
		{
			// Each frame closes a fraction of the gap to 1; at 60 fps the factor is about 0.02, so
			// alpha 0 becomes 0.02.
			group.alpha = Mathf.Lerp(group.alpha, 1f, Time.deltaTime*1.2f);
			//the lerped alpha never reaches 1 exactly, so snap it past a threshold
			if(group.alpha > 0.9f)
			{
				group.alpha = 1f;
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		// Every AudioSource is disabled first, so only the re-enabled background music plays.
		var allSources = FindObjectsOfType<AudioSource>();
		foreach (var audio in allSources)
		{
			audio.enabled = false;
		}
		BackgroundMusic.Instance.SetSourceEnable(true);
		BackgroundMusic.Instance.PlayMusic(0);
		while(true){
			if(Input.GetKey(KeyCode.Escape))
			{
				BackgroundMusic.Instance.StopMusic();
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		InitializeScene.GetInstance().UnloadAllDataBases();
		InitializeScene.ShutDown();
		GUICanvasSoul.Instance.ChangeScene("MainMenu", 0f);
	}
}
