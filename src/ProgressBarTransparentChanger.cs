/*
 * Extends the bar so it shows only while its stat keeps changing. Each change restarts ShowTimer,
 * which sets show true, then false after showTime seconds. Every write to show restarts
 * AlphaChanger. AlphaChanger fades all child images in or out at alphaSpeed, turning them and
 * disablingScripts on before a fade-in and off after a fade-out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProgressBarTransparentChanger : ProgressBarChanger
{

    public float showTime = 1.0f;

    public MonoBehaviour[] disablingScripts;

    public float alphaSpeed = 1.0f;

    private Image[] images;

    private bool mShow;
    public bool show { 
		get { return mShow; } 
		set {			
            mShow = value;
            StopCoroutine("AlphaChanger");
            StartCoroutine("AlphaChanger");
        }
    }

    protected override void Start()
    {
        base.Start();

        images = GetComponentsInChildren<Image>();
        // Starts hidden, with the images inactive and the listed scripts disabled.
        SetActive(false);
    }

    protected override void ValueChanged(Stat sender, float value)
    {
        if (gameObject.activeSelf)
        {
            base.ValueChanged(sender, value);

            StopCoroutine("ShowTimer");
            // Restarting the timer keeps the bar shown until showTime after the most recent
            // change.
            StartCoroutine("ShowTimer");
        }
    }

    private IEnumerator ShowTimer()
    {
        show = true;
        yield return new WaitForSeconds(showTime);
        show = false;
    }

    private IEnumerator AlphaChanger()
    {

        if (images.Length > 0)
        {
            if (show) SetActive(true);

            // Starts from the first image's current alpha, so a fade reversed midway continues
            // from there. Example: fading out from 0.4 at alphaSpeed 1 reaches 0 in 0.4 s.
            float alpha = images[0].color.a;

            do
            {
                alpha = Mathf.Clamp01(alpha + ((show) ? 1 : -1) * alphaSpeed * Time.deltaTime);

                for (int i = 0; i < images.Length; i++)
                {
                    Color color = images[i].color;
                    color.a = alpha;
                    images[i].color = color;
                }

                yield return new WaitForEndOfFrame();
            }
            while (show ? alpha != 1 : alpha != 0);

            if (!show) SetActive(false);
        }
    }

    private void SetActive(bool active)
    {
        foreach (Image image in images)
        {
            image.gameObject.SetActive(active);
        }
        foreach (MonoBehaviour script in disablingScripts) script.enabled = active;
    }
}
