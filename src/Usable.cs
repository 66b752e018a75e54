using UnityEngine;

/// <summary>
/// An object the player can use (click on, or use an item on): when the user is near enough, runs the object's UsableBehaviors.
/// </summary>
public class Usable : MonoBehaviour
{
	[SerializeField]
	private float m_UseDistance = 5f;

	public void Use(MainLogic user)
	{
		if (Vector3.Distance(user.transform.position, transform.position) <= m_UseDistance)
		{
			UseDirectly(user);
		}
	}

	public virtual void Use(MainLogic user, string itemId)
	{
		Use(user);
	}

	public virtual bool UseDirectly(MainLogic sender)
	{
		foreach (UsableBehaviors behavior in GetComponents<UsableBehaviors>())
		{
			behavior.Perform(sender);
		}
		return true;
	}
}
