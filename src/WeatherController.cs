using System.Collections;
using UnityEngine;

/// <summary>
/// Storms: ChangeWeatherCount times a game day the day cycle calls ChangeWeather, which may start a winter storm
/// (Eff_WinterStorm on the player) lasting a few game hours. Online only the host decides; it sends the storm through
/// Transport and the other players start the same storm in CommandActiveStorm.
/// </summary>
public class WeatherController : MonoBehaviour
{
	private const string stormEffectID = "Eff_WinterStorm";

	[SerializeField]
	private int changeWeatherCount = 4;
	[SerializeField]
	private float stormChance = 0.3f;
	[SerializeField]
	private int minStormHours = 1;
	[SerializeField]
	private int maxStormHours = 3;

	private PlayerLogic player;
	private EffectsController stormTarget;
	private Effect storm;
	private float nextChangeTime;

	public int ChangeWeatherCount { get { return changeWeatherCount; } }

	public void Init(PlayerLogic player)
	{
		this.player = player;
	}

	/// <summary>
	/// Rolls for a storm on the given stats. The day cycle calls it on every frame of the matching moment,
	/// so calls within a game hour of the last one are ignored, as are calls during a storm.
	/// </summary>
	public void ChangeWeather(PlayerStats stats, int secondsPerGameHour)
	{
		MultiplayerWindow mWindow = MultiplayerWindow.instance;
		if (mWindow && !mWindow.LocalGamePlayer.isServer)
			return;
		if (storm != null || Time.time < nextChangeTime)
			return;
		nextChangeTime = Time.time + secondsPerGameHour;
		if (Random.value >= stormChance)
			return;

		int hours = Random.Range(minStormHours, maxStormHours + 1);
		StartStorm(stats.effectsController, hours * secondsPerGameHour);
		if (mWindow)
			mWindow.playersTransport[mWindow.LocalGamePlayer.netId].Cmd_ServerWeatherChanged(hours, secondsPerGameHour);
	}

	/// <summary>The host's storm on this player: inGameHour game hours of duration seconds each.</summary>
	public void CommandActiveStorm(int inGameHour, float duration)
	{
		if (storm != null)
			return;
		StartStorm(player.Stat.effectsController, inGameHour * duration);
	}

	private void StartStorm(EffectsController target, float seconds)
	{
		stormTarget = target;
		storm = Singleton<EffectsSystem>.GetInstance().CreateEffect(stormEffectID);
		stormTarget.AddEffect(gameObject, storm);
		StartCoroutine(StormEnd(seconds));
	}

	private IEnumerator StormEnd(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		stormTarget.RemoveEffect(gameObject, storm);
		storm = null;
	}
}
