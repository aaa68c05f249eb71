/*
 * An empty component; SimulateMovementController finds it under the player and reads its
 * transform's x angle.
 */
using UnityEngine;

public class MouseYLook : MonoBehaviour
{
}
