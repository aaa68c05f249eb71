/*
 * Culls pickups by distance to the local player's hip. Pickups add and remove themselves through
 * the static instance. A coroutine walks the shared list in batches of m_IncreamentsPerCycle,
 * m_CyclesPerSecond times per second, and deactivates pickups beyond m_DistanceThreshold unless
 * they are flagged not to be culled. m_lastIndex carries the batch position between passes and
 * wraps to 0 at the list end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickupManager : MonoBehaviour
{
    public static PickupManager instance;

    public float m_DistanceThreshold = 10f;
    public int m_IncreamentsPerCycle = 10;
    public float m_CyclesPerSecond = 20;

    public List<Pickup> m_Pickups;

    Player m_localPlayer;

    int m_lastIndex = 0;

    /// <summary>
    /// This needs instance to be set by Awake first.
    /// </summary>
    public static void RegisterPickup(Pickup pickup)
    {
        instance.m_Pickups.Add(pickup);
    }

    public static void UnregisterPickup(Pickup pickup)
    {
        instance.m_Pickups.Remove(pickup);
    }

    void Awake()
    {
        // A second manager only logs an error and then replaces instance anyway.
        if(instance != null)
        {
            Debug.LogError("Pickup Manager already exists. Trying to create a new one. Make sure you only have one InventoryUI and it was cleaned up correctly.");
        }
        
        instance = this;
    }

    void Start()
    {
        m_localPlayer = Player.localPlayer;

        StartCoroutine(CheckPickupDistances());
    }

    IEnumerator CheckPickupDistances()
    {
        while (true)
        {
            for (int i = 0; i < m_IncreamentsPerCycle; i++)
            {
                // At the end of the list the position restarts at 0 and the rest of this batch is
                // skipped. With 25 pickups and batches of 10, the passes cover 0–9, 10–19, 20–24,
                // then start again from 0.
                if (m_lastIndex + i >= m_Pickups.Count)
                {
                    m_lastIndex = 0;
                    break;
                }

                if (m_localPlayer == null)
                {
                    m_localPlayer = Player.localPlayer;

                    if (m_localPlayer == null)
                    {
                        break;
                    }
                }

                // Pickups flagged shouldNotBeCulled always fall into the reactivation branch
                // whatever their distance.
                if (Vector3.Distance(m_Pickups[m_lastIndex + i].transform.position, m_localPlayer.m_hip.transform.position) > m_DistanceThreshold && m_Pickups[m_lastIndex + i].shouldNotBeCulled == false)
                {
                    if (m_Pickups[m_lastIndex + i].gameObject.activeSelf)
                    {
                        m_Pickups[m_lastIndex + i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!m_Pickups[m_lastIndex + i].gameObject.activeSelf)
                    {
                        m_Pickups[m_lastIndex + i].gameObject.SetActive(true);
                    }
                }
                
                // The position advances only after a full batch, and a batch cut short by the list
                // end resets it instead.
                if(i == m_IncreamentsPerCycle - 1)
                {
                    m_lastIndex += i + 1;
                }
            }

            // With the default of 20 cycles per second this waits 0.05 seconds.
            yield return new WaitForSeconds(1 / m_CyclesPerSecond);
        }
    }
}
