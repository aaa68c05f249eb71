/*
 * Holds the car's main Rigidbody; it has no behavior of its own.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    public Rigidbody mainRig;
}
