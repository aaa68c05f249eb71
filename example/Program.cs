// The example: a short Battle Royale match played through the server stand-in, printing what the HUD shows.
using System;
using System.Linq;
using Landfall.Network;
using TABG.Weapons.Firemodes;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Held so that Show can read the scene without a parameter.
    /// </summary>
    static GameScene s_Scene;

    public static void Main()
    {
        var scene = s_Scene = GameScene.Load(GameMode.BattleRoyale);
        // Index 0 is the local player; each player joins its own group, so each forms its own
        // team.
        scene.Join(0, 0, "You", true);
        var ada = scene.Join(1, 1, "Ada", false);
        scene.Join(2, 2, "Bob", false);
        // Network index 100 is what the PickedUp event below names.
        var pistol = scene.Spawn(GameScene.Pistol, 100, new Vector3(1, 0, 1));
        scene.Spawn(GameScene.Ammo, 101, new Vector3(300, 0, 0));

        scene.Give(EventCode.WaitingForPlayers);
        GameScene.Run(0.1f);
        Show("waiting");
        scene.Give(EventCode.CountdownStart, 3f);
        GameScene.Run(1f);
        scene.Give(EventCode.CountdownTick, 2f);
        Show("countdown");
        scene.Give(EventCode.CountdownStop);

        // Player 0 takes pickup 100 into weapon slot 1; the pistol's fire mode 0 means holding
        // Mouse0 fires only on the first frame.
        scene.Give(EventCode.PickedUp, (byte)0, 100, (byte)Pickup.EquipSlots.WeaponSlot01);
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.Mouse0, true);
        GameScene.Run(0.1f);
        Input.SetKey(KeyCode.Mouse0, false);
        GameScene.Run(0.1f);
        Show("you picked up the pistol, walk forward and shoot");
        // PlayerUpdate requests are left out here and summarized next.
        foreach (var request in scene.Server.Requests.Where(r => r.Key != (byte)RequestCode.PlayerUpdate))
            Console.WriteLine($"  request sent: {(RequestCode)request.Key} {string.Join(", ", request.Value.Select(Format))}");
        var update = scene.Server.Requests.Last(r => r.Key == (byte)RequestCode.PlayerUpdate);
        Console.WriteLine($"  last of {scene.Server.Requests.Count(r => r.Key == (byte)RequestCode.PlayerUpdate)} player updates: {string.Join(", ", update.Value.Select(Format))}");

        for (int i = 0; i < 10; i++)
        {
            scene.Give(EventCode.PlayerUpdate, (byte)1, new Vector3(0, 0, i), new Vector2(0, 90), Vector3.forward, (byte)1, false);
            GameScene.Run(0.05f);
        }
        // Null data reaches the wrapper's byte[] constructor as it is.
        scene.Give(EventCode.PlayerFire, (byte)1, FiringMode.Burst, null);
        Console.WriteLine($"\nAda runs: her hip is at {ada.GetComponentInChildren<Hip>().transform.position}, her weapon {ada.GetComponent<WeaponHandler>().CurrentWeapon}");

        // Killer 0 is the local player, so this kill is counted and drives the kill notice.
        scene.Give(EventCode.PlayerKilled, (byte)1, (byte)0, GameScene.Pistol);
        GameScene.Run(0.1f);
        Show("you killed Ada");
        // Killer 255 names no joined player, so the kill counts for nobody; int.MinValue is a
        // punch.
        scene.Give(EventCode.PlayerKilled, (byte)2, (byte)255, int.MinValue);
        scene.Give(EventCode.Placement, (byte)1, (byte)0);
        GameScene.Run(0.1f);
        Show("Bob fell: placement");
        // No event follows Placement, so during these runs the handler's 5 seconds without events
        // pass and it reports a connection problem.
        GameScene.Run(6f);
        Show("after the lockout screen");
        GameScene.Run(6f);
        Show("the server went quiet");
    }

    static string Format(object value)
    {
        // Arrays print bracketed and space-separated, e.g. int[] {1, 2} gives [1 2].
        return value is Array array ? "[" + string.Join(" ", array.Cast<object>()) + "]" : value == null ? "null" : value.ToString();
    }

    static void Show(string title)
    {
        var scene = s_Scene;
        Console.WriteLine($"\n== {title} ==");
        foreach (var name in new[] { "CountdownObject", "PlayersAliveObject", "KillsText", "PlayerName", "TotalKills", "AmmoText", "MoreAmmoText",
            "FireModeText", "SpectatorTextObject", "PlacementText", "DownEventText", "KillFeed" })
        {
            var text = scene.Text(name);
            if (text != "")
                Console.WriteLine($"  {name}: {text.Replace("\n", " / ")}");
        }
        var icons = scene.HudObject("Weapons").GetComponentsInChildren<UnityEngine.UI.Image>();
        // An icon gets * when its color is fully opaque.
        if (icons.Length > 0)
            Console.WriteLine($"  weapons: {string.Join(" ", icons.Select(i => i.sprite.name + (i.color.a < 1 ? "" : "*")))}");
        // Without includeInactive this skips the inactive lockout object, so the line prints only
        // while the screen is shown.
        var lockout = InventoryUI.instance.GetComponentInChildren<UILockedOutScreen>();
        if (lockout)
            Console.WriteLine($"  lockout screen: {lockout.mode}");
        if (scene.HudObject("ConnectionProblemObject").activeSelf)
            Console.WriteLine("  CONNECTION PROBLEM");
    }
}
