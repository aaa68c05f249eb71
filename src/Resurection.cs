/*
 * Holds revive state set by network calls: the target this player is reviving and with what
 * health, and whether this player is being revived.
 */
using UnityEngine;

public class Resurection : MonoBehaviour
{
    public Transform reviveTarget;
    public bool isBeingRevived;
    public float reviveHealth;

    public void NetworkStartRessing(Transform target, float health)
    {
        reviveTarget = target;
        reviveHealth = health;
    }

    public void NetworkFinishedRessing(GameObject revived)
    {
        // Only the target is cleared; reviveHealth keeps its last value, and
        // NetworkStopBeingRessed likewise leaves it alone.
        reviveTarget = null;
    }

    public void NetworkStartBeingRessed(float health)
    {
        isBeingRevived = true;
        reviveHealth = health;
    }

    public void NetworkStopBeingRessed()
    {
        isBeingRevived = false;
    }
}
