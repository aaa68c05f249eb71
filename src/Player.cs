/*
 * Gathers the player's inventory, weapon handler and hip, and tracks which Player is the local one
 * through the static localPlayer.
 */
using Landfall.Network;
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player localPlayer;

    public Inventory m_inventory;
    public WeaponHandler m_weaponHandler;
    public Hip m_hip;

    void Awake()
    {
        m_inventory = GetComponent<Inventory>();
        m_weaponHandler = GetComponent<WeaponHandler>();
        m_hip = GetComponentInChildren<Hip>();

        // Outside a network match the player is always the local one
        if (!PhotonServerConnector.IsNetworkMatch)
            localPlayer = this;
    }

    /// <summary>
    /// Initialize(false) leaves localPlayer unchanged; only true claims it, so the last Player
    /// called with true wins.
    /// </summary>
    public void Initialize(bool control)
    {
        if (control)
            localPlayer = this;
    }
}
