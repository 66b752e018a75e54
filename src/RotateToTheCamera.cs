/*
 * Billboard: each frame copies the main camera's rotation onto this object, so it faces the same
 * way as the camera.
 */
using UnityEngine;

public class RotateToTheCamera : MonoBehaviour
{
    private Transform cameraTransform;
    private Transform thisTransform;

    // Use this for initialization
    void Start()
    {
        thisTransform = transform;
        // Camera.main is read once, so a later change of main camera is not followed.
        cameraTransform = Camera.main.transform;
    }

    // Update is called once per frame
    void Update()
    {
        thisTransform.rotation = cameraTransform.rotation;
    }
}
