/*
 * Checks small client parts one at a time. These cover distance culling of pickups, spring-driven
 * UI sizing, stream position data, material swaps, quitting, the loot database singleton, prefab
 * loading and a simulated player driven by local input.
 */
using System.Linq;
using Landfall.Network;
using UnityEngine;
using Xunit;

public class PartsTests : MatchTest
{
    [Fact]
    public void PickupsFarFromTheLocalPlayerAreHiddenAFewPerCycle()
    {
        Start();
        Scene.PickupManager.m_IncreamentsPerCycle = 2;
        // Pickups 0 and 1 sit 3 units out and pickups 2 and 3 sit 50 units out. Pickup 3 is exempt
        // from culling, so only pickup 2 is expected hidden.
        var pickups = Enumerable.Range(0, 4).Select(i => Scene.Spawn(GameScene.Ammo, i, new Vector3(i < 2 ? 3 : 50, 0, 0))).ToList();
        pickups[3].shouldNotBeCulled = true;
        GameScene.Run(0.1f, 0.05f);
        Assert.Equal(new[] { true, true, false, true }, pickups.Select(p => p.gameObject.activeSelf));

        // Moving the local hip to x = 50 swaps which pickups are near. The checks below expect the
        // near pair to hide first and pickup 2 to reappear one 0.05 step later.
        Get<Hip>(Local).transform.position = new Vector3(50, 0, 0);
        GameScene.Run(0.1f, 0.05f);
        Assert.Equal(new[] { false, false, false, true }, pickups.Select(p => p.gameObject.activeSelf));
        GameScene.Run(0.05f, 0.05f);
        Assert.Equal(new[] { false, false, true, true }, pickups.Select(p => p.gameObject.activeSelf));
    }

    [Fact]
    public void UISizeSpringsToItsTargetAndAHardTargetBouncesWithOneSound()
    {
        Engine.Reset();
        var soft = Spring(false);
        var hard = Spring(true);
        GameScene.Run(5f);
        // The soft spring only has to round to 100. The hard one must reach 100 to three decimals
        // and play its hit sound exactly once.
        Assert.Equal(100f, soft.sizeDelta.x, 0);
        Assert.Equal(100f, hard.sizeDelta.x, 3);
        Assert.Equal(new[] { "event:/UI/Hit" }, FMODUnity.RuntimeManager.Played);
    }

    static RectTransform Spring(bool hardTarget)
    {
        var go = new GameObject("Bar", typeof(RectTransform));
        // Unity defers Awake and OnEnable for components added to an inactive object, so the
        // spring already has its target, mode and sound when it starts.
        go.SetActive(false);
        var lerp = go.AddComponent<PhysicsLerpToLocalScale>();
        lerp.targetScale = new Vector2(100, 10);
        lerp.hardTarget = hardTarget;
        if (hardTarget)
        {
            lerp.hitTargetSound = go.AddComponent<OneShotSFX>();
            lerp.hitTargetSound.sound = "event:/UI/Hit";
        }
        go.SetActive(true);
        return (RectTransform)go.transform;
    }

    [Fact]
    public void SmallPartsDoTheirJob()
    {
        Start();
        var hip = Get<Hip>(Local).transform;
        hip.position = new Vector3(250, -10, 99);
        Engine.Step(0.02f);
        var stream = Local.GetComponent<PlayerStreamData>();
        Assert.Equal(new[] { 2, -1, 0 }, new[] { stream.PositionX, stream.PositionY, stream.PositionZ });

        var material = new Material();
        Local.GetComponent<PlayerMaterialSwapper>().SetMaterial(material);
        Assert.All(Local.GetComponentsInChildren<SkinnedMeshRenderer>(true), r => Assert.Same(material, r.sharedMaterial));

        // Quitting is counted through the static Application.quitting event. The handler is
        // removed before the assert so it does not outlive this test.
        var quits = 0;
        System.Action quit = () => quits++;
        Application.quitting += quit;
        new GameObject("Quit").AddComponent<QuitGame>().Quit();
        Application.quitting -= quit;
        Assert.Equal(1, quits);

        var hidden = new GameObject("Hidden");
        hidden.AddComponent<SetActiveOnAwake>();
        Assert.False(hidden.activeSelf);

        var second = new GameObject("LootDatabase2").AddComponent<LootDatabase>();
        // Unity's overloaded == treats a destroyed object as null, so this passes once the second
        // database is destroyed, which Assert.Null would not detect.
        Assert.True(second == null);
        Assert.True(LootDatabase.Instance.HasDataEntry(GameScene.AK));
        Assert.Equal(new[] { "Pistol", "Famas", "AK-47" }, PrefabLoader.LoadAllPrefabsOfType<Gun>("Items").Select(g => g.name));
    }

    [Fact]
    public void ASimulatedPlayerFollowsTheLocalOne()
    {
        Start();
        new GameObject("Simulation").AddComponent<SimulateMovementController>();
        var prefab = Scene.PlayerPrefab.GetComponent<NetworkPlayer>();
        // The flag is set on the prefab before Instantiate so that the copy carries it.
        Engine.SetField(prefab, "m_SIMULATE", true);
        var simulated = Object.Instantiate(prefab);
        Get<Hip>(Local).transform.position = new Vector3(3, 0, 0);
        Input.SetKey(KeyCode.W, true);
        GameScene.Run(0.1f);
        Assert.True(simulated.GetComponent<InputHandler>().isWalkingForward);
        Assert.InRange(Get<Hip>(simulated).transform.position.x, 0.5f, 3f);
    }
}
