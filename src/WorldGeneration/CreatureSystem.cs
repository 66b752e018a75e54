namespace WorldGeneration
{
	/// <summary>
	/// The game-wide creature database; creatures are described by the actors balance and the environment prefabs.
	/// </summary>
	public class CreatureSystem : Singleton<CreatureSystem>
	{
	}
}
