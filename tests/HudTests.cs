/*
 * Drives a match scene with server events and steps of simulated time, then checks the HUD through
 * named texts and the active state of named objects. Each test begins with MatchTest's Start, in
 * Brawl mode where given. It feeds events through Scene.Give in the value order EventCode lists.
 * It then advances time with Engine.Step or GameScene.Run so that timed texts and screens can
 * clear.
 */
using Landfall.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests : MatchTest
{
    [Fact]
    public void BattleRoyaleHudFollowsTheMatch()
    {
        Start();
        Scene.Give(EventCode.WaitingForPlayers);
        Assert.Equal("WAITING FOR PLAYERS", Scene.Text("CountdownObject"));
        // 3.7 seconds is expected to read as 3, so the fraction is dropped rather than rounded up.
        Scene.Give(EventCode.CountdownStart, 3.7f);
        Assert.Equal("GAME STARTS IN 3", Scene.Text("CountdownObject"));
        Scene.Give(EventCode.CountdownStop);
        Assert.Equal("", Scene.Text("CountdownObject"));

        // Spectate carries a player index, and 255 means nobody, which empties the text.
        Scene.Give(EventCode.Spectate, (byte)1);
        Assert.Equal("SPECTATING PLAYER: ADA", Scene.Text("SpectatorTextObject"));
        Scene.Give(EventCode.Spectate, (byte)255);
        Assert.Equal("", Scene.Text("SpectatorTextObject"));

        PickUp(0, GameScene.Pistol, Pickup.EquipSlots.WeaponSlot01);
        // Local player 0 kills player 1 with the pistol. Afterwards WeaponSlot01 is expected to
        // hold a Famas, and both kill counters should read 1.
        Scene.Give(EventCode.PlayerKilled, (byte)1, (byte)0, GameScene.Pistol);
        Engine.Step(0.02f);
        Assert.Equal(GameScene.Famas, Local.GetComponent<Inventory>().GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot01).m_itemIndex);
        Assert.Equal("2 ALIVE", Scene.Text("PlayersAliveObject"));
        Assert.Equal("Ada", Scene.Text("PlayerName"));
        Assert.Equal("1", Scene.Text("TotalKills"));
        Assert.Equal("TOTAL KILLS: 1", Scene.Text("KillsText"));
        // The killed player's name is cleared once 3.1 seconds have passed.
        GameScene.Run(3.1f);
        Assert.Equal("", Scene.Text("PlayerName"));

        var lockout = InventoryUI.instance.GetComponentInChildren<UILockedOutScreen>(true);
        // Placement gives the place, then the winner. Second place with no winner gives the Death
        // mode. First place gives the Win mode and shows the screen, which hides again within 5.1
        // seconds.
        Scene.Give(EventCode.Placement, (byte)2, (byte)255);
        Assert.Equal(UILockedOutScreen.LockedDoorMode.Death, lockout.mode);
        Scene.Give(EventCode.Placement, (byte)1, (byte)255);
        Assert.True(lockout.gameObject.activeSelf);
        Assert.Equal(UILockedOutScreen.LockedDoorMode.Win, lockout.mode);
        Assert.Equal("# 1", Scene.Text("PlacementText"));
        GameScene.Run(5.1f);
        Assert.False(lockout.gameObject.activeSelf);

        // The connection-problem object is shown at this point, and one more server event, here
        // CountdownStop, hides it.
        Assert.True(Scene.HudObject("ConnectionProblemObject").activeSelf);
        Scene.Give(EventCode.CountdownStop);
        Assert.False(Scene.HudObject("ConnectionProblemObject").activeSelf);
    }

    [Fact]
    public void BrawlHudShowsStandingsLivesAndTheWinner()
    {
        Start(GameMode.Brawl);
        // Teams 0, 1 and 2 have 2, 5 and 1 kills, so the rows are sorted 5, 2, 1. Team 0's row,
        // second, is the coloured one and shows its 3 lives; int.MaxValue stands for no limit.
        Scene.Give(EventCode.TeamScores, 10, new byte[] { 0, 1, 2 }, new[] { 2, 5, 1 }, new[] { 3, int.MaxValue, int.MaxValue });
        Assert.Equal("#1 : 5 Kills\n<color=#FF7474C8>#2 : 2 Kills\n</color>#3 : 1 Kills\n", Scene.Text("PlayersAliveObject"));
        Assert.Equal("Lives Left: 3", Scene.Text("LivesLeftText"));

        Scene.Give(EventCode.Placement, (byte)2, (byte)1);
        Assert.Equal("TEAM 1 WINS!", Scene.HudObject("EndGameObject").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.Equal(UILockedOutScreen.LockedDoorMode.BrawlDefeat, InventoryUI.instance.GetComponentInChildren<UILockedOutScreen>().mode);
        GameScene.Run(10.1f);
        Assert.False(PhotonServerConnector.IsNetworkMatch);
    }

    [Fact]
    public void BrawlHudAddsTheOwnTeamBelowTheTop()
    {
        Start(GameMode.Brawl);
        // Only the top three teams are listed, so team 0, fourth with 0 kills, is appended after
        // them. It is coloured, padded with spaces and has no trailing newline.
        Scene.Give(EventCode.TeamScores, 10, new byte[] { 0, 1, 2, 3 }, new[] { 0, 5, 4, 3 }, new[] { 1, 1, 1, 1 });
        Assert.EndsWith("#3 : 3 Kills\n<color=#FF7474C8> #4 : 0 Kills </color>", Scene.Text("PlayersAliveObject"));
    }

    [Fact]
    public void HudOutsideANetworkMatchHidesTheNetworkObjects()
    {
        var scene = GameScene.Load(GameMode.BattleRoyale, false);
        Engine.Step(0.02f);
        foreach (var name in new[] { "TeamKillsText", "LivesLeftText", "PromptText", "BrawlUIObject", "RingProgressTextObject", "SpectatorTextObject" })
            Assert.False(scene.HudObject(name).activeSelf, name);
        Assert.True(scene.HudObject("InGameHUD").activeSelf);
    }

    [Fact]
    public void WeaponPanelShowsAmmoFireModeAndIcons()
    {
        Start();
        PickUp(0, GameScene.Ammo, Pickup.EquipSlots.None, 30);
        PickUp(0, GameScene.Pistol, Pickup.EquipSlots.WeaponSlot01);
        Assert.Equal(new[] { "12", "|", "30", "SINGLE" }, new[] { Scene.Text("AmmoText"), Scene.Text("AmmoSeparator"), Scene.Text("MoreAmmoText"), Scene.Text("FireModeText") });
        PickUp(0, GameScene.Famas, Pickup.EquipSlots.WeaponSlot02);
        Assert.Equal("BURST", Scene.Text("FireModeText"));
        Assert.Equal("Pistol- Famas+", Icons());

        Local.GetComponent<WeaponHandler>().isDualWeilding = true;
        PickUp(0, GameScene.AK, Pickup.EquipSlots.WeaponSlot03);
        Assert.Equal(new[] { "", "30", "25", "FULL AUTO" }, new[] { Scene.Text("AmmoText"), Scene.Text("Weapon02AmmoText"), Scene.Text("Weapon01AmmoText"), Scene.Text("FireModeText") });
        Assert.Equal("Pistol- Famas+ AK-47+", Icons());
    }

    /// <summary>
    /// Reads the weapon icons in child order and tags each sprite name with '-' when faded below
    /// full alpha, '+' otherwise. This matches the 0.5 and 1 alpha that UIWeapon.Setup uses.
    /// </summary>
    string Icons()
    {
        var icons = Scene.HudObject("Weapons").GetComponentsInChildren<Image>();
        return string.Join(" ", System.Array.ConvertAll(icons, i => i.sprite.name + (i.color.a < 1 ? "-" : "+")));
    }

    [Fact]
    public void KillFeedColoursTheNamesAndFades()
    {
        Start(GameMode.Brawl);
        Scene.Join(3, 0, "Mate", false);
        Scene.Give(EventCode.PlayerKilled, (byte)1, (byte)0, GameScene.Pistol);
        // int.MinValue is the punch and shows as Punch, while weapon index 999 is expected to show
        // as Killed.
        Scene.Give(EventCode.PlayerKilled, (byte)3, (byte)2, int.MinValue);
        Scene.Give(EventCode.PlayerKilled, (byte)2, (byte)3, 999);
        Engine.Step(0.02f);
        Assert.Equal("<color=#ffffffff><color=#ffff00ff>You</color> Pistol <color=#0000a0ff>Ada</color></color>\n"
            + "<color=#ffffffff><color=#0000a0ff>Bob</color> Punch <color=#800000ff>Mate</color></color>\n"
            + "<color=#ffffffff><color=#800000ff>Mate</color> Killed <color=#0000a0ff>Bob</color></color>\n", Scene.Text("KillFeed"));
        GameScene.Run(4.1f);
        Assert.Equal("", Scene.Text("KillFeed"));
    }
}
