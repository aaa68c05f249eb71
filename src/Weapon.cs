/*
 * Gives a weapon object access to its Gun component, looked up again on every access.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public Gun gun
    {
        get { return GetComponent<Gun>(); }
    }
}
