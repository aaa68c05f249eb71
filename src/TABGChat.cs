/*
 * Shows network chat. A plain message replaces the chat label's text, and a thrown message spawns
 * a new text object at a given position and angle.
 */
using TMPro;
using UnityEngine;

public class TABGChat : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_ChatText;
    [SerializeField]
    private TextMeshProUGUI m_ThrownTextPrefab;

    public void NetworkShowChatMessage(string message)
    {
        m_ChatText.text = message;
    }

    public void ThrowNetworkMessage(Vector3 pos, Vector2 rot, string text)
    {
        // The rotation has no roll. A new instance is made on every call, and nothing here
        // destroys it.
        var thrown = Instantiate(m_ThrownTextPrefab, pos, Quaternion.Euler(rot.x, rot.y, 0));
        thrown.text = text;
    }
}
