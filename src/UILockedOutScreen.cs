/*
 * Shows an end-of-round banner for a set time: Play chooses the text from the mode and shows the
 * object, and a coroutine hides it after the given seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class UILockedOutScreen : MonoBehaviour
{
    public enum LockedDoorMode { Win, Death, BrawlDefeat }

    public LockedDoorMode mode;

    [SerializeField]
    private TextMeshProUGUI m_Text;

    public void Play(LockedDoorMode doorMode, float seconds)
    {
        mode = doorMode;
        // BrawlDefeat, and any other value besides Win and Death, shows DEFEAT.
        m_Text.text = doorMode == LockedDoorMode.Win ? "WINNER" : doorMode == LockedDoorMode.Death ? "YOU DIED" : "DEFEAT";
        gameObject.SetActive(true);
        // The object is activated first because a coroutine cannot be started on an inactive
        // object.
        StartCoroutine(Close(seconds));
    }

    IEnumerator Close(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        gameObject.SetActive(false);
    }
}
