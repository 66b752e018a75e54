/*
 * Callback contract for button clicks, where the clicked button is known only by an integer id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace ButtonExtended
{
	public interface IButtonListener
	{
		void OnClickButton(int theId);
	}
}
