/*
 * Contract for objects that show a pop-up window: an active flag, an id string and a world
 * position for the info.
 */
using UnityEngine;

public interface IObjectPopWindow {
    bool isPopWindowActive { get; set; }
    string idString { get; }

    Vector3 infoPosition { get; }
}
