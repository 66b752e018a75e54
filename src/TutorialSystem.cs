using System.Collections;
using Bson;
using UnityEngine;

/// <summary>
/// The first steps of a new game: 0 press any key, 1 move, 2 gather by hand, 3 gather 15 wood and 5 stone,
/// 4 research the campfire; then it is over. Steps 1 and 2 are hints that pass by themselves after hintTime
/// seconds; the others pass only when the player does them. Each new step's hint is shown in the HUD's messages.
/// </summary>
public class TutorialSystem : Singleton<TutorialSystem>
{
	private const int finishedStep = 5;
	private const float hintTime = 8f;
	private static readonly bool[] playerSteps = { true, false, false, true, true };

	public int currentStep { get; private set; }

	/// <summary>Passes the current step; a step the player must do passes only byPlayer.</summary>
	public void NextStep(bool byPlayer)
	{
		if (currentStep >= finishedStep || (playerSteps[currentStep] && !byPlayer))
			return;
		currentStep++;
		ShowStep();
	}

	public void TutorialFastFinish()
	{
		currentStep = finishedStep;
	}

	public BSONObject GetData()
	{
		var data = new BSONObject();
		data["CurrentStep"] = currentStep;
		return data;
	}

	/// <summary>Restores a saved step; a saved hint step passes on to the next step the player must do.</summary>
	public void SetData(BSONObject data)
	{
		currentStep = data["CurrentStep"].int32Value;
		while (currentStep < finishedStep && !playerSteps[currentStep])
			currentStep++;
	}

	private void ShowStep()
	{
		if (currentStep >= finishedStep)
			return;
		GUICanvasSoul soul = GUICanvasSoul.Instance;
		if (soul != null && soul.GUICanvasMessagesPanel != null)
			soul.GUICanvasMessagesPanel.InstLine(LocalizationSystem.GetInstance().GetText("Tutorial:Step" + currentStep));
		if (!playerSteps[currentStep])
		{
			if (soul != null)
				soul.StartCoroutine(PassHint(currentStep));
			else
				NextStep(false);
		}
		else if (currentStep == 3 && soul != null)
			soul.GUICanvasPlayerInventory.TutorialResourcesCheck(); // gathered before the step: it passes at once
	}

	private IEnumerator PassHint(int step)
	{
		yield return new WaitForSeconds(hintTime);
		if (currentStep == step)
			NextStep(false);
	}
}
