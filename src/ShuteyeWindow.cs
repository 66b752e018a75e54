/*
 * Runs a death countdown: Awake reads the starting seconds from scene data (30 if the field is
 * absent) and clears the labels, Update counts down each frame, and TimeOut reports death, hides
 * the window and disables this component so Update stops.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShuteyeWindow : MonoBehaviour
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Text timer;
    private float time = 30;

	private void Awake () 
	{
        Singleton<SceneObjectSystem>.GetInstance().GetData["Player"]["Shuteye"].GetField(ref time, "Timer");

        LocalizationSystem locSys = LocalizationSystem.GetInstance();
		
		//NOTE: Sending empty text because shuteyewindow prefab contains old text (not localizable).
		title.text = string.Empty;
		description.text = string.Empty;
		// The first frame shows the exact value, such as 30 or 12.5, while Update shows whole
		// seconds.
		timer.text = time.ToString();
	}
	
	private void Update () 
	{
		time -= Time.deltaTime;
		
		if(time < 0)
		{
			TimeOut();
			// Reset to 0 after TimeOut so the label reads 0, not a negative number; the int cast
			// truncates, so 29.7 shows 29.
			time = 0;		
		}
		timer.text = ((int)time).ToString();
	}
	void TimeOut()
	{
		GUICanvasSoul.Instance.GUICanvasPlayerLogic.Died();
		GUICanvasSoul.Instance.ShowShuteyeWindow(false);
		this.enabled = false;
	}
}
