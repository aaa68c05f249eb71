// The host's part: builds in code what Unity would load from the game's scenes and prefabs,
// for the example and the tests alike.
using System;
using FMODUnity;
using GameServer;
using Landfall.Network;
using TABG.Skydiving;
using TABG.VFX;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GameScene
{
    /// <summary>
    /// Item indices: Load gives them to the pickups it builds, Spawn looks them up in LootDatabase,
    /// and events carry them as item or weapon values, e.g. PlayerKilled with Pistol (1) as the
    /// killing weapon.
    /// </summary>
    public const int Pistol = 1, Famas = 2, AK = 3, Pan = 4, Ammo = 10, Helmet = 20, Suppressor = 30, Scope = 31, Bandage = 40;

    /// <summary>
    /// Load hands this connection to PhotonServerConnector for a network match, so the handler
    /// built afterwards subscribes to it; Join and Give push events through it, and its Requests
    /// record what the client sent.
    /// </summary>
    public ServerConnection Server = new ServerConnection();
    public PhotonServerHandler Handler;
    public GameUIHandler Hud;
    public PickupManager PickupManager;
    public Streamer Streamer;
    public Car Car;
    public GameObject PlayerPrefab;

    /// <summary>
    /// Order matters here: the connector is set before the handler's object is activated, because
    /// only the handler's Awake subscribes to the connection, and objects whose fields get filled
    /// are built inactive so the fields are in place before their Awake runs.
    /// </summary>
    public static GameScene Load(GameMode mode, bool networkMatch = true)
    {
        Engine.Reset();
        var scene = new GameScene();
        // Offline the connector is cleared, so the handler has no connection: it never reports a
        // connection problem, drops its requests and receives no PlayerJoined events.
        if (networkMatch)
            PhotonServerConnector.Connect(scene.Server);
        else
            PhotonServerConnector.Disconnect();

        scene.PickupManager = new GameObject("PickupManager").AddComponent<PickupManager>();
        // The PickedUp event searches this list by network index, so it must exist before any
        // pickup event arrives.
        scene.PickupManager.m_Pickups = new System.Collections.Generic.List<Pickup>();
        // The ammo pickup becomes each gun's m_ammoType.
        var ammo = Item("Ammo", Ammo).gameObject;
        // Fire modes are 0 single, 1 burst, 2 full auto; only mode 2 keeps firing while the button
        // is held, so the AK fires every frame while bullets last and the pistol once per press.
        Gun("Pistol", Pistol, 0, 12, ammo);
        Gun("Famas", Famas, 1, 25, ammo);
        Gun("AK-47", AK, 2, 30, ammo);
        Item("Pan", Pan).gameObject.AddComponent<Weapon>();
        Item("Helmet", Helmet);
        // A non-None attach slot makes InteractionHandler fit the pickup to the current weapon
        // instead of counting it as a loose item.
        Item("Suppressor", Suppressor).m_attatchSlot = Pickup.AttatchSlot.Barrel;
        Item("Scope", Scope).m_attatchSlot = Pickup.AttatchSlot.Sight;
        Item("Bandage", Bandage);
        // Created after every item is registered under Items/ in Resources.
        new GameObject("LootDatabase").AddComponent<LootDatabase>();

        scene.Streamer = new GameObject("Terrain_LOD0_Streamer").AddComponent<Streamer>();

        var hud = Inactive("GameUI");
        scene.Hud = hud.AddComponent<GameUIHandler>();
        // The player prefab is built before the handler so m_PlayerPrefab can be filled while the
        // handler object is still inactive.
        scene.PlayerPrefab = BuildPlayer();
        var handlerObject = Inactive("PhotonServerHandler");
        scene.Handler = handlerObject.AddComponent<PhotonServerHandler>();
        scene.Handler.CurrentGameMode = mode;
        Engine.SetField(scene.Handler, "m_PlayerPrefab", scene.PlayerPrefab);
        Engine.SetField(scene.Handler, "m_DownEventText", Child(hud, "DownEventText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        handlerObject.SetActive(true);

        // Built inactive so its lockout screen is wired and hidden before InventoryUI's Awake
        // publishes InventoryUI.instance.
        var inventoryUI = Inactive("InventoryUI");
        var lockout = Child(inventoryUI, "LockedOutScreen", typeof(TextMeshProUGUI), typeof(UILockedOutScreen));
        Engine.SetField(lockout.GetComponent<UILockedOutScreen>(), "m_Text", lockout.GetComponent<TextMeshProUGUI>());
        lockout.SetActive(false);
        Engine.SetField(inventoryUI.AddComponent<InventoryUI>(), "m_LockedOutScreen", lockout.GetComponent<UILockedOutScreen>());
        inventoryUI.SetActive(true);

        BuildHud(scene.Hud);
        // With no server, no PlayerJoined event instantiates a player, so one copy is made here.
        if (!networkMatch)
            Object.Instantiate(scene.PlayerPrefab);
        hud.SetActive(true);

        var car = Inactive("Car");
        scene.Car = car.AddComponent<Car>();
        // Seats are told apart by m_seatIndex, which SeatChanged events match; only the
        // passenger's is set, to 1.
        scene.Car.mainRig = car.AddComponent<Rigidbody>();
        var driver = Child(car, "DriverSeat", typeof(Seat), typeof(CarInputHandler)).GetComponent<Seat>();
        driver.inputHandler = driver.GetComponent<CarInputHandler>();
        Child(car, "PassengerSeat", typeof(Seat)).GetComponent<Seat>().m_seatIndex = 1;
        car.SetActive(true);
        return scene;
    }

    // A player joins through the server; the local one is followed by the streamer
    public NetworkPlayer Join(byte index, byte group, string name, bool local)
    {
        // Values follow the PlayerJoined order; GetPlayer must then find the record that
        // OnPlayerJoined makes, which only a listening handler, set up by a network match,
        // creates.
        Server.GiveEvent((byte)EventCode.PlayerJoined, index, group, name, local);
        var player = Handler.GetPlayer(index);
        if (local)
            Streamer.player = player.PlayerHip;
        return player.PlayerObject.GetComponent<NetworkPlayer>();
    }

    /// <summary>
    /// Values must follow the order and types listed for the code in EventCode, since the handler
    /// casts each position.
    /// </summary>
    public void Give(EventCode code, params object[] values)
    {
        Server.GiveEvent((byte)code, values);
    }

    public Pickup Spawn(int itemIndex, int networkIndex, Vector3 position)
    {
        var pickup = Object.Instantiate(LootDatabase.Instance.GetDataEntry(itemIndex).prefab, position, Quaternion.identity);
        // This network index is what PickedUp events match.
        pickup.m_networkIndex = networkIndex;
        return pickup;
    }

    /// <summary>
    /// Steps whole frames until seconds is reached: Run(0.1f) steps at t = 0, 0.02, 0.04, 0.06,
    /// 0.08, five frames; the 0.0001 margin keeps float rounding of the sum from adding a sixth.
    /// </summary>
    public static void Run(float seconds, float frameTime = 0.02f)
    {
        for (float t = 0; t < seconds - 0.0001f; t += frameTime)
            Engine.Step(frameTime);
    }

    // A HUD text by its object's name, as the screen shows it ("" when hidden)
    public string Text(string name)
    {
        var text = Hud.transform.FindChildRecursively(name).GetComponent<TextMeshProUGUI>();
        // activeInHierarchy also hides texts whose parent is inactive, such as PlacementText under
        // EndGameObject.
        return text.gameObject.activeInHierarchy ? text.text : "";
    }

    public GameObject HudObject(string name)
    {
        // FindChildRecursively returns null for an unknown name, so this throws.
        return Hud.transform.FindChildRecursively(name).gameObject;
    }

    /// <summary>
    /// Components added to an inactive object get no Awake until it is activated, which leaves time
    /// to fill their fields.
    /// </summary>
    static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    static Pickup Item(string name, int index)
    {
        var pickup = Engine.Prefab(new GameObject(name)).AddComponent<Pickup>();
        pickup.m_itemIndex = index;
        Resources.Add("Items/" + name, pickup.gameObject);
        return pickup;
    }

    static void Gun(string name, int index, int fireMode, int bullets, GameObject ammo)
    {
        var item = Item(name, index).gameObject;
        item.AddComponent<Weapon>();
        var gun = item.AddComponent<Gun>();
        gun.currentFireMode = fireMode;
        gun.bullets = bullets;
        gun.m_ammoType = ammo;
    }

    static GameObject BuildPlayer()
    {
        // The Hip child is what the handler stores as PlayerHip; BuffBody starts hidden until
        // Gains.GetRipt swaps the bodies.
        var root = Engine.Prefab(new GameObject("Player"));
        Child(root, "Hip", typeof(Hip), typeof(Rigidbody));
        Child(root, "Head", typeof(Rigidbody));
        Child(root, "MouseYLook", typeof(MouseYLook));
        Child(Child(root, "RotateByMouseInput", typeof(RotateByMouseInput)), "IgnoreLocalAxis", typeof(IgnoreLocalAxis));
        Child(root, "PlayerCamera", typeof(PlayerCamera), typeof(Camera), typeof(PostProcessingBehaviour), typeof(StudioListener), typeof(CameraMovement));
        Child(root, "SpectateHaxRotator");
        var chat = Child(root, "ChatText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        var normal = Child(root, "NormalBody", typeof(SkinnedMeshRenderer));
        var buff = Child(root, "BuffBody", typeof(SkinnedMeshRenderer));
        buff.SetActive(false);
        // InputHandler's Awake reads HasControl and WeaponHandler from this same root, and
        // CameraMovement finds InputHandler among its parents.
        foreach (var type in new[] { typeof(HasControl), typeof(InputHandler), typeof(PlayerDeath), typeof(Inventory), typeof(WeaponHandler),
            typeof(InteractionHandler), typeof(CharacterGearHandler), typeof(Healing), typeof(Standing), typeof(Sitting), typeof(Resurection),
            typeof(TABGChat), typeof(PhysicsEffects), typeof(Skydiving), typeof(Gains), typeof(PlayerMaterialSwapper), typeof(PlayerStreamData),
            typeof(Player), typeof(NetworkPlayer) })
            root.AddComponent(type);

        var thrownText = Engine.Prefab(new GameObject("ThrownText")).AddComponent<TextMeshProUGUI>();
        Engine.SetField(root.GetComponent<TABGChat>(), "m_ChatText", chat);
        Engine.SetField(root.GetComponent<TABGChat>(), "m_ThrownTextPrefab", thrownText);
        Engine.SetField(root.GetComponent<Gains>(), "m_NormalBody", normal);
        Engine.SetField(root.GetComponent<Gains>(), "m_BuffBody", buff);
        Engine.SetField(root.GetComponent<PlayerMaterialSwapper>(), "m_normalRenderer", normal.GetComponent<SkinnedMeshRenderer>());
        Engine.SetField(root.GetComponent<PlayerMaterialSwapper>(), "m_buffRenderer", buff.GetComponent<SkinnedMeshRenderer>());
        return root;
    }

    static void BuildHud(GameUIHandler ui)
    {
        var hud = ui.gameObject;
        // Each child is named after its field minus the two-letter m_ prefix, e.g. m_KillsText
        // becomes KillsText, the name that Text and Program look up.
        foreach (var field in new[] { "m_CountdownObject", "m_PlayersAliveObject", "m_EndGameObject", "m_SpectatorTextObject", "m_RingProgressTextObject" })
            Engine.SetField(ui, field, Child(hud, field.Substring(2), typeof(TextMeshProUGUI)));
        foreach (var field in new[] { "m_Dot", "m_Weapons", "m_ConnectionProblemObject", "m_BrawlUIObject", "m_InGameHUD" })
            Engine.SetField(ui, field, Child(hud, field.Substring(2)));
        foreach (var field in new[] { "m_KillsText", "m_AmmoText", "m_AmmoSeparator", "m_MoreAmmoText", "m_FireModeText",
            "m_Weapon01AmmoText", "m_Weapon01AmmoSeparator", "m_Weapon01MoreAmmoText", "m_Weapon02AmmoText", "m_Weapon02AmmoSeparator",
            "m_Weapon02MoreAmmoText", "m_PromptText", "m_LivesLeftText", "m_TeamKillsText" })
            Engine.SetField(ui, field, Child(hud, field.Substring(2), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());

        // transform.Find searches direct children only, so this needs the EndGameObject made by
        // the first loop.
        Child(ui.transform.Find("EndGameObject").gameObject, "PlacementText", typeof(TextMeshProUGUI));
        var kill = Child(hud, "KillObject");
        Child(kill, "PlayerName", typeof(TextMeshProUGUI));
        Child(kill, "TotalKills", typeof(TextMeshProUGUI));
        kill.AddComponent<KillFeedback>();
        Engine.SetField(ui, "m_KillObject", kill);
        // Starts hidden; Program reports a connection problem only while it is active.
        ui.transform.Find("ConnectionProblemObject").gameObject.SetActive(false);
        Child(hud, "KillFeed", typeof(TextMeshProUGUI), typeof(KillFeedUI));

        var weapon = Engine.Prefab(new GameObject("UIWeapon"));
        Engine.SetField(weapon.AddComponent<UIWeapon>(), "m_Icon", weapon.AddComponent<Image>());
        Engine.SetField(ui, "m_UIWeapon", weapon);
    }
}
