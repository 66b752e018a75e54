using System.Collections;
using UnityEngine;

/// <summary>
/// The loading screen of a multiplayer game. It is instantiated from a prefab over the main menu, survives the
/// scene change and is removed when the world is shared with every player (EndLoading). On the host it also
/// starts the change to the play scene, one frame after it has shown itself.
/// </summary>
public class LoadingController : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetLoadingScene(string sceneName)
	{
		StartCoroutine(LoadScene(sceneName));
	}

	private IEnumerator LoadScene(string sceneName)
	{
		yield return null;
		Debug.Log("Loading scene " + sceneName);
		MultiplayerWindow.instance.LoadGameScene();
	}

	public void EndLoading()
	{
		Destroy(gameObject);
	}
}
