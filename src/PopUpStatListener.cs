/*
 * Keeps a popup's stat line current: at Start and on each stat change, it writes "NAME:  value /
 * 100" and refits the popup background.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpStatListener : StatListener
{
	public Text ListeningText;
	public PopUpUIWindow popupwindowcontroller;

	protected override void ValueChanged(Stat sender, float value)
	{
		ListeningText.text = StatName.ToUpper() + ":  " + GetString() + " / 100";
		popupwindowcontroller.SimpleBGFit();
	}
	
	protected override void Start()
	{
		base.Start();
		ListeningText.text = StatName.ToUpper() + ":  " + GetString() + " / 100";
		popupwindowcontroller.SimpleBGFit();
	}
}
