/// <summary>
/// The logic of a placed build (its stats, inventory and sound as a MainLogic).
/// </summary>
public class BuildLogic : MainLogic
{
	/// <summary>
	/// Called once the build stands where it was placed, with its id and level set: shows its level's model and tells the quests.
	/// </summary>
	public virtual void Constructed()
	{
		BuildObject build = GetComponent<BuildObject>();
		build.ShowLevelModel();
		Singleton<QuestSystem>.GetInstance().NotifyEvent(QuestDependency.DependencyType.Build, build.BuildID);
	}
}
