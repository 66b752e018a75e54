/*
 * Shows a player stat's value in a Text. Start looks up the stat named by stat in the GUI canvas's
 * player stats, writes its current value and subscribes to resChangedEvent, so each change
 * rewrites the text. OnDestroy removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceStatListener : MonoBehaviour
{
    public Text myText;

    public string stat;

    public Stat listeningStat;

    private PlayerStats statistic;

    void ValueChanged(Stat sender, float value)
    {
        myText.text = value.ToString();
    }

    void Start()
    {
        statistic = GUICanvasSoul.Instance.GUICanvasPlayerStats;

        if (statistic != null)
            if (stat != string.Empty)
            {
                listeningStat = statistic.GetStat(stat);

                listeningStat.resChangedEvent += ValueChanged;
            }

        myText.text = listeningStat.Value.ToString();
    }

    void OnDestroy()
    {
        // Unsubscribing stops the stat from calling ValueChanged on this destroyed component.
        listeningStat.resChangedEvent -= ValueChanged;
    }
}
