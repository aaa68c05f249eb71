/*
 * Tracks one player's health and its down and dead flags. TakeDamage lowers health, pushes the hip
 * body, then notifies the handlers added through AddOnDamageEvent. Kill downs the player instead
 * of killing them while GetVeryAliveTeamMateCount is above zero in a network match. SetAliveState
 * and Ressurect overwrite the flags from outside.
 */
using System;
using Landfall.Network;
using TABG;
using UnityEngine;

public class PlayerDeath : MonoBehaviour
{
    public float health = 100f;
    public bool isDown;
    public bool dead;

    /// <summary>
    /// A multicast delegate: each AddOnDamageEvent call adds one more handler.
    /// </summary>
    private Action<Vector3, ForceWrapper, byte> m_OnDamage;

    public void AddOnDamageEvent(Action<Vector3, ForceWrapper, byte> action)
    {
        m_OnDamage += action;
    }

    // A hit on the player
    public void TakeDamage(float damage, Vector3 direction, ForceWrapper force = null, byte attacker = byte.MaxValue)
    {
        // Damage after death is ignored entirely, so there is no push and no event. Health may
        // drop below zero here, because nothing in this method calls Kill.
        if (dead)
            return;
        health -= damage;
        DamagePlayer(damage, direction);
        if (m_OnDamage != null)
            m_OnDamage(direction, force, attacker);
    }

    public void AssignNewHealth(float newHealth)
    {
        health = newHealth;
    }

    // The hit's push on the body; the health is assigned by the caller
    public void DamagePlayer(float damage, Vector3 direction)
    {
        // The impulse scales with damage: a damage of 10 along a unit direction gives an impulse
        // of 10.
        var hip = GetComponentInChildren<Hip>().GetComponent<Rigidbody>();
        if (hip)
            hip.AddForce(direction * damage, ForceMode.Impulse);
    }

    public void Kill(bool force)
    {
        // A forced kill, an already downed player, or zero teammates (offline, or no
        // NetworkPlayer) goes straight to dead. Otherwise the player is downed with fresh health.
        if (!force && !isDown && VeryAliveTeamMates() > 0)
        {
            GetDowned();
            return;
        }
        dead = true;
    }

    private int VeryAliveTeamMates()
    {
        var networkPlayer = GetComponent<NetworkPlayer>();
        return networkPlayer && PhotonServerConnector.IsNetworkMatch ? networkPlayer.GetVeryAliveTeamMateCount() : 0;
    }

    // A downed player gets a new health that bleeds out
    public void GetDowned()
    {
        isDown = true;
        // Downing resets health to 100 no matter what it was before.
        health = 100f;
    }

    public void SetAliveState(bool isDead, bool down, float newHealth)
    {
        dead = isDead;
        isDown = down;
        health = newHealth;
    }

    public void Ressurect()
    {
        // Health is left as it was, so callers that need a value set it through AssignNewHealth or
        // SetAliveState.
        dead = false;
        isDown = false;
    }
}
