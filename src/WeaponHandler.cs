/*
 * Tracks which equipment slot a player holds and the Weapon in that slot. ChangeWeapon sets the
 * slot, fetches the item from Inventory, notifies listeners and, for the local player only,
 * refreshes the HUD. NetworkChangeWeapons rebuilds all three weapon slots from item indices,
 * spawning their attachments, and then calls ChangeWeapon with the slot it works out from the
 * flag.
 */
using System;
using Landfall.Network;
using UnityEngine;

public class WeaponHandler : MonoBehaviour
{
    public Pickup.EquipSlots CurrentWeapon;
    public bool isDualWeilding;
    public Weapon rightWeapon;

    private Action<Pickup.EquipSlots> m_OnChangedWeapon;

    public void AddOnChangedWeaponAction(Action<Pickup.EquipSlots> action)
    {
        m_OnChangedWeapon += action;
    }

    public void ChangeWeapon(Pickup.EquipSlots slot)
    {
        CurrentWeapon = slot;
        var pickup = GetComponent<Inventory>().GetEquipmentInSlot(slot);
        // An empty slot, or an item without a Weapon, leaves rightWeapon null.
        rightWeapon = pickup ? pickup.GetComponent<Weapon>() : null;
        if (m_OnChangedWeapon != null)
            m_OnChangedWeapon(slot);

        // The local player's weapon panel follows
        var hud = FindObjectOfType<GameUIHandler>();
        // Changes made to other players never touch the HUD.
        if (hud && Player.localPlayer == GetComponent<Player>())
            hud.UpdateWeaponUI();
    }

    // A remote player shows the weapons the server gives: item indices, -1 for none, two attachments each
    public void NetworkChangeWeapons(int first, int second, int third, byte slotFlag, int[] attach)
    {
        var inventory = GetComponent<Inventory>();
        var items = new[] { first, second, third };
        for (int i = 0; i < items.Length; i++)
        {
            // This gives slots 1, 2 and 4 for i = 0, 1 and 2.
            var slot = (Pickup.EquipSlots)(1 << i);
            var held = inventory.GetEquipmentInSlot(slot);
            // The old item is destroyed before the new one is equipped. An index with no loot
            // entry makes Spawn return null, and Equip is called with that null.
            if (held)
                Destroy(held.gameObject);

            var weapon = Spawn(items[i]);
            inventory.Equip(slot, weapon);
            // Weapon i takes attach[2i] and attach[2i+1], so the third weapon uses attach[4] and
            // attach[5]. A shorter array, or a weapon that did not spawn, skips them.
            for (int j = i * 2; weapon && j < i * 2 + 2 && j < attach.Length; j++)
            {
                var attachment = Spawn(attach[j]);
                if (attachment)
                    weapon.Attach(attachment);
            }
        }

        var flag = (Pickup.EquipSlots)slotFlag;
        var dual = Pickup.EquipSlots.WeaponSlot02 | Pickup.EquipSlots.WeaponSlot03;
        // Dual wielding means both the slot 2 and slot 3 bits are set; the throwable bit then
        // chooses which one is current. For example, 14 (2|4|8) gives WeaponSlot02 and 6 gives
        // WeaponSlot03.
        isDualWeilding = (flag & dual) == dual;
        if (isDualWeilding)
            flag = (flag & Pickup.EquipSlots.ThrowableSlot) != 0 ? Pickup.EquipSlots.WeaponSlot02 : Pickup.EquipSlots.WeaponSlot03;
        // Without dual wielding, the raw flag is passed on as it came, including any throwable
        // bit.
        ChangeWeapon(flag);
    }

    private static Pickup Spawn(int itemIndex)
    {
        var loot = LootDatabase.Instance;
        // An unknown index returns null instead of throwing.
        return loot.HasDataEntry(itemIndex) ? Instantiate(loot.GetDataEntry(itemIndex).prefab) : null;
    }
}
