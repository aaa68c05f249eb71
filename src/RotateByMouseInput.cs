/*
 * An empty component; SimulateMovementController reads its transform's y angle as rotation.y.
 */
using UnityEngine;

public class RotateByMouseInput : MonoBehaviour
{
}
