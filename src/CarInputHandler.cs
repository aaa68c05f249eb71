/*
 * Each frame reads D/A and W/S as axes from -1 to 1, and whether Space and H are held.
 */
using UnityEngine;

public class CarInputHandler : MonoBehaviour
{
    public Vector2 inputDirection;
    public bool space;
    public bool pressedH;

    void Update()
    {
        inputDirection = new Vector2(InputHandler.Axis(KeyCode.D, KeyCode.A), InputHandler.Axis(KeyCode.W, KeyCode.S));
        space = Input.GetKey(KeyCode.Space);
        pressedH = Input.GetKey(KeyCode.H);
    }
}
