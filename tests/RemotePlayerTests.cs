/*
 * Feeds server events for the remote players into the scene and checks what the client shows. This
 * covers movement, input flags, forces, inventory and firing, gear, seats, chat, thrown items,
 * player states and spectator cameras. Event effects are asserted right after Give, while position
 * and timer checks follow a step or a run.
 */
using System.Linq;
using Landfall.Network;
using TABG;
using TABG.Weapons.Firemodes;
using TMPro;
using UnityEngine;
using Xunit;

public class RemotePlayerTests : MatchTest
{
    Transform Hip(NetworkPlayer player)
    {
        return Get<Hip>(player).transform;
    }

    /// <summary>
    /// Every update carries rotation (0, 90) and a forward direction. Only the position, the
    /// movement bit byte and the aim flag vary.
    /// </summary>
    void Update(byte player, Vector3 position, byte movement = 0, bool ads = false)
    {
        Scene.Give(EventCode.PlayerUpdate, player, position, new Vector2(0, 90), Vector3.forward, movement, ads);
    }

    [Fact]
    public void FollowsTheServersMovement()
    {
        Start();
        // 0b1010101 sets bits 0, 2, 4 and 6. The flags below expect these as forward, strafing,
        // crouching and GMode, with the other three false.
        Update(1, new Vector3(1, 0, 0), 0b1010101);
        Engine.Step(0.02f);
        // Movement and turning are expected to ease toward the sent values, so one 0.02 step
        // leaves the hip short of x = 1 and the yaw short of 90.
        Assert.InRange(Hip(Ada).position.x, 0.1f, 0.5f);
        Assert.InRange(Get<RotateByMouseInput>(Ada).transform.eulerAngles.y, 1f, 89f);
        var input = Ada.GetComponent<InputHandler>();
        Assert.Equal(new[] { true, false, true, false, true, false, true }, new[] { input.isWalkingForward, input.isWalkingBackward,
            input.isStrafing, input.isSpringting, input.isCrouching, input.isProne, input.IsGMode });
        Assert.Equal(Vector3.forward, input.inputMovementDirection);

        Update(1, new Vector3(20, 0, 0));
        Engine.Step(0.02f);
        // Unlike the short first move, this far target is expected to be reached in a single step.
        Assert.Equal(20f, Hip(Ada).position.x, 3);

        Scene.Give(EventCode.SkydivingStart, (byte)1);
        Update(1, new Vector3(60, 0, 0));
        Engine.Step(0.02f);
        // While skydiving, the long move from 20 toward 60 is expected to ease instead of
        // snapping.
        Assert.InRange(Hip(Ada).position.x, 20.1f, 30f);

        // After 0.3 seconds without updates, the hip is expected not to move at all during the
        // next 0.1 seconds.
        GameScene.Run(0.3f);
        var stale = Hip(Ada).position;
        GameScene.Run(0.1f);
        Assert.Equal(stale, Hip(Ada).position);

        Scene.Give(EventCode.Jump, (byte)1);
        Assert.True(input.DidJump);
        Scene.Give(EventCode.PlayerForce, (byte)1, (byte)0, new Vector3(0, 1000, 0), (byte)ForceMode.VelocityChange);
        Assert.Equal(1000f, Get<Hip>(Ada).GetComponent<Rigidbody>().velocity.y);
        // The cap is 2 seconds right after a force and counts down with time, so a 0.5 second run
        // leaves 1.5.
        Assert.Equal(2f, Ada.GetComponent<Standing>().forceCapTime);
        GameScene.Run(0.5f);
        Assert.Equal(1.5f, Ada.GetComponent<Standing>().forceCapTime, 3);
    }

    [Fact]
    public void ShowsWhatTheServerSaysItDoes()
    {
        Start();
        // The -1 entries in the attachment array are dropped, which leaves only attachment 30 on
        // weapon slot 1.
        Scene.Give(EventCode.WeaponsChanged, (byte)1, GameScene.Pistol, -1, GameScene.AK, (byte)1, new[] { 30, -1, -1, -1, -1, -1 });
        var inventory = Ada.GetComponent<Inventory>();
        int[] attached;
        inventory.GetAllAttatchedSlots(Pickup.EquipSlots.WeaponSlot01, out attached);
        Assert.Equal(new[] { 30 }, attached);
        Assert.Equal(GameScene.AK, inventory.GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot03).m_itemIndex);
        Assert.Equal(GameScene.Pistol, Scene.Handler.GetPlayer(1).WeaponType);

        Scene.Give(EventCode.PlayerFire, (byte)1, FiringMode.Semi, null);
        Assert.Equal(11, inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));
        Scene.Give(EventCode.PlayerFire, (byte)1, FiringMode.FullAutoStart, null);
        GameScene.Run(0.1f);
        Scene.Give(EventCode.PlayerFire, (byte)1, FiringMode.FullAutoStop, null);
        GameScene.Run(0.1f);
        // One semi shot leaves 11 rounds. The 0.1 seconds of full auto between start and stop is
        // expected to fire 6 more, which leaves 5.
        Assert.Equal(5, inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01));

        PickUp(1, GameScene.Famas, Pickup.EquipSlots.WeaponSlot02);
        Assert.Equal(Pickup.EquipSlots.WeaponSlot02, Ada.GetComponent<WeaponHandler>().CurrentWeapon);
        Scene.Give(EventCode.GearChanged, (byte)1, new[] { GameScene.Helmet, -1 });
        Assert.Equal(new[] { GameScene.Helmet, -1 }, Ada.GetComponent<CharacterGearHandler>().GetAllGearIndices());

        Scene.Give(EventCode.Effect, (byte)1, WeaponEffect.Tase, 1.5f);
        // A 1.5 second tase is expected to set the cap to 3, twice its duration.
        Assert.Equal(3f, Ada.GetComponent<Standing>().forceCapTime);
        Scene.Give(EventCode.Effect, (byte)1, WeaponEffect.Skydiving, 1f);
        Assert.Equal(20f, Get<Hip>(Ada).GetComponent<Rigidbody>().velocity.y);

        Scene.Give(EventCode.SeatChanged, (byte)1, (byte)1, (byte)SeatAction.GetIn);
        Assert.Equal(1, Ada.GetComponent<Sitting>().seat.m_seatIndex);
        // Once the player is seated, the position the handler reports must follow the hip after a
        // step.
        Hip(Ada).position = new Vector3(9, 9, 9);
        Engine.Step(0.02f);
        Assert.Equal(new Vector3(9, 9, 9), Scene.Handler.GetPlayer(1).PlayerPosition);

        Scene.Give(EventCode.Chat, (byte)1, "gg");
        Assert.Equal("gg", Ada.transform.Find("ChatText").GetComponent<TextMeshProUGUI>().text);
        Scene.Give(EventCode.ThrownChat, (byte)1, Vector3.one, new Vector2(0, 90), "catch");
        Assert.Equal(Vector3.one, Object.FindObjectsOfType<TextMeshProUGUI>().Single(t => t.text == "catch").transform.position);
        Scene.Give(EventCode.ItemThrown, (byte)1, GameScene.Ammo, 55, 30, Vector3.up, Vector3.zero);
        var thrown = Scene.PickupManager.m_Pickups.Single(p => p.m_networkIndex == 55);
        Assert.Equal(new object[] { GameScene.Ammo, 30, Vector3.up }, new object[] { thrown.m_itemIndex, thrown.m_quantity, thrown.transform.position });

        // Both state flags are sent together, and each one is checked through its own effect.
        Scene.Give(EventCode.PlayerStateChanged, (byte)1, PlayerState.Downed | PlayerState.Transcendent);
        Assert.True(Ada.transform.Find("BuffBody").gameObject.activeSelf);
        Assert.True(Ada.GetComponent<InteractionHandler>().hasTranscended);
    }

    [Fact]
    public void SpectatingTurnsTheCameraOnAndOff()
    {
        Start();
        Scene.Give(EventCode.Spectate, (byte)1);
        var camera = Get<Camera>(Ada);
        Assert.True(camera.gameObject.activeSelf && camera.enabled && Get<CameraMovement>(Ada).enabled);
        Assert.True(Get<UnityEngine.PostProcessing.PostProcessingBehaviour>(Ada).enabled && Get<FMODUnity.StudioListener>(Ada).enabled);
        // The aim flag from this update reaches the input handler after a step.
        Update(1, Vector3.zero, 0, true);
        Engine.Step(0.02f);
        Assert.True(Ada.GetComponent<InputHandler>().IsADS);

        // Switching the spectate target to Bob turns Ada's camera parts off and Bob's camera
        // object on.
        Scene.Give(EventCode.Spectate, (byte)2);
        Assert.False(camera.gameObject.activeSelf || camera.enabled || Get<CameraMovement>(Ada).enabled);
        Assert.True(Get<Camera>(Bob).gameObject.activeSelf);
    }
}
