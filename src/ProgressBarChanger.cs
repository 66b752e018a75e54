/*
 * A bar whose width follows a stat supplied by StatListener. ValueChanged turns the new value into
 * a fraction and restarts MovingBar. MovingBar eases the current fraction toward that target each
 * frame and sets the slide width to maxWidth times it. Start takes maxWidth from the slide's
 * starting width.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ProgressBarChanger : StatListener
{
    [SerializeField]
    private RectTransform slideTransform;

    public float progress;

    [HideInInspector]
    public float maxWidth;

    [HideInInspector]
    public float minWidth;

    public bool isPlayer;

    private float curProgress;

    private Vector2 sizeDelta = Vector2.zero;

    protected override void ValueChanged(Stat sender, float value)
    {
        // A coroutine cannot be started on an inactive object, so changes that arrive while
        // disabled are dropped.
        if (!isActiveAndEnabled)
        {
            return;
        }

        // Uses the string form because stopping by name only affects coroutines started by name.
        StopCoroutine("MovingBar");

        progress = value / (sender.MaxValue - sender.MinValue);

        StartCoroutine("MovingBar");
    }

    private void RefreshBarPos()
    {
        sizeDelta.x = maxWidth * curProgress;
        slideTransform.sizeDelta = sizeDelta;
    }

    protected override void Start()
    {
        if (isPlayer)
        {
            Statistic = GUICanvasSoul.Instance.GUICanvasPlayerStats;
        }

        base.Start();

        if (slideTransform == null)
            slideTransform = GetComponent<RectTransform>();

        sizeDelta = slideTransform.sizeDelta;
        maxWidth = sizeDelta.x;
        curProgress = Statistic.GetStat(StatName).Value / 100.0f;
    }

    private IEnumerator MovingBar()
    {
        while (true)
        {
            // The step is the remaining gap times 4 per second, so the bar slows as it closes in.
            // Example: a gap of 0.5 at deltaTime 0.02 gives a step of 0.04.
            curProgress = Mathf.MoveTowards(curProgress, progress, (Mathf.Abs(progress - curProgress)) * Time.deltaTime * 4.0f);
            RefreshBarPos();
            yield return new WaitForEndOfFrame();
        }
    }
}
