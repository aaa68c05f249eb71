using UnityEngine;

public class HasControl : MonoBehaviour
{
    public bool hasControl = true;

    // A player without control takes its input from the network instead of the keys
    public void ChangeControl(bool control)
    {
        hasControl = control;
    }

    public void ChangeVisualControl(bool control)
    {
        var cameraMovement = GetComponentInChildren<CameraMovement>(true);
        if (cameraMovement)
            cameraMovement.enabled = control;
    }
}
