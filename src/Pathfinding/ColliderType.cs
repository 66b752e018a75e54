/*
 * Chooses sphere, capsule or ray as the shape used for collision checks.
 */
namespace Pathfinding
{
	/// <summary>Collider shape</summary>
	public enum ColliderType
	{
		Sphere,

		Capsule,

		Ray
	}
}
