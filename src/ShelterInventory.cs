/*
 * Registers this inventory with GUICanvasSoul as the shelter inventory when it starts.
 */
using UnityEngine;

public class ShelterInventory : MainInventory {
	// Use this for initialization
	void Start () {
		GUICanvasSoul.Instance.GUICanvasShelterInventory = this;

	}
}
