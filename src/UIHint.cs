using UnityEngine;

/// <summary>
/// Marks a hint shown beside a building icon (BuildingIcon.hint).
/// </summary>
public class UIHint : MonoBehaviour
{
}
