/*
 * Base for UI components that follow one named Stat. Start uses the assigned MainStats or searches
 * parent objects for one, then looks up StatName and subscribes ValueChanged to the stat's
 * secondary change event; OnDestroy removes that handler. Subclasses override ValueChanged and
 * GetString.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StatListener : MonoBehaviour 
{
	public MainStats Statistic;
	[HideInInspector]
	public Stat ListeningStat;
	public string StatName = string.Empty;
	
	protected virtual void Start()
	{
		if (Statistic == null)
		{
			//NOTE: MainStats call from start causing exception, because click on WindowsButtons occurs from awake. (Env WindowsButtons initializing before PlayerObject)
			Statistic = ComponentSeeker.FindComponentInGameObject(gameObject, typeof(MainStats), ComponentSeeker.SeekPriority.Parent) as MainStats;
		}
		
		// With no MainStats found or an empty StatName, nothing subscribes and ListeningStat stays
		// unset.
		if (Statistic != null && StatName != string.Empty)
		{	
            ListeningStat = Statistic.GetStat(StatName);

            ListeningStat.lifeStatChangedSecondaryEvent += ValueChanged;
		}
	}

    void OnDestroy()
    {
        if (ListeningStat != null)
            ListeningStat.lifeStatChangedSecondaryEvent -= ValueChanged;
    }

    protected virtual void ValueChanged(Stat sender, float value)
	{

	}
	
	public virtual string GetString()
	{
		// Needs ListeningStat found in Start; Mathf.Round sends halves to the even number, so 2.5
		// shows as 2.
		return Mathf.Round(ListeningStat.Value).ToString();
	}
}
