/*
 * Keeps a second day clock with a coroutine instead of Update. Once per frame it advances
 * currentTimeOfDay as a fraction from 0 to 1, derives currentTime in hours, wraps and counts days,
 * and calls UpdateSun. UpdateSun rotates the sun, changes the weather at fixed hour marks, and
 * applies or lifts the night cold effect, with matching ambient sound, inside narrow fraction
 * windows.
 */
using UnityEngine;
using System.Collections;
using System;

public class DayNightCycle : MonoBehaviour
{
    public int realSecondsInOneGameHour = 30;
    /// <summary>
    /// Recomputed every frame from realSecondsInOneGameHour (30 gives 720 s per day), so this
    /// initializer is overwritten.
    /// </summary>
    private float secondsInFullDay = 120f;
    [Range(0f, 1f)]
    public float currentTimeOfDay = 0.3f;
    [HideInInspector]
	public float timeMultiplier = 1f;//скорость прогрессии
	public Light sun;
    public Color sunriseColor;
    public Color nightColor;
    public Color defSunColor;

    private int dayCount;
    [Range(0, 24)]
    public float currentTime;
    public int DayCount { get { return dayCount; } }

    private PlayerStats stat;
    private WeatherController weatherController;

    [SerializeField]
    private MainSound mainSound;
    /// <summary>
    /// Fetches MainSound from this object on first access if none was assigned.
    /// </summary>
    public MainSound GetMainSound
    {
        get
        {
            if (mainSound == null)
                mainSound = GetComponent<MainSound>();
            return mainSound;
        }
    }

    private Effect cold;

    private void Start()
    {

        sunriseColor.a = 1f;
        defSunColor.a = 1f;
        weatherController = FindObjectOfType<WeatherController>();
        stat = FindObjectOfType<PlayerStats>();
        // Replaces any light assigned in the inspector with this object's Light.
        sun = GetComponent<Light>();
        StartCoroutine(MovingSun());

        // Fractions up to 0.23 or from 0.75 count as night, matching the bands that UpdateSun
        // uses.
        if (currentTimeOfDay <= 0.23f || currentTimeOfDay >= 0.75f)
        {
            BackgroundSound.instance.StopAmbient("day", true, 1.5f);
            BackgroundSound.instance.PlayAmbient("night", true, 1.5f, false);
        }
        else
        {
            BackgroundSound.instance.StopAmbient("night", true, 1.5f);
            BackgroundSound.instance.PlayAmbient("day", true, 1.5f, false);
        }
    }

    IEnumerator MovingSun()
    {
        while (true)
        {
            UpdateSun();
            secondsInFullDay = realSecondsInOneGameHour * 24; //In game this is 24 hours
            currentTimeOfDay += (Time.deltaTime / secondsInFullDay) * timeMultiplier;
            currentTime = 24 * currentTimeOfDay;
            if (currentTimeOfDay >= 1f)
            {
                // Resets to exactly 0, dropping the overshoot past 1.
                currentTimeOfDay = 0;
                dayCount++;
                Debug.Log(DayCount);
            }
            // Resumes once per rendered frame, after rendering.
            yield return new WaitForEndOfFrame();
        }
    }

    void NightColdEffect()
    {
        cold = Singleton<EffectsSystem>.GetInstance().CreateEffect("Eff_NightCold");
        stat.effectsController.AddEffect(this.gameObject, cold);


        BackgroundSound.instance.StopAmbient("day", true, 1.5f);
        BackgroundSound.instance.PlayAmbient("night", true, 1.5f, false);
    }

    void ColdOver()
    {
        stat.effectsController.EffectOver(cold);
        cold = null;


        BackgroundSound.instance.StopAmbient("night", true, 1.5f);
        BackgroundSound.instance.PlayAmbient("day", true, 1.5f, false);
    }

    void UpdateSun()
    {

        // The X angle is fraction * 360 - 90: -90 at 0, 0 at 0.25, 90 at 0.5 and 180 at 0.75.
        sun.transform.localRotation = Quaternion.Euler((currentTimeOfDay * 360f) - 90f, 170f, 0);
        float div = 24f / weatherController.ChangeWeatherCount;
        // The hour, rounded to two decimals, must land exactly on a multiple of div, e.g. 0, 6, 12
        // or 18 when the count is 4. At 30 s per game hour that window lasts about 0.3 s, so it
        // can match on several frames.
        if (Math.Round(currentTime, 2) % div == 0)
        {
            weatherController.ChangeWeather(stat, realSecondsInOneGameHour);
        }

        // Nothing happens in the night band. Cold is lifted only between 0.23 and 0.25 and applied
        // only between 0.73 and 0.75, so a start at night brings no cold until the next 0.73.
        if (currentTimeOfDay <= 0.23f || currentTimeOfDay >= 0.75f)
        {
        }
        else if (currentTimeOfDay <= 0.25f)
        {
            if (cold != null)
            {
                ColdOver();
            }
            sun.color = Color.Lerp(sun.color, sunriseColor, 0.1f);
        }
        else if (currentTimeOfDay >= 0.73f && cold == null)
        {
            NightColdEffect();
        }

        if (currentTimeOfDay >= 0.27f && currentTimeOfDay <= 0.74f)
        {
            // Moves 5% of the remaining gap per frame; this band overlaps the cold window between
            // 0.73 and 0.74.
            sun.color = Color.Lerp(sun.color, defSunColor, 0.05f);
        }
    }
}
