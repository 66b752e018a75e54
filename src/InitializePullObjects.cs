/*
 * Start creates 4000 copies of pullObject under a new RootPullObjects object, one unit apart along
 * local x. Update walks all of them every frame and compares each local position with the
 * player's.
 */
using UnityEngine;
using System.Collections.Generic;

public class InitializePullObjects : MonoBehaviour 
{
	[SerializeField]
	GameObject pullObject;

	List<GameObject> listOfPullObjects = new List<GameObject>();

	[SerializeField]
	GameObject player;

	public InitializePullObjects()
	{
	}

	public void Start () 
	{
		GameObject root = new GameObject("RootPullObjects");

		for (int i = 0; i < 4000; i++) 
		{
			GameObject instance = GameObject.Instantiate(pullObject, root.transform);
			instance.transform.localPosition = new Vector3(i, 0, 0);
			listOfPullObjects.Add(instance);
		}

	}

	public void Update () 
	{
		for (int i = 0; i < listOfPullObjects.Count; i++) 
		{
			float distance = 0;
			float playerX, playerY;
			float objectX, objectY;
			objectX = listOfPullObjects[i].transform.localPosition.x;
			objectY = listOfPullObjects[i].transform.localPosition.y;
			
			playerX = player.transform.localPosition.x;
			playerY = player.transform.localPosition.y;
			
			// Squared distance in local x/y with no square root; for example, a player at (3,4)
			// and an object at (0,0) give 25.
			distance = (playerX - objectX) * (playerX - objectX) + (playerY - objectY) * (playerY - objectY);
		}
	}
}
