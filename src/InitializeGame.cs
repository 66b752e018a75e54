/*
 * Requests the six game-wide data systems through GetInstance when constructed. UnloadDataBase
 * calls ShutDown on the same systems in the same order.
 */
using UnityEngine;
using Craft;

public class InitializeGame : Singleton<InitializeGame> 
{
	public InitializeGame()
	{
		LoadDataBase();
	}

	public void LoadDataBase()
	{
		AudioSystem.GetInstance();
		ItemSystem.GetInstance();
		ColorSystem.GetInstance();
		EffectsSystem.GetInstance();
		CraftSystem.GetInstance();
		WorldGeneration.CreatureSystem.GetInstance();
	}

	public void UnloadDataBase()
	{
		AudioSystem.ShutDown();
		ItemSystem.ShutDown();
		ColorSystem.ShutDown();
		EffectsSystem.ShutDown();
		CraftSystem.ShutDown();
		WorldGeneration.CreatureSystem.ShutDown();
	}
}
