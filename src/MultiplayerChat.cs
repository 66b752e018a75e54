using UnityEngine;

/// <summary>
/// The chat panel of the multiplayer window; the window only holds a reference to it.
/// </summary>
public class MultiplayerChat : MonoBehaviour
{
}
