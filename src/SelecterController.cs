/*
 * Drives the mouse cursor and a selection marker. While enabled, a coroutine casts a ray from the
 * main camera through the pointer every 0.3 seconds, swaps the cursor image by the tag of what it
 * hits, and opens or closes a world-space dialog over quest objects. The last hit is kept in a
 * field, so SelectPointedTarget acts on what the most recent tick saw instead of casting again.
 * Selecting a target parents this object to it, turns on the child Projector and sizes it to the
 * target's bounds, and ClearTarget undoes that. Start must run before SetTarget, since it fills
 * the transform and projector fields.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using MiniWindow;

public class SelecterController : MonoBehaviour
{
    #region Class vars
    /// <summary>
    /// Set by SetTarget and read back by SelectPointedTarget; ClearTarget leaves it as it is.
    /// </summary>
    Transform targetTransform;
    /// <summary>
    /// Cached in Start; OnEnable uses its being null to tell the first enabling, before Start, from
    /// later ones.
    /// </summary>
    Transform thisTransform;
    [SerializeField]
    List<string> selectableTags = new List<string>();

    [SerializeField]
    Texture2D cursorPickUp;
    [SerializeField]
    Texture2D cursorDefault;
    [SerializeField]
    Texture2D cursorMiningWood;
    [SerializeField]
    Texture2D cursorMiningStone;
    [SerializeField]
    Texture2D cursorAttack;
    [SerializeField]
    Texture2D inHouse;

    /// <summary>
    /// Assigned in Start, so it is null until this object's first frame.
    /// </summary>
    public static SelecterController Instance { get; private set; }

    private Window m_DialogWindow;
    private Projector m_SelectorProjector;
    /// <summary>
    /// Written by each CursorUpdate tick and read by SelectPointedTarget, so a selection can lag
    /// the pointer by up to 0.3 seconds.
    /// </summary>
    private RaycastHit hit;
    #endregion

    #region Properties
    private bool cursorRendererEnabled = true;
    public bool CursorRendererEnabled
    {
        get
        {
            return cursorRendererEnabled;
        }
        set
        {
            // Ignored while the component is disabled and when the value does not change; the
            // second guard keeps a repeated true from starting a second CursorUpdate loop.
            if (!enabled || cursorRendererEnabled == value)
                return;

            cursorRendererEnabled = value;
            if (!cursorRendererEnabled)
            {
                // Stopping the loop here also ends any other coroutine running on this component.
                StopAllCoroutines();
                Cursor.SetCursor(cursorDefault, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                StartCoroutine(CursorUpdate());
            }
        }
    }
    public Projector selectorProjector
    {
        get
        {
            // Looks the Projector up once and caches it; Start fills the same field.
            return m_SelectorProjector != null ? m_SelectorProjector : (m_SelectorProjector = GetComponentInChildren<Projector>());
        }
    }
    #endregion

    #region Unity Methos
    void Start()
    {
        Instance = this;
        thisTransform = transform;
        StartCoroutine(CursorUpdate());
        m_SelectorProjector = GetComponentInChildren<Projector>();
    }



    public void SetSelectableTags(string itemID)
    {
        // Takes the target tag list from the item balance for itemID, so what can be selected
        // depends on the chosen item.
        selectableTags = Singleton<ItemSystem>.GetInstance().GetBalance(itemID).targetTagList;
    }
    public void OnDisable()
    {
        StopAllCoroutines();
        Cursor.SetCursor(cursorDefault, Vector2.zero, CursorMode.Auto);
    }

    public void OnEnable()
    {
        // the first enabling comes before Start, which starts the cursor itself
        if (thisTransform != null)
            StartCoroutine(CursorUpdate());
    }

    public void SetTarget(GameObject target)
    {
        targetTransform = target.transform;
        thisTransform.SetParent(targetTransform);
        // Keeps the marker's current local height but centres it on the target in x and z.
        thisTransform.localPosition = new Vector3(0f, thisTransform.localPosition.y, 0f);
        m_SelectorProjector.enabled = true;

        CalibrateSelectSize(targetTransform.gameObject);
    }

    /// <summary>The object under the pointer, made the target, when it bears one of the selectable tags; otherwise null.</summary>
    public GameObject SelectPointedTarget()
    {
        // Null when the last tick hit nothing or the hit's tag is not in the selectable list.
        if (hit.collider == null || !selectableTags.Contains(hit.collider.tag))
            return null;
        SetTarget(hit.collider.gameObject);
        return targetTransform.gameObject;
    }

    private void CalibrateSelectSize(GameObject targetObject)
    {
        float xMax = 1f;
        float yMax = 1f;
        // Players are measured by their CharacterController bounds, and anything else by the mesh
        // of a MeshFilter found through ComponentSeeker with child priority.
        if (targetObject.tag == "Player")
        {
            CharacterController pController = (CharacterController)ComponentSeeker.FindComponentInGameObject(targetObject, typeof(CharacterController), ComponentSeeker.SeekPriority.Child);
            xMax = pController.bounds.extents.x;
            yMax = pController.bounds.extents.y;
        }
        else
        {
            Mesh targetMesh = ((MeshFilter)ComponentSeeker.FindComponentInGameObject(targetObject, typeof(MeshFilter), ComponentSeeker.SeekPriority.Child)).mesh;
            xMax = targetMesh.bounds.extents.x;
            yMax = targetMesh.bounds.extents.y;
        }
        // Only the x extent sets the size, plus a margin: an extent of 1.5 gives (1.5 + 0.2) / 1 +
        // 0.1 = 1.8.
        m_SelectorProjector.orthographicSize = (xMax + 0.2f)/1f + 0.1f;
    }

    public void ClearTarget()
    {
        gameObject.transform.localScale = Vector3.one;
        m_SelectorProjector.enabled = false;
        thisTransform.SetParent(null);
        // Detached and parked at the world origin until the next SetTarget.
        thisTransform.position = Vector3.zero;
    }

    void OnDestroy()
    {
        StopCoroutine("CursorUpdate");
    }

    IEnumerator CursorUpdate()
    {
        while (cursorRendererEnabled)
        {
            // The mask covers six layers, but the switch below matches tags, not layers.
            int layer = LayerMask.GetMask(new String[] { "Usable", "Build", "Mining", "Enemy", "Door", "QuestUsable" });
            // Rays reach 30 units from the main camera through the mouse position.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 30f, layer))
            {
                // A dialog opens only when none is open and the quest object reports its pop
                // window as active. It stays up while the pointer keeps hitting something, and it
                // closes on the first tick that hits nothing.
                if (hit.collider.gameObject.CompareTag("QuestUsable") && m_DialogWindow == null)
                {
                    IObjectPopWindow questUsable = hit.collider.GetComponent<IObjectPopWindow>();
                    if (questUsable.isPopWindowActive)
                    {
                        m_DialogWindow = new GameObject("DialogWindow").AddComponent<Window>();
                        m_DialogWindow.SetWorldPosition(questUsable.infoPosition);
                        m_DialogWindow.text = LocalizationSystem.GetInstance().GetText(questUsable.idString);
                    }
                }

                switch (hit.collider.gameObject.tag)
                {
                    case "Mining":
                        // For mining objects the cursor depends on the MiningLogic actor id; any
                        // other id than Tree or Stone leaves the cursor as it was.
                        switch (hit.collider.gameObject.GetComponent<MiningLogic>().ActorID)
                        {
                            case "Tree":
                                Cursor.SetCursor(cursorMiningWood, Vector2.zero, CursorMode.Auto);
                                break;

                            case "Stone":
                                Cursor.SetCursor(cursorMiningStone, Vector2.zero, CursorMode.Auto);
                                break;
                        }
                        break;
                    case "Enemy":
                        Cursor.SetCursor(cursorAttack, Vector2.zero, CursorMode.Auto);
                        break;
                    case "Build":
                        Cursor.SetCursor(inHouse, Vector2.zero, CursorMode.Auto);
                        break;
                    case "House":
                        Cursor.SetCursor(inHouse, Vector2.zero, CursorMode.Auto);
                        break;
                    // Every tag without its own case, QuestUsable among them, gets the pick-up
                    // cursor.
                    default:
                        Cursor.SetCursor(cursorPickUp, Vector2.zero, CursorMode.Auto);
                        break;
                }
            }
            else if (m_DialogWindow != null)
            {
                m_DialogWindow.StartClosing();
                m_DialogWindow = null;
            }
            else
            {
                Cursor.SetCursor(cursorDefault, Vector2.zero, CursorMode.Auto);
            }
            // The loop ends once cursorRendererEnabled turns false.
            yield return new WaitForSeconds(0.3f);
        }
    }

    #endregion
}
