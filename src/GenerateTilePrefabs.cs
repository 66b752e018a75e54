/*
 * Context-menu tool that copies each child of this object into a new TilePrefabs child. Each copy
 * is activated and renamed without "(Clone)". Its EncodingObjects is swapped for a WorldTile
 * filled by AutoFill, and it is put on the Ground layer. Finally, each child of the copy except
 * Environment loses its own children.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GenerateTilePrefabs : MonoBehaviour 
{
	public GenerateTilePrefabs()
	{

	}

	[ContextMenu("Generate")]
	public void Generate()
	{
		// Copies are made before root exists, so the childCount loop does not copy root itself.
		List<GameObject> copies = new List<GameObject>();
		for (int i = 0; i < transform.childCount; i++) 
		{
			GameObject copy = GameObject.Instantiate(transform.GetChild(i).gameObject);
			copies.Add(copy);
		}
		
		GameObject root = new GameObject();
		root.name = "TilePrefabs";
		root.transform.SetParent(transform);
		
		for (int i = 0; i < copies.Count; i++) 
		{
			copies[i].SetActive(true);
			copies[i].transform.SetParent(root.transform);
			copies[i].name = copies[i].name.Replace("(Clone)", string.Empty);
			
			DestroyImmediate(copies[i].GetComponent<EncodingObjects>());
			copies[i].AddComponent<WorldGeneration.WorldTile>();
			copies[i].GetComponent<WorldGeneration.WorldTile>().AutoFill();
			copies[i].layer = LayerMask.NameToLayer("Ground");
			copies[i].GetComponent<WorldGeneration.WorldTile>().activeInPool = true;
			DestroyChildren(copies[i].transform);
		}
	}
	
	void DestroyChildren(Transform p_ParentTransform)
	{
		List<GameObject> listChild = new List<GameObject>();
		List<string> listChildName = new List<string>();
		// first get all children and their names
		foreach( Transform child in p_ParentTransform )
		{	
			if (child.name != "Environment") 
			{
				foreach (Transform grandChild in child) 
				{
					listChildName.Add(grandChild.name);
					listChild.Add(grandChild.gameObject);
				}
			}
		}
		
		// now destroy them
		for (int i=0; i<listChildName.Count; i++)
		{
			DestroyImmediate(listChild[i]);
		}
	}
}
