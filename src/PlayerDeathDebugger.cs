/*
 * Holds a PlayerDeath reference that can be assigned in the Inspector.
 */
using UnityEngine;


public class PlayerDeathDebugger : MonoBehaviour {

    public PlayerDeath m_playerDeath;

    private void Update() {

    }

}
