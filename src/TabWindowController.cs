/*
 * Registers itself with GUICanvasSoul and opens the tab window only when no other window is open,
 * closing it only when the shared tabOpen flag says it is open, so the flag and the window stay in
 * step.
 */
using UnityEngine;

public class TabWindowController : MonoBehaviour 
{	
	public GameObject myTabWindow;
	
	private GUICanvasSoul canvassoul;
	// Use this for initialization
	private void Start () 
	{
		canvassoul = GUICanvasSoul.Instance;
		canvassoul.GUICanvasTabWindowController = this;
	}
	
	public void OpenTab()
	{
		if(canvassoul.IsNoOpenWindows())
		{
			canvassoul.tabOpen = true;
			myTabWindow.SetActive(true);
		}
	}
	
	public void CloseTab()
	{
		if(canvassoul.tabOpen)
		{
			canvassoul.tabOpen = false;
			myTabWindow.SetActive(false);
		}
	}
}
