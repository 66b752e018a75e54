/*
 * Once, at Start, sets the Text on the same object to the localized string for locID, upper-cased
 * when toUpper is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleLocalization : MonoBehaviour 
{
	[SerializeField]
	private bool toUpper;

	[SerializeField]
	private string locID = string.Empty;

	private void Start () 
	{
	 	if(toUpper)
			GetComponent<Text>().text = LocalizationSystem.GetInstance().GetText(locID).ToUpper();
		else
			GetComponent<Text>().text = LocalizationSystem.GetInstance().GetText(locID);
	}
}
