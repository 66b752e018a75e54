/*
 * Builds an id-to-path table once, in the constructor, then loads each clip on request from its
 * looked-up path.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Sound clips by id, with their Resources paths read from Data/AudioList.
/// </summary>
public class AudioSystem : Singleton<AudioSystem>
{
	private const string pathFile = "Data/AudioList";

	private Dictionary<string, string> paths = new Dictionary<string, string>();

	public AudioSystem()
	{
		TextAsset textAsset = Resources.Load(pathFile) as TextAsset;
		var xml = new XmlDocument();
		xml.LoadXml(textAsset.text);
		foreach (XmlNode node in xml.SelectSingleNode("audio_list").ChildNodes)
		{
			// Every child of audio_list needs both attributes, and Dictionary.Add throws on a
			// repeated id.
			paths.Add(node.Attributes["id"].Value, node.Attributes["path"].Value);
		}
	}

	public AudioClip GetAudioClip(string id)
	{
		string path;
		// An unknown id logs a warning and yields a null clip.
		if (!paths.TryGetValue(id, out path))
		{
			Debug.LogWarningFormat("AudioSystem.Unknown sound id:{0}", id);
			return null;
		}
		return Resources.Load<AudioClip>(path);
	}
}
