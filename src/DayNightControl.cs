/*
 * Runs a four-phase day cycle from a looping timer. Update advances currentCycleTime by frame
 * time, wraps it at dayCycleLength and moves the phase forward one transition at a time. Each Set*
 * method switches skybox, music, ambient sound and the night cold effect on the player. Between
 * transitions, UpdateDaylight and UpdateFog blend sun, moon, ambient light, rim light and fog for
 * the current phase, and rotate the object by the cycle fraction. UpdateWorldTime maps the timer
 * to an hour, changes the weather from the second night on, and plays a sound once during the
 * first night. Initialize must run before any of this, because it computes the phase boundaries
 * and stores the sun intensity.
 */
using UnityEngine;

public class DayNightControl : MonoBehaviour
{
    [SerializeField]
    private Vector3 sunMultiplayerVector;
    public float dayCycleLength;
    /// <summary>
    /// Seconds into the current cycle, kept in [0, dayCycleLength) by the modulo in Update; every
    /// phase boundary is measured on this scale.
    /// </summary>
    public float currentCycleTime;
    public DayPhase currentPhase;
    public float hoursPerDay;
    public float dawnTimeOffset;
    /// <summary>
    /// Recomputed by UpdateWorldTime every frame, so writing it has no lasting effect.
    /// </summary>
    public int worldTimeHour;
    /// <summary>
    /// Incremented only in SetNight, so it counts nights begun; weather changes wait until it
    /// exceeds 1, and the scream needs it to equal 1.
    /// </summary>
    public int DayCount;

    public Color fullLight;
    public Color fullDark;

    public Material dawnDuskSkybox;
    public Color dawnFog;
    public Color duskFog;

    public Material daySkybox;
    public Color DawnRimColor;
    public Color DuskRimColor;
    public Color DayRimColor;
    public Color NightRimColor;
    public Light rimLight;

    public Color dayFog;

    public Material nightSkybox;
    public Color nightFog;

    /// <summary>
    /// Phase start times in seconds, set by Initialize.
    /// </summary>
    private float dawnTime;
    private float dayTime;
    private float duskTime;
    private float nightTime;
    private float quarterDay;
    /// <summary>
    /// Sun intensity captured in Initialize; it is the peak for both the sun and the moon.
    /// </summary>
    private float lightIntensity;

    [SerializeField]
    private Light sunLight;
    [SerializeField]
    private Light moonLight;
    private Transform thisTransform;

    /// <summary>
    /// Set in SetNight and cleared in SetDay; non-null means the night cold effect is still on the
    /// player.
    /// </summary>
    private Effect cold;
    public PlayerStats stat;

    private WeatherController weatherController;

    /// <summary>
    /// Latches once the first-night scream has played, so it plays at most once per component
    /// instance.
    /// </summary>
    private bool m_NightScream = false;

    public enum DayPhase
    {
        Night,
        Dawn,
        Day,
        Dusk
    }

    private void Initialize()
    {
        // With dayCycleLength 120 this gives quarterDay 30, dawn at 0, day at 15, dusk at 60 and
        // night at 75. Dawn and dusk therefore last 15 s each, while day and night last 45 s each.
        quarterDay = dayCycleLength * 0.25f;
        dawnTime = 0f;
        dayTime = dawnTime + quarterDay * 0.5f;
        duskTime = dayTime + quarterDay * 1.5f;
        nightTime = duskTime + quarterDay * 0.5f;
        lightIntensity = sunLight.intensity;
        thisTransform = transform;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, so these values are
    /// inspector defaults only.
    /// </summary>
    private void Reset()
    {
        dayCycleLength = 120f;
        hoursPerDay = 24f;
        dawnTimeOffset = 3f;
        fullDark = new Color(0.1254902f, 0.10980392f, 0.18039216f);
        fullLight = new Color(0.99215686f, 0.972549f, 0.8745098f);
        dawnFog = new Color(0.52156866f, 0.4862745f, 0.40000001f);
        dayFog = new Color(0.7058824f, 0.8156863f, 0.81960785f);
        nightFog = new Color(0.047058824f, 0.05882353f, 0.35686275f);
    }

    private void Start()
    {
        // Initialize must run before UpdateWorldTime, and weatherController must be found first
        // because UpdateWorldTime reads its ChangeWeatherCount.
        Initialize();
        stat = FindObjectOfType<PlayerStats>();
        weatherController = FindObjectOfType<WeatherController>();
        UpdateWorldTime();
    }

    private void Update()
    {
        // Each transition requires the preceding phase, so phases advance strictly Night, Dawn,
        // Day, Dusk, at most one step per frame. Night to Dawn also needs the time to lie between
        // dawnTime and dayTime, which only happens after the timer wraps. After an external Set*
        // call, the cycle moves on only when the timer reaches the next matching boundary.
        if (currentCycleTime > nightTime && currentPhase == DayPhase.Dusk)
            SetNight();
        else if (currentCycleTime > duskTime && currentPhase == DayPhase.Day)
            SetDusk();
        else if (currentCycleTime > dayTime && currentPhase == DayPhase.Dawn)
            SetDay();
        else if (currentCycleTime > dawnTime && currentCycleTime < dayTime && currentPhase == DayPhase.Night)
            SetDawn();
        // Hour and fog use the time before this frame's advance, while UpdateDaylight below uses
        // the advanced, wrapped time.
        UpdateWorldTime();
        UpdateFog();
        currentCycleTime += Time.deltaTime;
        // The overshoot is kept, e.g. 119.99 + 0.02 becomes 0.01 at length 120.
        currentCycleTime = currentCycleTime % dayCycleLength;
        UpdateDaylight();
    }

    public void SetDawn()
    {
        BackgroundMusic.Instance.SetRandomMusic();
        RenderSettings.skybox = dawnDuskSkybox;
        sunLight.enabled = true;
        currentPhase = DayPhase.Dawn;
        CheckSound();
    }

    public void SetDay()
    {
        // Removes the cold effect added by the previous SetNight; before the first night there is
        // none.
        if (cold != null)
        {
            stat.effectsController.RemoveEffect(gameObject, cold);
            cold = null;
        }
        BackgroundMusic.Instance.SetRandomMusic();
        RenderSettings.skybox = daySkybox;
        RenderSettings.ambientLight = fullLight;
        // Restores the full stored intensity in case the dawn ramp ended short of it.
        sunLight.intensity = lightIntensity;
        currentPhase = DayPhase.Day;
        CheckSound();
    }

    public void SetDusk()
    {
        BackgroundMusic.Instance.SetRandomMusic();
        RenderSettings.skybox = dawnDuskSkybox;
        currentPhase = DayPhase.Dusk;
        CheckSound();
    }

    public void SetNight()
    {
        BackgroundMusic.Instance.SetRandomMusic();
        DayCount++;
        // A fresh cold effect is created each night and kept in cold so that SetDay can remove it.
        cold = Singleton<EffectsSystem>.GetInstance().CreateEffect("Eff_NightCold");
        stat.effectsController.AddEffect(this.gameObject, cold);
        RenderSettings.skybox = nightSkybox;
        RenderSettings.ambientLight = fullDark;
        currentPhase = DayPhase.Night;
        CheckSound();

        // Called unconditionally at the start of every night.
        Singleton<MindClasses.MindSystem>.GetInstance().ShowMind("FirstNight", true, 100, 4f);
    }

    private void UpdateDaylight()
    {
        if (currentPhase == DayPhase.Dawn)
        {

            moonLight.intensity = 0f;
            // Progress runs from 0 to 1 over dawn (a length of quarterDay * 0.5) and is eased by
            // the smootherstep 6p^5 - 15p^4 + 10p^3, e.g. 0.5 stays 0.5 and 0.25 becomes about
            // 0.10. The ambient light is lerped from its current value every frame, so the blend
            // compounds and reaches fullLight ahead of the curve.
            float step = currentCycleTime - dawnTime;
            float progress = step / (quarterDay * 0.5f);
            progress = progress * progress * progress * (progress * (6f * progress - 15f) + 10f);
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, fullLight, progress);
            // Linear ramp; at length 120 the sun is at half of lightIntensity 7.5 s into dawn.
            sunLight.intensity = lightIntensity * (step / (quarterDay * 0.5f));

        }
        else if (currentPhase == DayPhase.Dusk)
        {

            float step = currentCycleTime - duskTime;
            float progress = step / (quarterDay * 0.5f);
            progress = progress * progress * progress * (progress * (6f * progress - 15f) + 10f);
            RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, fullDark, progress);
            // Linear fade from lightIntensity at the start of dusk to zero at the start of night.
            sunLight.intensity = lightIntensity * (((quarterDay * 0.5f) - step) / (quarterDay * 0.5f));

        }
        else if (currentPhase == DayPhase.Night)
        {

            sunLight.intensity = 0f;
            // Night spans 1.5 quarterDay. The moon rises linearly over the first 0.75 quarterDay
            // and falls over the second, so at length 120 it starts at 75, peaks at 97.5 and is
            // back to zero at 120.
            float step = currentCycleTime - nightTime;
            if (step > quarterDay * 0.75)
            {

                step = (currentCycleTime - nightTime) - quarterDay * 0.75f;
                moonLight.intensity = lightIntensity * (((quarterDay * 0.75f) - step) / (quarterDay * 0.75f));
            }
            else
            {
                moonLight.intensity = lightIntensity * (step / (quarterDay * 0.75f));

            }
        }
        // The angle is the cycle fraction times 360 degrees, e.g. 30 of 120 s gives 90 degrees,
        // scaled per axis by sunMultiplayerVector.
        thisTransform.localRotation = Quaternion.Euler(sunMultiplayerVector * (currentCycleTime / dayCycleLength * 360f));
    }

    private void UpdateFog()
    {
        if (currentPhase == DayPhase.Dawn)
        {

            // Same eased, compounding blend as the daylight, toward this phase's rim and fog
            // colors, with t measured over the phase length.
            float t = (currentCycleTime - dawnTime) / (quarterDay * 0.5f);
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            rimLight.color = Color.Lerp(rimLight.color, DawnRimColor, t);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, dawnFog, t);

        }
        else if (currentPhase == DayPhase.Day)
        {

            // Day is normalized over quarterDay although it lasts 1.5 quarterDay, so t reaches 1
            // at 45 s into day at length 120. Color.Lerp clamps t, and the eased value stays at or
            // above 1 once t passes 1, so rim and fog then hold the day colors.
            float t = (currentCycleTime - dayTime) / quarterDay;
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            rimLight.color = Color.Lerp(rimLight.color, DayRimColor, t);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, dayFog, t);

        }
        else if (currentPhase == DayPhase.Dusk)
        {

            float t = (currentCycleTime - duskTime) / (quarterDay * 0.5f);
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            rimLight.color = Color.Lerp(rimLight.color, DuskRimColor, t);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, duskFog, t);

        }
        else if (currentPhase == DayPhase.Night)
        {

            float t = (currentCycleTime - nightTime) / (quarterDay * 1.5f);
            t = t * t * t * (t * (6f * t - 15f) + 10f);
            rimLight.color = Color.Lerp(rimLight.color, NightRimColor, t);
            RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, nightFog, t);

        }
    }

    private void UpdateWorldTime()
    {
        // The hour is the ceiling of the cycle fraction times hoursPerDay, shifted by
        // dawnTimeOffset and wrapped. At length 120 with 24 hours and offset 3, t 0 gives 3, t 0.1
        // gives 4, t 60 gives 15, and t above 115 gives 27 % 24 = 3.
        worldTimeHour = (int)((Mathf.Ceil(currentCycleTime / dayCycleLength * hoursPerDay) + dawnTimeOffset) % hoursPerDay);
        // Whole seconds are compared against div, so the change fires on every frame of a second
        // whose floor is a multiple of div. With length 120 and a count of 4, div is 30 and
        // seconds 0, 30, 60 and 90 match. The second argument uses integer division, e.g. 120 / 24
        // = 5.
        float div = dayCycleLength / weatherController.ChangeWeatherCount;
        if (DayCount > 1 && (int)currentCycleTime % div == 0)
        {
            weatherController.ChangeWeather(stat, (int)dayCycleLength / (int)hoursPerDay);
        }
        // Hour 3 occurs only at t 0 or in the last 1/24 of the cycle, so this plays near the end
        // of the first night.
        if ((!m_NightScream) && DayCount == 1 && worldTimeHour == 3)
        {
            GUICanvasSoul.Instance.GUICanvasPlayerLogic.GetMainSound.PlaySound("NightScream", true, true, false);
            m_NightScream = true;
        }

    }

    /// <summary>
    /// Dawn and Day switch to the day ambience, Night switches to the night ambience, and Dusk
    /// leaves the current one playing.
    /// </summary>
    void CheckSound()
    {
        switch (currentPhase)
        {
            case DayPhase.Dawn:
                BackgroundSound.instance.StopAmbient("night", true, 1.5f);
                BackgroundSound.instance.PlayAmbient("day", true, 1.5f, false);
                break;
            case DayPhase.Day:
                BackgroundSound.instance.StopAmbient("night", true, 1.5f);
                BackgroundSound.instance.PlayAmbient("day", true, 1.5f, false);
                break;
            case DayPhase.Dusk: break;
            case DayPhase.Night:
                BackgroundSound.instance.StopAmbient("day", true, 1.5f);
                BackgroundSound.instance.PlayAmbient("night", true, 1.5f, false);
                break;
        }
    }
}
