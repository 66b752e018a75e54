/*
 * Sets itself up at Awake as a world-space UI canvas by adding Canvas, CanvasScaler and
 * GraphicRaycaster to its own object and renaming that object. It exposes itself through the
 * static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUICanvas3D : MonoBehaviour
{
    public static GUICanvas3D Instance
    {
        get;
        private set;
    }

    private Canvas m_Canvas;
    private CanvasScaler m_CanvasScaler;
    private GraphicRaycaster m_GraphicRaycaster;

    private void Awake()
    {
        // Set without a check, so the last object to wake becomes Instance.
        Instance = this;
        gameObject.name = "GUICanvas3D";
        m_Canvas = gameObject.AddComponent<Canvas>();
        m_Canvas.renderMode = RenderMode.WorldSpace;
        m_Canvas.sortingOrder = 0;

        m_CanvasScaler = gameObject.AddComponent<CanvasScaler>();
        m_CanvasScaler.dynamicPixelsPerUnit = 1f;
        m_CanvasScaler.referencePixelsPerUnit = 0.5f;

        m_GraphicRaycaster = gameObject.AddComponent<GraphicRaycaster>();
    }
}
