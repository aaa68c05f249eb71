/*
 * Holds what a player carries: one pickup per equip slot and a count per loose item index; an
 * empty slot reads as null and an unknown item as 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Inventory : MonoBehaviour
{
    private Dictionary<Pickup.EquipSlots, Pickup> m_Equipment = new Dictionary<Pickup.EquipSlots, Pickup>();
    private Dictionary<int, int> m_Items = new Dictionary<int, int>();

    public Pickup GetEquipmentInSlot(Pickup.EquipSlots slot)
    {
        Pickup pickup;
        m_Equipment.TryGetValue(slot, out pickup);
        return pickup;
    }

    public void Equip(Pickup.EquipSlots slot, Pickup pickup)
    {
        // A null pickup is stored too, so the slot then reads as empty.
        m_Equipment[slot] = pickup;
        if (!pickup)
            return;
        pickup.shouldNotBeCulled = true;
        pickup.transform.SetParent(transform);
    }

    public int GetWeaponAmmo(Pickup.EquipSlots slot)
    {
        // The slot must hold a pickup whose Gun is set, or this throws.
        return GetEquipmentInSlot(slot).Gun.bullets;
    }

    public int GetWeaponFireMode(Pickup.EquipSlots slot)
    {
        return GetEquipmentInSlot(slot).Gun.currentFireMode;
    }

    // Loose items such as ammo, by item index
    public void AddItem(int itemIndex, int count)
    {
        // Adds to the current count; Healing passes -1 to use one up, e.g. a count of 3 becomes 2.
        m_Items[itemIndex] = HowManyExistsInInventoryOfType(itemIndex) + count;
    }

    public int HowManyExistsInInventoryOfType(int itemIndex)
    {
        int count;
        m_Items.TryGetValue(itemIndex, out count);
        return count;
    }

    public Pickup.AttatchSlot[] GetAllAttatchedSlots(Pickup.EquipSlots slot, out int[] indices)
    {
        var weapon = GetEquipmentInSlot(slot);
        // Both arrays follow the attachment order, so indices[i] belongs to the i-th slot; an
        // empty slot gives two empty arrays.
        var attachments = weapon ? weapon.m_attachments : new List<Pickup>();
        indices = attachments.Select(a => a.m_itemIndex).ToArray();
        return attachments.Select(a => a.m_attatchSlot).ToArray();
    }
}
