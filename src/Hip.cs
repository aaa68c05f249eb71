/*
 * An empty component that marks a player's hip object.
 */
using UnityEngine;

public class Hip : MonoBehaviour
{
}
