/*
 * Applies a picked-up item by its equip slot: weapons are equipped and selected, head and armor
 * indices are stored as gear, attachments are fitted to the current weapon, and anything else is
 * counted as a loose item.
 */
using UnityEngine;

public class InteractionHandler : MonoBehaviour
{
    public bool hasTranscended;

    public void PickUp(Pickup pickup, bool fromNetwork, Pickup.EquipSlots slot)
    {
        var inventory = GetComponent<Inventory>();
        var weaponHandler = GetComponent<WeaponHandler>();
        switch (slot)
        {
            case Pickup.EquipSlots.WeaponSlot01:
            case Pickup.EquipSlots.WeaponSlot02:
            case Pickup.EquipSlots.WeaponSlot03:
            case Pickup.EquipSlots.ThrowableSlot:
                // Weapons return before the Destroy below because the pickup object itself stays
                // as the equipped item.
                inventory.Equip(slot, pickup);
                weaponHandler.ChangeWeapon(slot);
                return;
            case Pickup.EquipSlots.HeadSlot:
            case Pickup.EquipSlots.ArmorSlot:
                var gearHandler = GetComponent<CharacterGearHandler>();
                var gear = gearHandler.GetAllGearIndices();
                // Gear index 0 is head and 1 is armor; GetAllGearIndices returns a copy, so
                // AttachGear receives a new array.
                gear[slot == Pickup.EquipSlots.HeadSlot ? 0 : 1] = pickup.m_itemIndex;
                gearHandler.AttachGear(gear);
                break;
            default:
                var weapon = inventory.GetEquipmentInSlot(weaponHandler.CurrentWeapon);
                // Without a weapon in the current slot, an attachment falls through to the
                // loose-item count.
                if (pickup.m_attatchSlot != Pickup.AttatchSlot.None && weapon)
                {
                    weapon.Attach(pickup);
                    weaponHandler.ChangeWeapon(weaponHandler.CurrentWeapon);
                    return;
                }
                inventory.AddItem(pickup.m_itemIndex, pickup.m_quantity);
                break;
        }
        // Gear and loose items keep only their index, so the picked object is destroyed.
        Destroy(pickup.gameObject);
    }

    // Spawns the thrown item from the loot at the place the server gives
    public Pickup NetworkThrow(int itemIdentifier, int newIndex, int quantity, Vector3 pos, Vector3 rot, byte playerIndex, Transform thrower)
    {
        var pickup = Instantiate(LootDatabase.Instance.GetDataEntry(itemIdentifier).prefab, pos, Quaternion.Euler(rot));
        pickup.m_networkIndex = newIndex;
        pickup.m_quantity = quantity;
        return pickup;
    }
}
