using UnityEngine;
using UnityEngine.UI;

public class UIWeapon : MonoBehaviour
{
    [SerializeField]
    private Image m_Icon;

    // The held weapon's icon is full, the others faded
    public void Setup(Sprite icon, bool bold)
    {
        m_Icon.sprite = icon;
        m_Icon.color = bold ? Color.white : new Color(1f, 1f, 1f, 0.5f);
    }
}
