/*
 * While the pointer is over this UI element and no window is open, attack and rotation are blocked
 * and the selector cursor is hidden, and leaving the element undoes both. The blocked flag records
 * whether this component applied the block, so OnDestroy releases it only in that case. The shared
 * isMouseEnteredGUI flag is set on enter and cleared on exit and destroy whether or not a window
 * is open.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SimpleAtRotBlocker : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	GUICanvasSoul canvassoul;
	bool blocked;
	
	private void Awake()
	{
		canvassoul = GUICanvasSoul.Instance;
	}

	#region IPointerEnterHandler implementation
	
	public void OnPointerEnter(PointerEventData eventData)
	{
		if(canvassoul.IsNoOpenWindows())
		{
			canvassoul.GUICanvasControlController.SetBlockAttackAndRotation(true);
			canvassoul.GUICanvasPlayerLogic.Selector.CursorRendererEnabled = false;

			blocked = true;
		}
		canvassoul.isMouseEnteredGUI = true;
		
	}
	
	#endregion
	
	#region IPointerExitHandler implementation
	
	public void OnPointerExit(PointerEventData eventData)
	{
		if(canvassoul.IsNoOpenWindows())
		{
			canvassoul.GUICanvasControlController.SetBlockAttackAndRotation(false);
			canvassoul.GUICanvasPlayerLogic.Selector.CursorRendererEnabled = true;

			blocked = false;
		}
		canvassoul.isMouseEnteredGUI = false;
	}
	
	#endregion

	/// <summary>
	/// Releases a block this component still holds when it is destroyed, so attack and rotation are
	/// not left locked.
	/// </summary>
	private void OnDestroy()
	{
		if (blocked)
		{
			canvassoul.GUICanvasControlController.SetBlockAttackAndRotation(false);
			canvassoul.GUICanvasPlayerLogic.Selector.CursorRendererEnabled = true;
		}

		canvassoul.isMouseEnteredGUI = false;
	}
}
