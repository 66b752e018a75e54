/*
 * Static helpers that find a component on or near an object and set a layer on a whole transform
 * hierarchy.
 */
using UnityEngine;
using System;

public static class ComponentSeeker 
{
	public enum SeekPriority
	{
		Parent, Child
	}
	
	//method of searching for component in parent or children
	public static Component FindComponentInGameObject(GameObject gameObject, Type type, SeekPriority priority)
	{
		// The object's own components are checked first; only when none matches does the priority
		// decide whether children or parents are searched first, with the other direction as
		// fallback.
		Component comp = gameObject.GetComponent(type);
		if(comp == null)
		{
			switch (priority)
			{
				case SeekPriority.Child:
					comp = gameObject.GetComponentInChildren(type);
					if(comp == null)
					{
						comp = gameObject.GetComponentInParent(type);
					}
					break;
				case SeekPriority.Parent:
					comp = gameObject.GetComponentInParent(type);
					if(comp == null)
					{
						comp = gameObject.GetComponentInChildren(type);
					}
					break;
			}
		}
		return comp;
	}
	
	//the method for changing layer of the object
	public static void ChangeLayer(this Transform root, int layer)
	{
		root.gameObject.layer = layer;
		// Recursion gives every descendant the layer, not just direct children.
		foreach (Transform child in root)
		{
			ChangeLayer(child, layer);
		}
	}
}
