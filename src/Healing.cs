using Landfall.Network;
using UnityEngine;

public class Healing : MonoBehaviour
{
    private int m_HealItem = -1;

    public void Heal(int healItemIndex)
    {
        m_HealItem = healItemIndex;
        GetComponent<NetworkPlayer>().RequestHeal(healItemIndex);
    }

    // The server healed the player: the heal item asked for is used up
    public void NetworkHealed()
    {
        if (m_HealItem >= 0)
            GetComponent<Inventory>().AddItem(m_HealItem, -1);
        m_HealItem = -1;
    }
}
