using UnityEngine;

/// <summary>
/// Texts of the interface by key, read from Data/Localization (a JSON object of key to text).
/// An unknown key is returned as it is, so callers always get a string.
/// </summary>
public class LocalizationSystem : Singleton<LocalizationSystem>
{
	private const string pathFile = "Data/Localization";

	private JSONObject texts;

	public LocalizationSystem()
	{
		TextAsset textAsset = Resources.Load(pathFile) as TextAsset;
		texts = new JSONObject(textAsset == null ? string.Empty : textAsset.text);
	}

	public string GetText(string key)
	{
		JSONObject text = texts.GetField(key);
		return text == null ? key : text.str;
	}
}
