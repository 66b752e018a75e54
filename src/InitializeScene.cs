/*
 * Loads the per-scene systems when constructed. LoadAllDataBases first runs UnloadAllDataBases so
 * each system is shut down before it is requested again. It then requests all thirteen systems
 * through GetInstance.
 */
using UnityEngine;
using WorldGeneration;
using Diary;
using MindClasses;
using System;

public class InitializeScene : Singleton<InitializeScene> 
{
	public bool IsMPPrepared;

	public InitializeScene()
	{
		LoadAllDataBases();
	}
	
	void LoadAllDataBases()
	{
		UnloadAllDataBases();
		EffectStackSystem.GetInstance();
		WeaponSystem.GetInstance();
		SceneObjectSystem.GetInstance();
		QuestSystem.GetInstance();
		SkillController.GetInstance();
		UnityPoolManager.GetInstance();
		WorldTileSystem.GetInstance();
		House.HouseSystem.GetInstance();
		BuildSystem.GetInstance();
		TutorialSystem.GetInstance();
		SpritesCollection.GetInstance();
		Diary.System.GetInstance();
        MindSystem.GetInstance();
    }

	public void UnloadAllDataBases()
	{
		EffectStackSystem.ShutDown();
		WeaponSystem.ShutDown();
		SceneObjectSystem.ShutDown();
		QuestSystem.ShutDown();
		SkillController.ShutDown();
		UnityPoolManager.ShutDown();
		WorldTileSystem.ShutDown();
		House.HouseSystem.ShutDown();
		BuildSystem.ShutDown();
		TutorialSystem.ShutDown();
		SpritesCollection.ShutDown();
		Diary.System.ShutDown();
        MindSystem.ShutDown();

        // Forces a full collection and waits for finalizers, so objects released by the shutdowns
        // are reclaimed before the systems are requested again.
        GC.Collect();
        GC.WaitForPendingFinalizers();
	}
}
