/*
 * Records the seat the player is in: GetIn stores the given seat, and any other action clears it.
 */
using TABG;
using UnityEngine;

public class Sitting : MonoBehaviour
{
    public Seat seat;

    public void NetworkForceSit(Seat s, SeatAction action)
    {
        seat = action == SeatAction.GetIn ? s : null;
    }
}
