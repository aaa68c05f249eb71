/*
 * Receives the server's events through the connection that PhotonServerConnector holds when Awake
 * runs, keeps a TABGPlayerClient per joined player index along with the team standings, and hands
 * each event to that player's NetworkPlayer, to the HUD through ClientGameHandler, or to
 * subscribers added with the Add methods. Requests go out through Send and are dropped without a
 * connection. Update counts the time since the last event and reports a connection problem once
 * after m_ConnectionProblemTime seconds of silence; the next event reports it solved. Disconnect
 * or destruction unsubscribes and stops both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using TABG;
using TABG.Weapons.Firemodes;
using TMPro;
using UnityEngine;

namespace Landfall.Network
{
    public class PhotonServerHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_PlayerPrefab;
        [SerializeField]
        private TextMeshProUGUI m_DownEventText;
        /// <summary>
        /// Seconds without any event before a connection problem is reported.
        /// </summary>
        [SerializeField]
        private float m_ConnectionProblemTime = 5f;

        public GameMode CurrentGameMode;

        /// <summary>
        /// Null offline and after StopListening; Update and Send do nothing while it is.
        /// </summary>
        private ServerConnection m_Connection;
        /// <summary>
        /// Keyed by player index; a PlayerJoined with an index already in use replaces that record.
        /// </summary>
        private readonly Dictionary<byte, TABGPlayerClient> m_Players = new Dictionary<byte, TABGPlayerClient>();
        private readonly TeamStandings m_TeamStandings = new TeamStandings();
        /// <summary>
        /// Reset by every event, and counted only while connected and not flagged.
        /// </summary>
        private float m_TimeSinceLastEvent;
        /// <summary>
        /// Latches so ConnectionProblem is reported once per silence rather than every frame.
        /// </summary>
        private bool m_HasConnectionProblem;

        private Action m_OnPlayersUpdated, m_OnTeamsUpdated, m_OnTeamScoresChanged, m_OnSpectatorChanged;
        private Action<TABGPlayerClient, TABGPlayerClient, int> m_OnKillFeedChanged;
        private Action<byte, byte> m_OnPlacementGiven;
        private Action<string, int> m_OnKillEvent;

        public TABGPlayerClient LocalPlayer { get; private set; }
        public TABGPlayerClient SpectatingPlayer { get; private set; }

        private void Awake()
        {
            // Only Awake subscribes, so the connector must hold the connection before this object
            // is activated.
            m_Connection = PhotonServerConnector.Connection;
            if (m_Connection != null)
                m_Connection.EventReceived += OnEvent;
        }

        private void OnDestroy()
        {
            // Unsubscribes so the connection no longer calls into a destroyed handler.
            StopListening();
        }

        private void Update()
        {
            // While a problem is flagged the timer stops; with 0.02 second frames it reaches 5
            // after about 250 frames without events.
            if (m_Connection == null || m_HasConnectionProblem)
                return;
            m_TimeSinceLastEvent += Time.deltaTime;
            if (m_TimeSinceLastEvent >= m_ConnectionProblemTime)
            {
                m_HasConnectionProblem = true;
                ClientGameHandler.ConnectionProblem();
            }
        }

        private void StopListening()
        {
            if (m_Connection != null)
                m_Connection.EventReceived -= OnEvent;
            m_Connection = null;
        }

        private void OnEvent(byte code, object[] v)
        {
            // Any event, whatever its code, counts as a sign of life.
            m_TimeSinceLastEvent = 0f;
            if (m_HasConnectionProblem)
            {
                m_HasConnectionProblem = false;
                ClientGameHandler.ConnectionProblemSolved();
            }

            // Player events give the player's index first.
            var client = v.Length > 0 && v[0] is byte index ? GetPlayer(index) : null;
            // Null when the index has no record or its player object is gone; the ?. calls below
            // then skip the event.
            var player = GetNetworkPlayer(client);

            switch ((EventCode)code)
            {
                // Reads its own values, since the player may not have a record yet.
                case EventCode.PlayerJoined: OnPlayerJoined((byte)v[0], (byte)v[1], (string)v[2], (bool)v[3]); break;
                case EventCode.PlayerUpdate:
                    // The cases that use client directly need the index to have joined; an unknown
                    // index leaves client null and throws there.
                    client.UpdatePlayer((Vector3)v[1], (Vector2)v[2], (Vector3)v[3], (byte)v[4], (bool)v[5]);
                    break;
                case EventCode.PlayerFire:
                    // A null byte array from the sender reaches the wrapper's constructor
                    // unchanged.
                    player?.UpdateFireState((FiringMode)v[1], new ShootDirectionWrapper((byte[])v[2]));
                    break;
                case EventCode.PlayerDamaged:
                    client.UpdateHealth((float)v[1]);
                    player?.WasDamaged((Vector3)v[2]);
                    break;
                case EventCode.PlayerForce: player?.Addforce((byte)v[1], (Vector3)v[2], (byte)v[3]); break;
                case EventCode.PlayerHealed:
                    client.UpdateHealth((float)v[1]);
                    player?.WasHealed();
                    break;
                case EventCode.PlayerRegenerate: player?.StartRegHealth(); break;
                case EventCode.StateCorrection:
                    client.IsDowned = (bool)v[1];
                    client.IsDead = (bool)v[2];
                    player?.CorrectState((bool)v[1], (bool)v[2]);
                    break;
                // The killer index is looked up too; 255 or any index that hasn't joined gives
                // null.
                case EventCode.PlayerKilled: OnPlayerKilled(client, player, GetPlayer((byte)v[1]), (int)v[2]); break;
                case EventCode.ReviveStart: player?.StartReviving(GetPlayer((byte)v[1]), (byte)v[2]); break;
                case EventCode.ReviveFinish: player?.FinishedReviving(GetPlayer((byte)v[1])); break;
                case EventCode.ReviveStop: player?.StopBeingRevived(); break;
                case EventCode.BeingRevived: player?.StartBeingRevived((byte)v[1]); break;
                case EventCode.PlayerRevived:
                    client.IsDowned = false;
                    player?.GetRevived();
                    break;
                case EventCode.WeaponsChanged:
                    player?.ChangeWeapons((int)v[1], (int)v[2], (int)v[3], (byte)v[4], (int[])v[5]);
                    break;
                case EventCode.GearChanged: player?.ChangeGear((int[])v[1]); break;
                case EventCode.Effect: player?.AddEffect((WeaponEffect)v[1], (float)v[2]); break;
                case EventCode.ItemThrown:
                    player?.ThrowItem((int)v[1], (int)v[2], (int)v[3], (Vector3)v[4], (Vector3)v[5]);
                    break;
                case EventCode.PickedUp:
                    // Matched by network index; if no listed pickup has it, the event does
                    // nothing.
                    var pickup = PickupManager.instance.m_Pickups.Find(p => p.m_networkIndex == (int)v[1]);
                    if (pickup)
                        player?.PickupWeapon(pickup, (byte)v[2]);
                    break;
                case EventCode.SeatChanged:
                    // The seat is found by index among all seats in the scene; it is null if none
                    // matches and is passed on as it is.
                    var seat = FindObjectsOfType<Seat>().FirstOrDefault(s => s.m_seatIndex == (byte)v[1]);
                    // Sit gets a default position and rotation.
                    player?.Sit(seat, (SeatAction)(byte)v[2], default(Vector3), default(Quaternion));
                    break;
                case EventCode.Chat: player?.ShowChatMessage((string)v[1]); break;
                case EventCode.ThrownChat: player?.ThrowChatMessage((Vector3)v[1], (Vector2)v[2], (string)v[3]); break;
                case EventCode.Jump: player?.NetworkJump(); break;
                case EventCode.SkydivingStart: player?.StartSkydiving(); break;
                case EventCode.SkydivingStop: player?.StopSkydiving(); break;
                case EventCode.PlayerStateChanged:
                    client.PlayerState = (PlayerState)v[1];
                    player?.UpdatePlayerState();
                    break;
                // Here v[0] is the place, not a player, so client and player from above go unused.
                case EventCode.Placement: m_OnPlacementGiven?.Invoke((byte)v[0], (byte)v[1]); break;
                case EventCode.TeamScores: OnTeamScores((int)v[0], (byte[])v[1], (int[])v[2], (int[])v[3]); break;
                case EventCode.Spectate:
                    // The previous target stops spectating first; 255 or an unknown index leaves
                    // SpectatingPlayer null.
                    GetNetworkPlayer(SpectatingPlayer)?.StopSpectating();
                    SpectatingPlayer = client;
                    player?.StartSpectating();
                    m_OnSpectatorChanged?.Invoke();
                    break;
                case EventCode.WaitingForPlayers: ClientGameHandler.WaitingForPlayers(); break;
                case EventCode.CountdownStart: ClientGameHandler.CountdownStart((float)v[0]); break;
                case EventCode.CountdownTick: ClientGameHandler.CountdownTick((float)v[0]); break;
                case EventCode.CountdownStop: ClientGameHandler.CountdownStop(); break;
                case EventCode.Respawn: player?.StripForRespawn(); break;
                case EventCode.LostControl: player?.LoseControl(); break;
                case EventCode.HaltNetwork: player?.HaltNetwork(); break;
                case EventCode.OpenNetwork: player?.OpenNetwork(); break;
            }
        }

        private void OnPlayerJoined(byte index, byte group, string playerName, bool isLocal)
        {
            // Stored before the prefab is instantiated, so the record already exists when
            // NetworkPlayer.GetControl receives it.
            var client = new TABGPlayerClient(index, group, playerName);
            m_Players[index] = client;
            if (isLocal)
                LocalPlayer = client;
            // Each new group gets a team entry on its first join.
            GetOrAddTeam(group);

            var instance = Instantiate(m_PlayerPrefab);
            client.PlayerObject = instance;
            // The prefab needs a Hip in its children, or this throws.
            client.PlayerHip = instance.GetComponentInChildren<Hip>().transform;
            instance.GetComponent<NetworkPlayer>().GetControl(this, isLocal, client);

            m_OnPlayersUpdated?.Invoke();
            m_OnTeamsUpdated?.Invoke();
        }

        private void OnPlayerKilled(TABGPlayerClient victim, NetworkPlayer victimPlayer, TABGPlayerClient killer, int weapon)
        {
            // The victim must have joined: victim is dereferenced here even when its player object
            // is gone.
            victimPlayer?.Die();
            victim.IsDead = true;

            // A kill counts only when the killer is someone other than the victim: PlayerKilled(1,
            // 0, Pistol) gives player 0 one kill and team 0 one kill, while a killer of 255 or the
            // victim itself counts nothing.
            var counted = killer != null && killer != victim;
            if (counted)
            {
                killer.NumberOfKills++;
                // The killer's team exists, since OnPlayerJoined adds one for every group.
                GetPlayersInTeam(killer.GroupIndex).Kills++;
            }

            m_OnPlayersUpdated?.Invoke();
            // With no killer, the victim fills both places in the kill feed.
            m_OnKillFeedChanged?.Invoke(killer ?? victim, victim, weapon);
            // Only the local player's own kills raise the kill notice, which carries the new
            // total.
            if (counted && killer == LocalPlayer)
                m_OnKillEvent?.Invoke(victim.PlayerName, killer.NumberOfKills);
            m_OnTeamScoresChanged?.Invoke();
        }

        /// <summary>
        /// The three value arrays line up with teams by position: teams {0, 1} and kills {3, 1} set
        /// team 0 to 3 kills and team 1 to 1; the length of teams sets how many are read, so a
        /// shorter array throws.
        /// </summary>
        private void OnTeamScores(int killsToWin, byte[] teams, int[] kills, int[] livesLeft)
        {
            m_TeamStandings.KillsToWin = killsToWin;
            for (int i = 0; i < teams.Length; i++)
            {
                var team = GetOrAddTeam(teams[i]);
                team.Kills = kills[i];
                team.LivesLeft = livesLeft[i];
            }

            m_OnTeamsUpdated?.Invoke();
            m_OnTeamScoresChanged?.Invoke();
        }

        /// <summary>
        /// Teams are created on demand and named by their index, e.g. team 2 is named "2".
        /// </summary>
        private TeamWrapper GetOrAddTeam(byte teamIndex)
        {
            var team = GetPlayersInTeam(teamIndex);
            if (team == null)
            {
                team = new TeamWrapper(teamIndex, teamIndex.ToString());
                m_TeamStandings.Teams.Add(team);
            }
            return team;
        }

        private NetworkPlayer GetNetworkPlayer(TABGPlayerClient client)
        {
            // A remote player's NetworkPlayer is destroyed when it dies: null then, so ?. is safe.
            if (client == null || !client.PlayerObject)
                return null;
            var networkPlayer = client.PlayerObject.GetComponent<NetworkPlayer>();
            // Turns a destroyed component, which compares equal to null, into a real null for the
            // ?. calls.
            return networkPlayer ? networkPlayer : null;
        }

        private void Send(RequestCode code, params object[] values)
        {
            // Without a connection the request is dropped silently.
            if (m_Connection != null)
                m_Connection.SendRequest((byte)code, values);
        }

        // Requests
        public void ClientDoEffect(byte index, WeaponEffect effect, float multiplier = 1f)
            => Send(RequestCode.DoEffect, index, effect, multiplier);
        public void DamageEntity(byte index, float health, Vector3 dir, ForceWrapper force, byte attacker)
            => Send(RequestCode.DamageEntity, index, health, dir, force, attacker);
        public void ClientRequestThrow(int index, int count, Vector3 pos, Vector3 rot)
            => Send(RequestCode.Throw, index, count, pos, rot);
        public void ClientRequestDrop(int index, int count, Vector3 pos) => Send(RequestCode.Drop, index, count, pos);
        /// <summary>
        /// Sends the pickup's network index, not its item index.
        /// </summary>
        public void ClientRequestPickUp(Pickup pickup, byte slot)
            => Send(RequestCode.PickUp, pickup.m_networkIndex, slot);
        public void SendCarUpdate(Vector3 position, Quaternion rotation, Vector2 inputDirection, CarDrivingState state)
            => Send(RequestCode.CarUpdate, position, rotation, inputDirection, state);
        public void SendPassangerUpdate(Vector2 rotation) => Send(RequestCode.PassangerUpdate, rotation);
        public void SendPlayerUpdate(Vector3 position, Vector2 rotation, Vector3 direction, byte movementType, bool ads)
            => Send(RequestCode.PlayerUpdate, position, rotation, direction, movementType, ads);
        public void SendPlayerFireUpdate(FiringMode mode, byte[] data) => Send(RequestCode.PlayerFire, mode, data);
        public void ClientChangeGear(int[] gear) => Send(RequestCode.ChangeGear, gear);
        public void ClientRequestHeal(int healItemIndex) => Send(RequestCode.Heal, healItemIndex);
        public void ClientChangedWeapon(int first, int second, int third, byte slotFlag, int[] attachments)
            => Send(RequestCode.ChangedWeapon, first, second, third, slotFlag, attachments);
        /// <summary>
        /// Sends the seat's index and the action as a byte, matching RequestCode.Seat.
        /// </summary>
        public void ClientRequestSeat(Seat seat, SeatAction action)
            => Send(RequestCode.Seat, seat.m_seatIndex, (byte)action);
        public void KillLocalPlayer() => Send(RequestCode.KillLocalPlayer);
        public void ClientSkydivingLand(Vector3 position) => Send(RequestCode.SkydivingLand, position);
        public void RipShitUp() => Send(RequestCode.RipShitUp);
        public void TranscendToGod() => Send(RequestCode.TranscendToGod);

        public void BrawlEnded(byte winner, float delay)
        {
            StartCoroutine(LeaveMatch(delay));
        }

        /// <summary>
        /// Waits delay seconds, then leaves without quitting.
        /// </summary>
        private IEnumerator LeaveMatch(float delay)
        {
            yield return new WaitForSeconds(delay);
            Disconnect(false);
        }

        // Leaves the match; quitGame also closes the game.
        public void Disconnect(bool quitGame)
        {
            // Stops listening before clearing the connector, so neither this handler nor any
            // handler built afterwards is connected.
            StopListening();
            PhotonServerConnector.Disconnect();
            if (quitGame)
                Application.Quit();
        }

        public void ShowDownEvent(string text)
        {
            m_DownEventText.text = text;
        }

        // Queries
        public TABGPlayerClient GetPlayer(byte index)
        {
            TABGPlayerClient client;
            // Null for an index with no record, such as 255 when no player joined with it.
            return m_Players.TryGetValue(index, out client) ? client : null;
        }

        /// <summary>
        /// Counts records not marked dead; a downed player still counts as alive.
        /// </summary>
        public int GetPlayersAlive() => m_Players.Values.Count(p => !p.IsDead);

        public TABGPlayerClient[] GetTeamMates()
        {
            var local = LocalPlayer;
            if (local == null)
                return new TABGPlayerClient[0];
            // The players who share the local player's group, not counting the local player; empty
            // when no local player has joined.
            return m_Players.Values.Where(p => p != local && p.GroupIndex == local.GroupIndex).ToArray();
        }

        public TeamWrapper GetLocalTeam() => LocalPlayer == null ? null : GetPlayersInTeam(LocalPlayer.GroupIndex);
        public TeamStandings GetTeamStandings() => m_TeamStandings;
        /// <summary>
        /// Null when no team has that index.
        /// </summary>
        public TeamWrapper GetPlayersInTeam(byte teamIndex)
            => m_TeamStandings.Teams.Find(t => t.TeamIndex == teamIndex);

        // Actions
        public void AddOnPlayersUpdatedAction(Action action) => m_OnPlayersUpdated += action;
        public void AddOnTeamsUpdatedAction(Action action) => m_OnTeamsUpdated += action;
        public void AddOnTeamScoresChanged(Action action) => m_OnTeamScoresChanged += action;
        public void AddOnSpectatorChangedAction(Action action) => m_OnSpectatorChanged += action;
        public void AddOnKillFeedChangedAction(Action<TABGPlayerClient, TABGPlayerClient, int> action)
            => m_OnKillFeedChanged += action;
        public void AddOnPlacementGiven(Action<byte, byte> action) => m_OnPlacementGiven += action;
        public void AddOnKillEvent(Action<string, int> action) => m_OnKillEvent += action;
    }
}
