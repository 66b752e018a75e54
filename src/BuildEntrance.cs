/// <summary>
/// Using a placed shelter or workshop tells the player he entered it (PlayerLogic.ShelterAppear), which opens its window.
/// </summary>
public class BuildEntrance : UsableBehaviors
{
	public override void Perform(MainLogic sender)
	{
		((PlayerLogic)sender).ShelterAppear(GetComponent<BuildObject>().BuildID, true);
	}
}
