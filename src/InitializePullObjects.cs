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
			GameObject pol = GameObject.Instantiate(pullObject, root.transform);
			pol.transform.localPosition = new Vector3(i, 0, 0);
			listOfPullObjects.Add(pol);
		}

	}

	public void Update () 
	{
		for (int i = 0; i < listOfPullObjects.Count; i++) 
		{
			float distance = 0;
			float j1, j2;
			float k1, k2;
			k1 = listOfPullObjects[i].transform.localPosition.x;
			k2 = listOfPullObjects[i].transform.localPosition.y;
			
			j1 = player.transform.localPosition.x;
			j2 = player.transform.localPosition.y;
			
			distance = (j1 - k1) * (j1 - k1) + (j2 - k2) * (j2 - k2);
		}
	}
}
