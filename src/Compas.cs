/*
 * Drives the on-screen compass. On Start it registers itself with CameraMovement, which can then
 * turn the arrow through the write-only rotation property. Pointer events tint the compass and
 * arrow images for hover and press. A press followed by a release, with no exit in between, opens
 * the map window.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Compas : MonoBehaviour, IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler{

    [SerializeField] private Image m_CompasImg;
    [SerializeField] private Image m_ArrowImg;

    private bool m_MouseDown;

    private Color m_SelectedColor = new Color(0.9f, 0.9f, 0.9f);
    private Color m_ClickedColor = new Color(0.8f, 0.8f, 0.8f);

    void Start()
    {
        CameraMovement.Instance.compas = this;
    }

    /// <summary>
    /// Only the arrow's Z euler angle is replaced; its X and Y angles are kept. Setting 90, for
    /// instance, turns the arrow to 90 degrees about Z.
    /// </summary>
    public float rotation
    {
        set
        {
            Vector3 tmpRotation = m_ArrowImg.transform.rotation.eulerAngles;
            tmpRotation.z = value;
            m_ArrowImg.transform.rotation = Quaternion.Euler(tmpRotation);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        m_MouseDown = true;
        m_CompasImg.color = m_ClickedColor;
        m_ArrowImg.color = m_ClickedColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // OnPointerExit clears m_MouseDown, so dragging off the compass before releasing does not
        // open the map.
        if (m_MouseDown)
        {
            Debug.Log("click");
            m_CompasImg.color = m_SelectedColor;
            m_ArrowImg.color = m_SelectedColor;
            GUICanvasSoul.Instance.ShowMapWindow();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        m_CompasImg.color = m_SelectedColor;
        m_ArrowImg.color = m_SelectedColor;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        m_CompasImg.color = Color.white;
        m_ArrowImg.color = Color.white;
        m_MouseDown = false;
    }
}
