/*
 * Represents one clickable pause-menu line. It exposes its text, button state and local position
 * to PauseUI, and forwards pointer-enter, press and unpress through C# events. Pressed plays a
 * click sound before notifying listeners. Every raise is null-checked, so a line with no
 * subscribers does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PauseUILine : MonoBehaviour, IPointerEnterHandler
{
	public delegate void PressedHandler();
	public event PressedHandler PressedHandlerEvent;
	
	public delegate void UnpressedHandler();
	public event UnpressedHandler UnpressedHandlerEvent;
	
	public delegate void MouseEnterHandler(PauseUILine p_button);
	public event MouseEnterHandler MouseEnterHandlerEvent;
	
	#region Private Variables
	
	RectTransform m_RectTransform;
	Text m_Text;
	Button m_Button;
	
	#endregion
	
	public Vector3 rectLocalPosition
	{
		get { return m_RectTransform.localPosition; }
		set { m_RectTransform.localPosition = value; }
	}
	
	/// <summary>
	/// Fetches the Text component lazily, so SetText works even when it is called before Awake has
	/// cached it.
	/// </summary>
	public Text text
	{
		get
		{
			if (m_Text == null)
				return m_Text = GetComponent<Text>();

			return m_Text;
		}
	}



	void Awake()
	{
		m_RectTransform = GetComponent<RectTransform>();
		m_Button = GetComponent<Button>();

		m_Text = text;
	}
	
	
	
	#region Events

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (MouseEnterHandlerEvent != null)
			MouseEnterHandlerEvent(this);
	}

	#endregion



	public void SetText(string p_Text)
	{ text.text = p_Text; }
	
	public void SetInteractable(bool p_Flag)
	{ m_Button.interactable = p_Flag; }
	
	public void Pressed()
	{
		BackgroundSound.instance.PlaySound("MouseClick", 0);
		
		if (PressedHandlerEvent != null)
			PressedHandlerEvent();
	}
	
	public void Unpressed()
	{
		if (UnpressedHandlerEvent != null)
			UnpressedHandlerEvent();
	}
}
