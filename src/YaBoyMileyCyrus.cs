/*
 * Picks from the LootDatabase entries whose prefab has a Gun and gives a new copy to the local
 * player's InteractionHandler for the first weapon slot.
 */
using System.Linq;
using UnityEngine;

public class YaBoyMileyCyrus : MonoBehaviour
{
    // The local player gets the loot's next gun after the one it holds
    public static void nextGun()
    {
        var player = Player.localPlayer;
        var slot = Pickup.EquipSlots.WeaponSlot01;
        var held = player.m_inventory.GetEquipmentInSlot(slot);
        // An empty slot uses int.MinValue, so the lowest-indexed gun is chosen.
        var heldIndex = held ? held.m_itemIndex : int.MinValue;

        var guns = LootDatabase.Instance.Entries.Select(e => e.prefab).Where(p => p.Gun).OrderBy(p => p.m_itemIndex).ToList();
        if (guns.Count == 0)
            return;
        // Past the highest index the choice wraps to the lowest: with gun indices 3, 7 and 12 and
        // 12 held, the next gun is 3.
        var next = guns.FirstOrDefault(p => p.m_itemIndex > heldIndex) ?? guns[0];
        player.GetComponent<InteractionHandler>().PickUp(Instantiate(next), false, slot);
    }
}
