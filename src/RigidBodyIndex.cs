/*
 * Stores a byte index, set through Init, on the object it sits on.
 */
using UnityEngine;

public class RigidBodyIndex : MonoBehaviour
{
    public byte index;

    public void Init(byte i)
    {
        index = i;
    }
}
