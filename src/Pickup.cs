/*
 * An item in the world that registers with PickupManager in Awake and unregisters in OnDestroy. It
 * carries a loot item index, a network index, a quantity and an attachment slot, and it keeps the
 * attachments placed under it in a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    /// <summary>
    /// Each slot is a single bit so slots can be combined, for example WeaponSlot02 | WeaponSlot03
    /// = 6. WeaponHandler builds the weapon slots as 1 &lt;&lt; i.
    /// </summary>
    [Flags]
    public enum EquipSlots : byte
    {
        None = 0,
        WeaponSlot01 = 1,
        WeaponSlot02 = 2,
        WeaponSlot03 = 4,
        ThrowableSlot = 8,
        HeadSlot = 16,
        ArmorSlot = 32,
        HolsterSlot = 64
    }

    // None: the pickup is no attachment
    public enum AttatchSlot { None, Barrel, Sight }

    public int m_itemIndex;
    public int m_networkIndex;
    public int m_quantity = 1;
    public AttatchSlot m_attatchSlot;
    public bool shouldNotBeCulled;
    [NonSerialized]
    public List<Pickup> m_attachments = new List<Pickup>();

    public Gun Gun
    {
        // The Gun is looked up on every access and is null for items without one, which is how
        // guns are picked out of the loot.
        get { return GetComponent<Gun>(); }
    }

    void Awake()
    {
        PickupManager.RegisterPickup(this);
    }

    void OnDestroy()
    {
        PickupManager.UnregisterPickup(this);
    }

    public void Attach(Pickup attachment)
    {
        // Attachments are marked so they are not culled and are moved under this transform.
        attachment.shouldNotBeCulled = true;
        attachment.transform.SetParent(transform);
        m_attachments.Add(attachment);
    }
}
