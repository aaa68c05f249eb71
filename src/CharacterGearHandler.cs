using System;
using UnityEngine;

public class CharacterGearHandler : MonoBehaviour
{
    // Item indices of the worn head and armor gear, -1 for none
    private int[] m_Gear = { -1, -1 };
    private Action m_OnAttachedGear;

    public void AddOnAttachedGearAction(Action action)
    {
        m_OnAttachedGear += action;
    }

    public int[] GetAllGearIndices()
    {
        return (int[])m_Gear.Clone();
    }

    public void AttachGear(int[] gear)
    {
        m_Gear = gear;
        if (m_OnAttachedGear != null)
            m_OnAttachedGear();
    }
}
