/*
 * Sets up a three-player match for the derived tests. Helpers read the payloads of requests sent
 * to the server, hand a player a freshly spawned pickup and find a player's components. Test
 * parallelization is off for the whole assembly.
 */
using System.Collections.Generic;
using System.Linq;
using Landfall.Network;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A match on the example's scene: the local player "You" (group 0), "Ada" (group 1) and "Bob" (group 2)
public abstract class MatchTest
{
    protected GameScene Scene;
    protected NetworkPlayer Local, Ada, Bob;

    protected void Start(GameMode mode = GameMode.BattleRoyale)
    {
        Scene = GameScene.Load(mode);
        Local = Scene.Join(0, 0, "You", true);
        Ada = Scene.Join(1, 1, "Ada", false);
        Bob = Scene.Join(2, 2, "Bob", false);
        Engine.Step(0.02f);
    }

    protected List<object[]> Sent(RequestCode code)
    {
        return Scene.Server.Requests.Where(r => r.Key == (byte)code).Select(r => r.Value).ToList();
    }

    protected void PickUp(byte player, int item, Pickup.EquipSlots slot, int quantity = 1)
    {
        // Indices from this helper start at 1000 and grow with the pickup count, so the first call
        // on an empty manager uses 1000.
        var networkIndex = 1000 + Scene.PickupManager.m_Pickups.Count;
        Scene.Spawn(item, networkIndex, new Vector3(1, 2, 3)).m_quantity = quantity;
        Scene.Give(EventCode.PickedUp, player, networkIndex, (byte)slot);
    }

    protected static T Get<T>(NetworkPlayer player)
    {
        // Passing true also searches inactive children.
        return player.GetComponentInChildren<T>(true);
    }
}
