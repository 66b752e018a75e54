using UnityEngine;
using UnityEngine.EventSystems;

namespace ButtonExtended
{
	/// <summary>
	/// A button known by an integer id: a press released while the pointer is still over it calls listener.OnClickButton(id).
	/// </summary>
	public class SimpleButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] private int m_Id;

		private IButtonListener m_Listener;
		private bool m_Pressed;
		private bool m_Over;

		public IButtonListener listener
		{
			set
			{
				m_Listener = value;
			}
		}

		public int id
		{
			set
			{
				m_Id = value;
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			m_Over = true;
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			m_Over = false;
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			m_Pressed = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			bool click = m_Pressed && m_Over;
			m_Pressed = false;
			if (click && m_Listener != null)
			{
				m_Listener.OnClickButton(m_Id);
			}
		}
	}
}
