using UnityEngine;

/// <summary>
/// What happens when an object with a Usable is used; Usable.UseDirectly runs Perform on each of these on its object.
/// </summary>
public abstract class UsableBehaviors : MonoBehaviour
{
	public abstract void Perform(MainLogic sender);
}
