using UnityEngine;

/// <summary>
/// A usable object of a quest (tag and layer "QuestUsable", e.g. in a house stage). While its pop window is active the
/// cursor shows the localized idString at infoPosition; using it raises the quest event Use with its idString.
/// </summary>
public class QuestUsable : Usable, IObjectPopWindow
{
	[SerializeField] private string m_IdString = string.Empty;
	[SerializeField] private Vector3 m_InfoOffset = Vector3.up;

	private bool m_IsPopWindowActive;

	public bool isPopWindowActive
	{
		get
		{
			return m_IsPopWindowActive;
		}
		set
		{
			m_IsPopWindowActive = value;
		}
	}

	public string idString
	{
		get
		{
			return m_IdString;
		}
	}

	public Vector3 infoPosition
	{
		get
		{
			return transform.position + m_InfoOffset;
		}
	}

	public override bool UseDirectly(MainLogic sender)
	{
		Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Use, m_IdString);
		return base.UseDirectly(sender);
	}
}
