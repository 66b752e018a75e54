/*
 * Component with no behavior; GenerateTilePrefabs strips it from each tile copy.
 */
using UnityEngine;
using WorldGeneration;

public class EncodingObjects : MonoBehaviour 
{

	public EncodingObjects()
	{

	}
}
