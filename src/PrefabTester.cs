/*
 * Spawns a copy of a prefab under the game interface each time this UI element is pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PrefabTester : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private GameObject prefab = null;

    [SerializeField]
    private Vector3 position = Vector3.zero;

    public void OnPointerDown(PointerEventData eventData)
    {
        GameObject thisObject = Instantiate(prefab, position, Quaternion.identity);
        // The true flag keeps the world position during reparenting, so scale and local position
        // are set again afterwards to place the copy at position in interface space.
        thisObject.transform.SetParent(GUICanvasSoul.Instance.gameInterface.transform, true);

        thisObject.transform.localScale = Vector3.one;
        thisObject.transform.localPosition = position;
    }
}
