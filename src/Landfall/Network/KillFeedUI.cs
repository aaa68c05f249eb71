/*
 * Keeps a timed kill feed as TMP rich text. Each kill becomes a FeedObject line with attacker and
 * victim names colored by their relation to the local player, and it is added to a list. A
 * coroutine per line marks it for removal after four real-time seconds. Update rebuilds the whole
 * text every frame and drops the marked lines first, so the coroutines never change m_FeedObjects
 * directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Landfall.Network
{
    /// <summary>
    /// Wraps one feed line in a white color tag whose alpha comes from HexAlpha. With HexAlpha "80"
    /// the line becomes "&lt;color=#ffffff80&gt;msg&lt;/color&gt;". Nothing in this file changes it
    /// from "ff".
    /// </summary>
    public class FeedObject
    {
        public string HexAlpha;
        private string m_Msg;

        public FeedObject(string msg)
        {
            m_Msg = msg;
            HexAlpha = "ff";
        }

        public string Message
        {
            get { return $"<color=#ffffff{HexAlpha}>{m_Msg}</color>"; }
        }
    }

    public class KillFeedUI : MonoBehaviour
    {
        private TextMeshProUGUI m_Text;
        private TABGPlayerClient m_LocalPlayer;

        /// <summary>
        /// Lines whose four seconds have passed wait here until the next PrintFeed removes them.
        /// </summary>
        private List<FeedObject> m_ObjectsToRemove = new List<FeedObject>();
        private List<FeedObject> m_FeedObjects = new List<FeedObject>();

        private void Awake()
        {
            m_Text = GetComponent<TextMeshProUGUI>();
            m_Text.text = string.Empty;
        }

        private void Start()
        {
            PhotonServerHandler handler = FindObjectOfType<PhotonServerHandler>();
            // Without a handler m_LocalPlayer stays unset, and the name coloring needs it.
            if(handler)
            {
                m_LocalPlayer = handler.LocalPlayer;
            }
        }

        private void Update()
        {
            PrintFeed();
        }

        public void AddFeedObject(TABGPlayerClient attacker, TABGPlayerClient victim, int w)
        {
            // The label falls back to "Killed". A LootDatabase entry supplies its prefab name, and
            // int.MinValue, which is checked only after the database, becomes "Punch".
            string weapon_name = "Killed";
            if (LootDatabase.Instance.HasDataEntry(w))
            {
                weapon_name = LootDatabase.Instance.GetDataEntry(w).prefab.name;
            } else if(w == int.MinValue)
            {
                weapon_name = "Punch";
            }

            string text1, text2;
            // Self is tested before the group, so the local player gets the Self color even though
            // their group also matches.
            if (attacker.PlayerIndex == m_LocalPlayer.PlayerIndex)
            {
                text1 = ColorText(ColorFeedMarking.Self, attacker.PlayerName);
            } else if (attacker.GroupIndex == m_LocalPlayer.GroupIndex)
            {
                text1 = ColorText(ColorFeedMarking.Friendly, attacker.PlayerName);
            } else
            {
                text1 = ColorText(ColorFeedMarking.Enemy, attacker.PlayerName);
            }

            if (victim.PlayerIndex == m_LocalPlayer.PlayerIndex)
            {
                text2 = ColorText(ColorFeedMarking.Self, victim.PlayerName);
            } else if (victim.GroupIndex == m_LocalPlayer.GroupIndex)
            {
                text2 = ColorText(ColorFeedMarking.Friendly, victim.PlayerName);
            } else
            {
                text2 = ColorText(ColorFeedMarking.Enemy, victim.PlayerName);
            }

            // The line reads attacker, then weapon, then victim.
            string textLine = text1 + " " + weapon_name + " " + text2;
            AddFeedObject(textLine);
        }
        
        private void AddFeedObject(string textLine)
        {
            Debug.Log("Adding killfeedObject: " + textLine);
            var obj = new FeedObject(textLine);
            m_FeedObjects.Add(obj);

            StartCoroutine(AlphaCourotine(obj));
        }

        private void PrintFeed()
        {
            m_Text.text = string.Empty;

            // Removal runs before printing, so a line is gone on the first rebuild after its
            // coroutine finishes.
            var removalCount = m_ObjectsToRemove.Count;
            {
                FeedObject obj;
                for (int i = removalCount - 1; i >= 0; i--)
                {
                    obj = m_ObjectsToRemove[i];
                    m_FeedObjects.Remove(obj);
                }
                m_ObjectsToRemove.Clear();
            }


            var count = m_FeedObjects.Count;
            // Lines print oldest first, each followed by a newline.
            for (int i = 0; i < count; i++)
            {
                m_Text.text = m_Text.text + m_FeedObjects[i].Message + "\n";
            }
        }

        IEnumerator AlphaCourotine(FeedObject obj)
        {
            Debug.Log("Waiting to remove msg: " + obj.Message);
            // Real-time waiting keeps the four seconds unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(4);
            Debug.Log("Waited 4 seconds: Removing: " + obj.Message);
            RemoveFeedObject(obj);
        }

        private void RemoveFeedObject(FeedObject obj)
        {
            m_ObjectsToRemove.Add(obj);
        }

        private string ColorText(ColorFeedMarking marking, string txt)
        {
            string color = string.Empty;
            switch (marking)
            {
                case ColorFeedMarking.Self:
                    color = "<color=#ffff00ff>"; // Yellow
                    break;
                case ColorFeedMarking.Friendly:
                    color = "<color=#800000ff>"; // red
                    break;
                case ColorFeedMarking.Enemy:
                    color = "<color=#0000a0ff>"; // Blue
                    break;
            }

            return color + txt + "</color>";
        }
    }
}
