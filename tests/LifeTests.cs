/*
 * Checks how damage, downing, healing, revival, death and loss of control play out. The local
 * player sends requests, while remote players follow server events. Scene.Join adds a teammate
 * where a test needs one, and a log handler captures the error that a forbidden call reports.
 */
using Landfall.Network;
using UnityEngine;
using Xunit;

public class LifeTests : MatchTest
{
    [Fact]
    public void AHitIsSentAndDownsAPlayerWithLivingTeamMates()
    {
        Start();
        Scene.Join(3, 0, "Mate", false);
        var death = Local.GetComponent<PlayerDeath>();
        // 30 damage leaves 70 health, sent as player 0, health, direction, no force and attacker
        // 1. The hip is pushed by 30 along the hit direction.
        death.TakeDamage(30, Vector3.forward, null, 1);
        Assert.Equal(new object[] { (byte)0, 70f, Vector3.forward, null, (byte)1 }, Sent(RequestCode.DamageEntity)[0]);
        Assert.Equal(30f, Get<Hip>(Local).GetComponent<Rigidbody>().velocity.z);

        // Another 80 would take health below zero, but with teammate Mate alive the player is only
        // downed. The message names attacker 1, Ada.
        death.TakeDamage(80, Vector3.forward, null, 1);
        Assert.True(death.isDown && !death.dead && Scene.Handler.LocalPlayer.IsDowned);
        Assert.Equal("YOU WERE DOWNED BY Ada", Scene.Text("DownEventText"));

        // With Mate killed and the downed state cleared by StateCorrection, a large hit now kills
        // outright.
        Scene.Give(EventCode.PlayerKilled, (byte)3, (byte)1, GameScene.Pistol);
        Scene.Give(EventCode.StateCorrection, (byte)0, false, false);
        death.TakeDamage(120, Vector3.zero);
        Assert.True(death.dead);
    }

    [Fact]
    public void ARemotePlayerTakesHealthAndLifeFromTheServer()
    {
        Start();
        var death = Ada.GetComponent<PlayerDeath>();
        // Health drops to the sent 40, and the hip's x velocity of 60 equals the health lost, 100
        // - 40.
        Scene.Give(EventCode.PlayerDamaged, (byte)1, 40f, new Vector3(1, 0, 0));
        Assert.Equal(40f, death.health);
        Assert.Equal(60f, Get<Hip>(Ada).GetComponent<Rigidbody>().velocity.x);
        Scene.Give(EventCode.PlayerHealed, (byte)1, 95f);
        Assert.Equal(95f, death.health);
        Scene.Give(EventCode.PlayerRegenerate, (byte)1);
        // Regeneration is expected to reach full health within 3 seconds, overshooting by at most
        // 0.1.
        GameScene.Run(3f);
        Assert.InRange(death.health, 100f, 100.1f);

        Scene.Give(EventCode.StateCorrection, (byte)1, true, false);
        Assert.True(death.isDown);
        Scene.Give(EventCode.ReviveStart, (byte)0, (byte)1, (byte)30);
        Assert.Equal(Get<Hip>(Ada).transform, Local.GetComponent<Resurection>().reviveTarget);
        Scene.Give(EventCode.BeingRevived, (byte)1, (byte)30);
        Assert.True(Ada.GetComponent<Resurection>().isBeingRevived);
        Scene.Give(EventCode.ReviveStop, (byte)1);
        Assert.False(Ada.GetComponent<Resurection>().isBeingRevived);
        Scene.Give(EventCode.ReviveFinish, (byte)0, (byte)1);
        Assert.Null(Local.GetComponent<Resurection>().reviveTarget);
        Scene.Give(EventCode.PlayerRevived, (byte)1);
        Assert.False(death.isDown || Scene.Handler.GetPlayer(1).IsDowned);

        // A damage event with zero health kills the player, and killing player 2 leaves Bob equal
        // to null.
        Scene.Give(EventCode.PlayerDamaged, (byte)1, 0f, Vector3.zero);
        Assert.True(death.dead);
        Scene.Give(EventCode.PlayerKilled, (byte)2, (byte)0, GameScene.Pistol);
        Assert.True(Bob.GetComponent<PlayerDeath>().dead);
        Assert.True(Bob == null);
    }

    [Fact]
    public void RespawnAndLostControlTakeThePlayerAway()
    {
        Start();
        string error = null;
        // Keeps only the last error-level message, so the check below sees what DieLocal reported.
        System.Action<string, string, LogType> log = (message, trace, type) => error = type == LogType.Error ? message : error;
        Application.logMessageReceived += log;
        Ada.DieLocal();
        Application.logMessageReceived -= log;
        Assert.Equal("Calling DieLocal on remoteplayer, not allowed..", error);
        Assert.False(Ada.GetComponent<PlayerDeath>().dead);

        Scene.Give(EventCode.Respawn, (byte)1);
        Assert.False(Ada.enabled || Ada.GetComponent<HasControl>().hasControl);
        Assert.True(Ada.GetComponent<PlayerDeath>().dead);

        // HaltNetwork stops the local player's PlayerUpdate sends for 0.2 seconds, and OpenNetwork
        // starts them again.
        Scene.Give(EventCode.HaltNetwork, (byte)0);
        var count = Sent(RequestCode.PlayerUpdate).Count;
        GameScene.Run(0.2f);
        Assert.Equal(count, Sent(RequestCode.PlayerUpdate).Count);
        Scene.Give(EventCode.OpenNetwork, (byte)0);
        GameScene.Run(0.2f);
        Assert.NotEqual(count, Sent(RequestCode.PlayerUpdate).Count);

        var player = Local.GetComponent<Player>();
        Scene.Give(EventCode.LostControl, (byte)0);
        Assert.True(player == null && Local == null);
    }
}
