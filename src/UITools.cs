using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds plain UI elements in code: an image, a label or a simple button on a new RectTransform placed by a rect
/// (x, y = anchored position, width, height = size).
/// </summary>
public static class UITools
{
	public static Image CreateImage(Transform parent, Rect rect)
	{
		return CreateElement("Image", parent, rect).AddComponent<Image>();
	}

	public static Text CreateLabel(Transform parent, Rect rect, string text, int fontSize)
	{
		Text label = CreateElement("Label", parent, rect).AddComponent<Text>();
		label.text = text;
		label.fontSize = fontSize;
		label.alignment = TextAnchor.MiddleCenter;
		return label;
	}

	public static ButtonExtended.SimpleButton CreateSimpleButton(Transform parent, Rect rect, Sprite sprite)
	{
		GameObject button = CreateElement("SimpleButton", parent, rect);
		button.AddComponent<Image>().sprite = sprite;
		return button.AddComponent<ButtonExtended.SimpleButton>();
	}

	private static GameObject CreateElement(string name, Transform parent, Rect rect)
	{
		GameObject element = new GameObject(name);
		RectTransform rectTransform = element.AddComponent<RectTransform>();
		if (parent != null)
		{
			rectTransform.SetParent(parent, false);
		}
		rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
		rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
		rectTransform.localScale = Vector3.one;
		return element;
	}
}
