/*
 * Shows warning icons over a character when Health, Hunger or Cold drops below its critical level,
 * and turns the icons to face the camera. On Start it finds PlayerStats under the same parent and
 * subscribes IconShow to the changed event of each of the three stats. IconShow toggles the icon
 * for the stat that fired. Only when an icon's visibility actually flips does PositionSet lay out
 * the visible icons in a row. Update copies the camera rotation while any icon is shown, and
 * OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class CriticalStateScript : MonoBehaviour
{
    public Transform CameraTransform;
    private Transform thisTransform;
    /// <summary>
    /// Indexed by stat: 0 is Health, 1 is Hunger and 2 is Cold. IconShow and PositionSet both rely
    /// on this order and on the array having at least three entries.
    /// </summary>
    public GameObject[] States;
    private Transform[] StatesPos;
    /// <summary>
    /// Visibility snapshot written by PositionSet and read by its layout branches.
    /// </summary>
    private bool[] StatesActive;
    private int statesActiveLength;
    private bool statesActiveExist;
    private bool wasActive;
    private bool valuesChanged;
    private Vector3 statePosition = Vector3.zero;
    public float offsetDistance;

    private PlayerStats playerStat;


    private void Start()
    {
        StatesPos = new Transform[States.Length];
        StatesActive = new bool[States.Length];
        thisTransform = GetComponent<Transform>();
        // Searches the parent's children and their descendants, so this object must have a parent.
        playerStat = transform.parent.GetComponentInChildren<PlayerStats>();

        if (!playerStat)
        {
            Debug.LogError(this.GetType().Name + " didn't find mainState");
        }
        else
        {
            // Subscribing only when the stats were found lets OnDestroy use the same check before
            // unsubscribing.
            this.EventSubscription(SimpleOperations.Add);

        }

        for (int i = 0; i < States.Length; i++)
        {
            StatesPos[i] = States[i].GetComponent<Transform>();
        }
    }

    public void IconShow(Stat sender, float value)
    {

        if (playerStat)
        {
            valuesChanged = false;
            switch (sender.name)
            {
                case "Health":
                    wasActive = States[0].activeInHierarchy;
                    // The threshold is a fraction of the maximum. With criticalPercent 0.2 and
                    // MaxValue 100, the icon shows while value is below 20 and hides at exactly
                    // 20.
                    if (sender.criticalPercent * sender.MaxValue > value)
                    {
                        States[0].SetActive(true);
                    }
                    else
                    {
                        States[0].SetActive(false);
                    }

                    // Comparing against the state captured before the toggle means the layout is
                    // only rebuilt when this icon actually appeared or disappeared.
                    if (States[0].activeInHierarchy != wasActive)
                    {
                        this.valuesChanged = true;
                    }
                    break;
                case "Hunger":
                    wasActive = States[1].activeInHierarchy;
                    if (sender.criticalPercent * sender.MaxValue > value)
                    {
                        States[1].SetActive(true);
                    }
                    else
                    {
                        States[1].SetActive(false);
                    }
                    if (States[1].activeInHierarchy != wasActive)
                    {
                        this.valuesChanged = true;
                    }
                    break;
                case "Cold":
                    wasActive = States[2].activeInHierarchy;
                    if (sender.criticalPercent * sender.MaxValue > value)
                    {
                        States[2].SetActive(true);
                    }
                    else
                    {
                        States[2].SetActive(false);
                    }
                    if (States[2].activeInHierarchy != wasActive)
                    {
                        this.valuesChanged = true;
                    }
                    break;
                default:
                    // A stat name other than the three handled ones is logged and changes no icon.
                    Debug.LogError(this.GetType().Name + ": " + sender.name + " is wrong. Please check stateName.");
                    break;
            }


            if (valuesChanged)
            {
                this.PositionSet();
            }

        }
    }

    private void PositionSet()
    {
        statesActiveLength = 0;

        for (int i = 0; i < States.Length; i++)
        {
            if (States[i].activeInHierarchy)
            {
                statesActiveLength++;
                StatesActive[i] = true;
            }
            else
            {
                StatesActive[i] = false;
            }
        }

        if (statesActiveLength != 0)
        {
            statesActiveExist = true;
        }
        else
        {
            statesActiveExist = false;
        }

        // When no icon is active, no position is changed.
        if (statesActiveLength != 0)
        {
            //if all staties show and centered
            if (StatesActive[0] && StatesActive[1] && StatesActive[2])
            {
                // All three shown: Health on the left, Hunger in the centre and Cold on the right,
                // each offsetDistance apart. For example, offsetDistance 1 gives x = -1, 0 and 1.
                statePosition.x = 0 - offsetDistance;
                StatesPos[0].localPosition = statePosition;

                statePosition.x = 0f;
                StatesPos[1].localPosition = statePosition;

                statePosition.x = 0 + offsetDistance;
                StatesPos[2].localPosition = statePosition;
            }
            //if health shows
            else if (StatesActive[0])
            {
                // Health is shown along with one other icon. Health goes to -offsetDistance/2 and
                // the other to +offsetDistance/2, for example -0.5 and 0.5 when offsetDistance is
                // 1.
                statePosition.x = 0 - offsetDistance / 2;
                StatesPos[0].localPosition = statePosition;

                if (StatesActive[1])
                {
                    statePosition.x = 0 + offsetDistance / 2;
                    StatesPos[1].localPosition = statePosition;
                }
                else
                {
                    statePosition.x = 0 + offsetDistance / 2;
                    StatesPos[2].localPosition = statePosition;
                }
            }
            //if health doesnt
            else if (!StatesActive[0])
            {
                // Without Health, two icons split evenly around the centre, and a single icon sits
                // at x = 0.
                if (StatesActive[1] && StatesActive[2])
                {
                    statePosition.x = 0 - offsetDistance / 2;
                    StatesPos[1].localPosition = statePosition;
                    statePosition.x = 0 + offsetDistance / 2;
                    StatesPos[2].localPosition = statePosition;
                }
                else if (StatesActive[1])
                {
                    statePosition.x = 0;
                    StatesPos[1].localPosition = statePosition;
                }
                else
                {
                    statePosition.x = 0;
                    StatesPos[2].localPosition = statePosition;
                }
            }
        }
    }

    private void Update()
    {
        // The icons are turned to face the camera only while some icon is visible and a camera is
        // assigned.
        if (statesActiveExist && CameraTransform != null)
        {
            thisTransform.rotation = CameraTransform.rotation;
        }
    }

    private void EventSubscription(SimpleOperations operation)
    {
        switch (operation)
        {
            case SimpleOperations.Add:
                playerStat.Cold.changedEvent += IconShow;
                playerStat.Hunger.changedEvent += IconShow;
                playerStat.Health.changedEvent += IconShow;
                break;
            case SimpleOperations.Subtract:
                playerStat.Cold.changedEvent -= IconShow;
                playerStat.Hunger.changedEvent -= IconShow;
                playerStat.Health.changedEvent -= IconShow;
                break;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes only when Start subscribed, that is, when stats were found.
        if (playerStat)
            this.EventSubscription(SimpleOperations.Subtract);
    }
}
