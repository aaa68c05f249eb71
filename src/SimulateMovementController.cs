/*
 * Runs every frame on the local Player, packing its input flags into one movement byte and its two
 * look angles into a rotation, then passing both with the hip position to UpdatePlayer.
 */
using Landfall.Network;
using UnityEngine;

// Fills a client from the local player each frame, for a NetworkPlayer with m_SIMULATE to follow
public class SimulateMovementController : MonoBehaviour
{
    public static TABGPlayerClient LocalPlayer;

    void Awake()
    {
        // Each Awake replaces the static client, so the last instance to wake owns it. Both
        // indices are byte.MaxValue.
        LocalPlayer = new TABGPlayerClient(byte.MaxValue, byte.MaxValue, "Simulated");
    }

    void Update()
    {
        var player = Player.localPlayer;
        // With no local player the client keeps its old values, and its package time keeps aging.
        if (!player)
            return;

        var input = player.GetComponent<InputHandler>();
        // The array order decides which bit each flag gets through SetBit(i), so reordering it
        // changes the MovementType stored.
        var flags = new[] { input.isWalkingForward, input.isWalkingBackward, input.isStrafing, input.isSpringting, input.isCrouching, input.isProne, input.IsGMode };
        byte movement = 0;
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i])
                movement = movement.SetBit(i);
        }

        // The x angle comes from MouseYLook and the y angle from RotateByMouseInput. The position
        // is taken from the hip, not from the player root.
        var rotation = new Vector2(player.GetComponentInChildren<MouseYLook>().transform.eulerAngles.x, player.GetComponentInChildren<RotateByMouseInput>().transform.eulerAngles.y);
        LocalPlayer.UpdatePlayer(player.m_hip.transform.position, rotation, input.inputMovementDirection, movement, input.IsADS);
    }
}
