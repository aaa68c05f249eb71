/*
 * Checks the requests the local player sends: its state, shots, car and seat updates, weapons and
 * gear, one-off actions and healing. Tests set keys through Input.SetKey and run simulated time.
 * They then read what was sent from Scene.Server.Requests, often clearing it first so that only
 * requests from the run are counted.
 */
using System;
using System.Linq;
using Landfall.Network;
using TABG;
using TABG.Weapons.Firemodes;
using UnityEngine;
using Xunit;

public class LocalPlayerTests : MatchTest
{
    [Fact]
    public void SendsItsStateTwentyTimesASecond()
    {
        Start();
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.LeftShift, true);
        Input.SetKey(KeyCode.Mouse1, true);
        Scene.Server.Requests.Clear();
        // One second in 0.025-second frames is 40 frames, so 20 updates means one every 0.05
        // seconds, every other frame. The last update carries the forward direction from W and ADS
        // from Mouse1.
        GameScene.Run(1f, 0.025f);
        var updates = Sent(RequestCode.PlayerUpdate);
        Assert.Equal(20, updates.Count);
        Assert.Equal(new Vector3(0, 0, 1), updates[19][2]);
        Assert.Equal((byte)9, updates[19][3]);
        Assert.Equal(true, updates[19][4]);
        Assert.True(Get<CameraMovement>(Local).ADS);
    }

    [Fact]
    public void SendsItsShotsByFireMode()
    {
        Start();
        PickUp(0, GameScene.Pistol, Pickup.EquipSlots.WeaponSlot01);
        // A semi-auto pistol shot sends direction data, here decoding to position (1, 2, 3), and
        // spends one round, 12 to 11.
        Press(KeyCode.Mouse0);
        var semi = Sent(RequestCode.PlayerFire).Single();
        Assert.Equal(FiringMode.Semi | FiringMode.ShootWithDirection, semi[0]);
        Assert.Equal(new Vector3(1, 2, 3), new ShootDirectionWrapper((byte[])semi[1]).Position);
        Assert.Equal(11, Local.GetComponent<Inventory>().GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));

        PickUp(0, GameScene.Famas, Pickup.EquipSlots.WeaponSlot02);
        Press(KeyCode.Mouse0);
        Assert.Equal(FiringMode.Burst, Sent(RequestCode.PlayerFire).Last()[0]);

        PickUp(0, GameScene.AK, Pickup.EquipSlots.WeaponSlot03);
        Input.SetKey(KeyCode.Mouse0, true);
        GameScene.Run(0.2f);
        Local.GetComponent<WeaponHandler>().ChangeWeapon(Pickup.EquipSlots.ThrowableSlot);
        Input.SetKey(KeyCode.Mouse0, false);
        GameScene.Run(0.2f);
        // Skip(2) passes over the pistol and Famas shots. Holding fire, switching weapons and then
        // releasing gives one start and one stop, and the stop's data begins with the int 10.
        var auto = Sent(RequestCode.PlayerFire).Skip(2).ToList();
        Assert.Equal(new object[] { FiringMode.FullAutoStart, FiringMode.FullAutoStop }, auto.Select(r => r[0]));
        Assert.Equal(10, BitConverter.ToInt32((byte[])auto[1][1], 0));

        PickUp(0, GameScene.Pan, Pickup.EquipSlots.WeaponSlot01);
        Press(KeyCode.Mouse0);
        // A pan swing is sent as Semi with null data, as RequestCode.PlayerFire allows.
        Assert.Equal(new object[] { FiringMode.Semi, null }, Sent(RequestCode.PlayerFire).Last());
    }

    /// <summary>
    /// Holds the key for 0.1 seconds of simulated time, then releases it.
    /// </summary>
    void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        GameScene.Run(0.1f);
        Input.SetKey(key, false);
    }

    [Fact]
    public void SendsTheCarItDrivesAndWhereItLooksAsPassenger()
    {
        Start();
        Scene.Car.mainRig.position = new Vector3(5, 0, 5);
        Scene.Give(EventCode.SeatChanged, (byte)0, (byte)0, (byte)SeatAction.GetIn);
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.Space, true);
        Scene.Server.Requests.Clear();
        GameScene.Run(1f, 0.025f);
        var car = Sent(RequestCode.CarUpdate).Last();
        // In seat 0 the player sends the car's position, its rotation, W as input (0, 1) and, with
        // Space held, the Brakes state. Passenger look updates also go out 20 times in that
        // second.
        Assert.Equal(new object[] { new Vector3(5, 0, 5), Quaternion.identity, new Vector2(0, 1), CarDrivingState.Brakes }, car);
        Assert.Equal(20, Sent(RequestCode.PassangerUpdate).Count);

        Scene.Give(EventCode.SeatChanged, (byte)0, (byte)1, (byte)SeatAction.GetIn);
        // Moving to seat 1 stops the car updates.
        var count = Sent(RequestCode.CarUpdate).Count;
        GameScene.Run(0.1f);
        Assert.Equal(count, Sent(RequestCode.CarUpdate).Count);
        Scene.Give(EventCode.SeatChanged, (byte)0, (byte)1, (byte)SeatAction.GetOut);
        Assert.Null(Local.GetComponent<Sitting>().seat);
    }

    [Fact]
    public void SendsItsWeaponsWithAttachmentsAndItsGear()
    {
        Start();
        PickUp(0, GameScene.Pistol, Pickup.EquipSlots.WeaponSlot01);
        PickUp(0, GameScene.Scope, Pickup.EquipSlots.None);
        PickUp(0, GameScene.Suppressor, Pickup.EquipSlots.None);
        // The other two weapon entries are -1. The scope and suppressor fill two of the six
        // attachment entries, and the rest are -1.
        Assert.Equal(new object[] { 1, -1, -1, (byte)1, new[] { 30, 31, -1, -1, -1, -1 } }, Sent(RequestCode.ChangedWeapon).Last());
        Assert.Equal(GameScene.Pistol, Scene.Handler.LocalPlayer.WeaponType);

        Local.GetComponent<WeaponHandler>().isDualWeilding = true;
        PickUp(0, GameScene.Famas, Pickup.EquipSlots.WeaponSlot02);
        Assert.Equal((byte)14, Sent(RequestCode.ChangedWeapon).Last()[3]);

        PickUp(0, GameScene.Helmet, Pickup.EquipSlots.HeadSlot);
        // Gear goes out as a head entry and an armor entry, with -1 for the empty armor slot, as
        // CharacterGearHandler keeps it.
        Assert.Equal(new object[] { new[] { GameScene.Helmet, -1 } }, Sent(RequestCode.ChangeGear).Single());
    }

    [Fact]
    public void SendsEachRequestOnlyForTheLocalPlayer()
    {
        Start();
        var pickup = Scene.Spawn(GameScene.Bandage, 7, Vector3.zero);
        Scene.Server.Requests.Clear();
        Ada.RequestThrow(GameScene.Ammo, 5, Vector3.one, Vector3.up);
        // A remote player's request methods send nothing.
        Assert.Empty(Scene.Server.Requests);

        Local.RequestThrow(GameScene.Ammo, 5, Vector3.one, Vector3.up);
        Local.RequestDrop(GameScene.Ammo, 5, Vector3.one);
        Local.RequestPickUp(pickup, 2);
        Local.SendEffect(WeaponEffect.Skydiving);
        Local.DoEffect(Local.gameObject.AddComponent<Taser>(), 2f);
        Local.RequestSeat(Scene.Car.GetComponentInChildren<Seat>(), SeatAction.GetIn);
        Local.SendSkydivingLand(Vector3.one);
        Local.GetRiptDawg();
        Local.TranscendBro();
        Local.DieLocal();
        // SendEffect and DoEffect both send DoEffect, and the taser sends Tase with its 2x
        // multiplier for player 0.
        Assert.Equal(new[] { RequestCode.Throw, RequestCode.Drop, RequestCode.PickUp, RequestCode.DoEffect, RequestCode.DoEffect, RequestCode.Seat,
            RequestCode.SkydivingLand, RequestCode.RipShitUp, RequestCode.TranscendToGod, RequestCode.KillLocalPlayer },
            Scene.Server.Requests.Select(r => (RequestCode)r.Key));
        Assert.Equal(new object[] { 7, (byte)2 }, Sent(RequestCode.PickUp)[0]);
        Assert.Equal(new object[] { (byte)0, WeaponEffect.Tase, 2f }, Sent(RequestCode.DoEffect)[1]);
        Assert.True(Local.GetComponent<PlayerDeath>().dead);
    }

    [Fact]
    public void HealingAsksTheServerAndUsesUpTheItem()
    {
        Start();
        PickUp(0, GameScene.Bandage, Pickup.EquipSlots.None, 2);
        Local.GetComponent<Healing>().Heal(GameScene.Bandage);
        Assert.Equal(new object[] { GameScene.Bandage }, Sent(RequestCode.Heal).Single());
        Scene.Give(EventCode.PlayerHealed, (byte)0, 100f);
        // The healed event uses up one of the two bandages.
        Assert.Equal(1, Local.GetComponent<Inventory>().HowManyExistsInInventoryOfType(GameScene.Bandage));
    }
}
