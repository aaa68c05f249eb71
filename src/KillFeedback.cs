/*
 * The notice stays hidden until AddRekt fills it, and Update hides it once Time.time reaches the
 * stored hide time.
 */
using TMPro;
using UnityEngine;

// The kill notice: the killed player's name and the total kills, shown for a while
public class KillFeedback : MonoBehaviour
{
    [SerializeField]
    private float m_ShowTime = 3f;

    private TextMeshProUGUI m_PlayerName, m_TotalKills;
    private float m_HideTime;

    void Awake()
    {
        // Both must be direct children named PlayerName and TotalKills.
        m_PlayerName = transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
        m_TotalKills = transform.Find("TotalKills").GetComponent<TextMeshProUGUI>();
        Show(false);
    }

    void Update()
    {
        if (m_PlayerName.gameObject.activeSelf && Time.time >= m_HideTime)
            Show(false);
    }

    public void AddRekt(string playerName, int totalKills)
    {
        m_PlayerName.text = playerName;
        m_TotalKills.text = totalKills.ToString();
        // Example: a kill at Time.time 10 hides at 13; a new kill before then restarts the timer.
        m_HideTime = Time.time + m_ShowTime;
        Show(true);
    }

    private void Show(bool show)
    {
        m_PlayerName.gameObject.SetActive(show);
        m_TotalKills.gameObject.SetActive(show);
    }
}
