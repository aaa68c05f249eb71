/*
 * Drives the in-match HUD for networked games: it looks up its text components, registers
 * callbacks with the PhotonServerHandler for the current game mode, and rewrites the countdown,
 * alive or team standings, lives, spectator, kill and placement texts when those callbacks fire.
 * Awake picks the path. Outside a network match it only hides the mode-specific objects and
 * registers nothing. Inside one it runs InitReferences before InitActions, because InitActions
 * switches on the mode that InitReferences reads. Start then caches the local player's camera and
 * fills the initial texts, and UpdateWeaponUI rebuilds the ammo texts and slot icons from the
 * local player's inventory whenever it is called.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Landfall.Network {
    public class GameUIHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_CountdownObject = null;
        [SerializeField]
        private GameObject m_PlayersAliveObject = null;
        [SerializeField]
        private GameObject m_EndGameObject = null;
        [SerializeField]
        private GameObject m_KillObject = null;
        [SerializeField]
        private GameObject m_Dot = null;
        [SerializeField]
        private GameObject m_Weapons = null;
        [SerializeField]
        private GameObject m_UIWeapon = null;
        [SerializeField]
        private GameObject m_ConnectionProblemObject = null;
        [SerializeField]
        private GameObject m_SpectatorTextObject = null;
        [SerializeField]
        private GameObject m_RingProgressTextObject = null;
        [SerializeField]
        private GameObject m_BrawlUIObject = null;
        [SerializeField]
        private GameObject m_InGameHUD = null;

        [SerializeField]
        private TextMeshProUGUI m_KillsText;

        [SerializeField]
        private TextMeshProUGUI m_AmmoText;
        [SerializeField]
        private TextMeshProUGUI m_AmmoSeparator;
        [SerializeField]
        private TextMeshProUGUI m_MoreAmmoText;
        [SerializeField]
        private TextMeshProUGUI m_FireModeText;

        [SerializeField]
        private TextMeshProUGUI m_Weapon01AmmoText;
        [SerializeField]
        private TextMeshProUGUI m_Weapon01AmmoSeparator;
        [SerializeField]
        private TextMeshProUGUI m_Weapon01MoreAmmoText;
        [SerializeField]
        private TextMeshProUGUI m_Weapon02AmmoText;
        [SerializeField]
        private TextMeshProUGUI m_Weapon02AmmoSeparator;
        [SerializeField]
        private TextMeshProUGUI m_Weapon02MoreAmmoText;

        [SerializeField]
        private TextMeshProUGUI m_PromptText;
        [SerializeField]
        private TextMeshProUGUI m_LivesLeftText;
        [SerializeField]
        private TextMeshProUGUI m_TeamKillsText;

        private CameraMovement m_PlayerCameraMovement;

        /// <summary>
        /// Read once in InitReferences. The registered actions, the hidden objects and the initial
        /// texts all key off this copy, while ShowPlacement reads the handler's current value
        /// instead.
        /// </summary>
        private GameMode m_CurrentGameMode;

        /// <summary>
        /// Resolved in InitReferences, either from the serialized objects or by child name inside
        /// prefabs, so they stay unassigned when Awake takes the non-network path.
        /// </summary>
        private TextMeshProUGUI m_CountdownText,
                                m_PlayersAliveText,
                                m_EndQuoteText,
                                m_KilledPlayerText,
                                m_TotalKillsText,
                                m_PlacementText,
                                m_SpectatorText;

        private KillFeedUI m_KillFeed;

        /// <summary>
        /// Public, but InitReferences overwrites it with the scene's PhotonServerHandler, so any
        /// Inspector value is replaced in a network match.
        /// </summary>
        public PhotonServerHandler m_ServerHandler;

        private void Awake()
        {
            if(!PhotonServerConnector.IsNetworkMatch)
            {
                // The mode has not been read yet on this path, so force hides both the team-only
                // objects and the ring progress text whatever m_CurrentGameMode holds.
                DisableUnwantedObjects(true);
                return;
            }
            // References must come first: InitActions needs m_ServerHandler, m_CurrentGameMode and
            // m_KillFeed to be set.
            InitReferences();
            InitActions();
        }

        private void Start()
        {
            // Start runs after every Awake, and this relies on Player.localPlayer already existing
            // by then.
            m_PlayerCameraMovement = Player.localPlayer.gameObject.GetComponentInChildren<CameraMovement>();
            InitTexts();
            // Without force, only the objects belonging to the mode not being played are hidden.
            DisableUnwantedObjects();
        }

        private void Update() {
            if(m_PlayerCameraMovement.ADS){
            }

            // Keeps m_Dot hidden: anything that activates it is undone on the next frame.
            if(m_Dot.activeSelf) {
                m_Dot.SetActive(false);
            }
        }

        private void InitReferences()
        {
            ClientGameHandler.AssignGameUIHandler(this);
            m_CountdownText = m_CountdownObject.GetComponent<TextMeshProUGUI>();
            m_PlayersAliveText = m_PlayersAliveObject.GetComponent<TextMeshProUGUI>();
            m_SpectatorText = m_SpectatorTextObject.GetComponent<TextMeshProUGUI>();
            
            // Fetch from tranforms inside Prefabs
            m_PlacementText = m_EndGameObject.transform.Find("PlacementText").GetComponent<TextMeshProUGUI>();
            // transform.Find matches these exact child names, so a renamed child in the prefab
            // makes Find return null and the GetComponent call throw.
            m_KilledPlayerText = m_KillObject.transform.Find("PlayerName").GetComponent<TextMeshProUGUI>();
            m_TotalKillsText = m_KillObject.transform.Find("TotalKills").GetComponent<TextMeshProUGUI>();
            // Looked up only because the Brawl branch of InitActions forwards kill feed events
            // straight to it.
            m_KillFeed = this.GetComponentInChildren<KillFeedUI>();

            m_ServerHandler = FindObjectOfType<PhotonServerHandler>();
            m_CurrentGameMode = m_ServerHandler.CurrentGameMode;
        }

        private void InitActions()
        {
            // BattleRoyale listens for alive-player counts, and Brawl listens for team updates,
            // team scores and kill feed entries. Any other mode gets only the shared registrations
            // below.
            switch (m_CurrentGameMode)
            {
                case GameMode.BattleRoyale:
                    m_ServerHandler.AddOnPlayersUpdatedAction(OnUpdatePlayersAlive);
                    break;

                case GameMode.Brawl:
                    m_ServerHandler.AddOnTeamsUpdatedAction(OnUpdateTeamsAlive);
                    m_ServerHandler.AddOnTeamScoresChanged(OnTeamScoresChanged);
                    m_ServerHandler.AddOnKillFeedChangedAction(m_KillFeed.AddFeedObject);
                    break;
            }
            // Placement, kill and spectator callbacks are registered for every mode.
            m_ServerHandler.AddOnPlacementGiven(ShowPlacement);
            m_ServerHandler.AddOnKillEvent(OnKill);
            
            m_ServerHandler.AddOnSpectatorChangedAction(OnSpectatorChanged);
        }

        private void DisableUnwantedObjects(bool force = false)
        {
            // The spectator label starts hidden in every case and only OnSpectatorChanged shows it
            // again.
            m_SpectatorTextObject.SetActive(false);
            if(m_CurrentGameMode == GameMode.BattleRoyale || force)
            {
                m_TeamKillsText.gameObject.SetActive(false);
                m_LivesLeftText.gameObject.SetActive(false);
                m_PromptText.gameObject.SetActive(false);
                m_BrawlUIObject.SetActive(false);
            }

            if (m_CurrentGameMode == GameMode.Brawl || force)
            {
                m_RingProgressTextObject.SetActive(false);
            }
        }

        private void InitTexts()
        {
            // Only Brawl gets starting texts. The team kills label is filled with the kill target
            // but left hidden.
            if(m_CurrentGameMode == GameMode.Brawl)
            {
                m_TeamKillsText.text = $"Kills: 0\\" + m_ServerHandler.GetTeamStandings().KillsToWin;
                m_TeamKillsText.gameObject.SetActive(false);
                m_PromptText.text = string.Empty;

                // int.MaxValue is the value that marks a team with unlimited lives, so the lives
                // label stays empty. A team with 3 lives shows "Lives Left: 3" instead.
                if(m_ServerHandler.GetLocalTeam().LivesLeft == int.MaxValue)
                {
                    m_LivesLeftText.text = string.Empty;
                    return;
                }
                m_LivesLeftText.text = $"Lives Left: {m_ServerHandler.GetLocalTeam().LivesLeft}";
                m_PromptText.text = string.Empty;
            }
        }

        public void OnWaitingForPlayers()
        {
            m_CountdownText.text = "WAITING FOR PLAYERS";
            // SetActive is called only when the countdown is not already visible in the hierarchy.
            if(!m_CountdownObject.activeInHierarchy)
            {
                m_CountdownObject.SetActive(true);
            }
        }

        public void OnCountdownTick(float tick)
        {
            // Mathf.Clamp turns a negative tick into 0, and the int cast truncates the rest. A
            // tick of 4.7 shows "GAME STARTS IN 4", and -0.5 shows "GAME STARTS IN 0".
            m_CountdownText.text = $"GAME STARTS IN {(int)Mathf.Clamp(tick, 0, tick)}";
            
            if(!m_CountdownObject.activeInHierarchy)
            {
                m_CountdownObject.SetActive(true);
            }
        }

        public void OnCountdownStop()
        {
            m_CountdownObject.SetActive(false);
        }

        public void OnCountdownStart(float tick)
        {
            // Unlike OnCountdownTick, this shows the countdown object unconditionally.
            m_CountdownText.text = $"GAME STARTS IN {(int)Mathf.Clamp(tick, 0, tick) }";
            m_CountdownObject.SetActive(true);
        }

        private void OnUpdatePlayersAlive()
        {
            int aliveCount = m_ServerHandler.GetPlayersAlive();
            m_PlayersAliveText.text = $"{aliveCount} ALIVE";
        }

        private void OnUpdateTeamsAlive()
        {
            // In Brawl the alive text is reused as the team standings board, so team updates
            // rebuild the standings.
            UpdateKillsForTeams();
        }

        private void OnSpectatorChanged()
        {
            TABGPlayerClient observedPlayer = m_ServerHandler.SpectatingPlayer;
            // A null spectated player clears and hides the label. Otherwise the name is shown
            // upper-cased.
            if(observedPlayer == null)
            {
                m_SpectatorText.text = string.Empty;
                m_SpectatorTextObject.SetActive(false);
                return;
            }

            string name = observedPlayer.PlayerName.ToUpper();
            m_SpectatorText.text = $"SPECTATING PLAYER: " + name;
            m_SpectatorTextObject.SetActive(true);
        }

        private void UpdateKillsForTeams()
        {
            TeamWrapper localTeam = m_ServerHandler.GetLocalTeam();
            TeamStandings standings = m_ServerHandler.GetTeamStandings();

            // Both labels are emptied before the board is rebuilt. On the team-update path the
            // lives label stays empty, and OnTeamScoresChanged refills it afterwards.
            m_PlayersAliveText.text = string.Empty;
            m_LivesLeftText.text = string.Empty;

            int localTeamPlacement;

            // This asks for at most three teams. localTeamPlacement comes back as the local team's
            // 1-based rank, which is compared against count below.
            List<TeamWrapper> list = standings.GetTopTeams(3, localTeam.TeamIndex, out localTeamPlacement);

            int count = 1;
            foreach(TeamWrapper wrap in list)
            {
                string info = $"#{count} : {wrap.Kills} Kills\n";
                // Put in color mixed substring
                if(count == localTeamPlacement)
                {
                    // The local team's row is wrapped in a TMP color tag to highlight it among the
                    // listed teams.
                    m_PlayersAliveText.text += $"<color=#FF7474C8>{info}</color>";
                } else
                {
                    m_PlayersAliveText.text += info;
                }
                count++;
            }


            // Outside the top teams add the player's team
            if(localTeamPlacement >= count)
            {
                // After the loop, count is one past the last listed rank. A placement at or above
                // it means the local team was not listed, so its row is appended. For example,
                // with three teams listed count is 4, and a local team ranked 6th adds "#6 : …".
                string info = $"#{localTeamPlacement} : {localTeam.Kills} Kills";
                m_PlayersAliveText.text += $"<color=#FF7474C8> {info} </color>";
            }
        }

        private void OnTeamScoresChanged()
        {
            // The team is read before UpdateKillsForTeams empties the lives label, and the label
            // is then rewritten only when lives are finite.
            TeamWrapper localTeam = m_ServerHandler.GetLocalTeam();
            UpdateKillsForTeams();
            
            if(localTeam.LivesLeft == int.MaxValue)
            {
                return;
            }

            m_LivesLeftText.text = $"Lives Left: {localTeam.LivesLeft}";
        }

        private void OnKill(string playerText, int totalKills)
        {
            // KillFeedback is fetched from the kill object on every kill, and the victim text and
            // count are handed to it.
            m_KillObject.GetComponent<KillFeedback>().AddRekt(playerText, totalKills);
            // The kills label uses the server handler's local player count, not the totalKills
            // argument.
            UpdateKillText();
        }

        public void HideHUD()
        {
            m_EndGameObject.SetActive(false);
            m_InGameHUD.SetActive(false);
        }

        public void ResetUI()
        {
            m_EndGameObject.SetActive(false);
            m_PlacementText.text = string.Empty;
            // Recomputes the alive count so the label is current after the reset.
            OnUpdatePlayersAlive();
        }

        private void UpdateKillText()
        {
            var kills = m_ServerHandler.LocalPlayer.NumberOfKills;

            m_KillsText.text = $"TOTAL KILLS: {kills}";

            YaBoyMileyCyrus.nextGun();

        }

        private void ShowPlacement(byte place, byte indexOfWinner = 255)
        {
            // In BattleRoyale only the winner sees the end-game object, and every other place gets
            // the death lockout screen.
            if(m_ServerHandler.CurrentGameMode == GameMode.BattleRoyale)
            {
                if (place == 1)
                {
                    m_EndGameObject.SetActive(true);
                    InventoryUI.instance.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Win, 5f);
                } else
                {
                    InventoryUI.instance.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Death, 5f);
                }
            }
            else if (m_ServerHandler.CurrentGameMode == GameMode.Brawl)
            {
                if(place == 1)
                {
                    InventoryUI.instance.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.Win, 5f);
                } else
                {
                    // Losers look up the winning team by indexOfWinner. If it is not found, only
                    // an error is logged and the defeat screen still plays.
                    TeamWrapper winningTeam = m_ServerHandler.GetPlayersInTeam(indexOfWinner);
                    if (winningTeam == null)
                    {
                        Debug.LogError("Cant find winning team, should not happen?");
                    } else
                    {
                        var teamName = winningTeam.TeamName;
                        // This writes into the first TextMeshProUGUI found on or under the
                        // end-game object.
                        m_EndGameObject.GetComponentInChildren<TextMeshProUGUI>().text = $"TEAM {teamName} WINS!";
                    }
                    

                    InventoryUI.instance.PlayLockoutScreen(UILockedOutScreen.LockedDoorMode.BrawlDefeat, 5f);
                }
                
                // In Brawl the end-game object is shown to winners and losers alike before the
                // handler is told the match ended.
                m_EndGameObject.SetActive(true);
                m_ServerHandler.BrawlEnded(indexOfWinner, 10f);
            }
            // Set for every mode, so place 3 shows "# 3".
            m_PlacementText.text = $"# {place}";
            
        }

        private void OnQuitClicked()
        {
            m_ServerHandler.Disconnect(false);
        }

        // Weapon UI updates
        public void UpdateWeaponUI()
        {
            // All ten ammo labels are blanked first, so an empty or non-gun slot leaves nothing
            // stale on screen.
            m_AmmoText.text = string.Empty;
            m_MoreAmmoText.text = string.Empty;
            m_FireModeText.text = string.Empty;
            m_AmmoSeparator.text = string.Empty;

            m_Weapon01AmmoText.text = string.Empty;
            m_Weapon01MoreAmmoText.text = string.Empty;
            m_Weapon01AmmoSeparator.text = string.Empty;

            m_Weapon02AmmoText.text = string.Empty;
            m_Weapon02MoreAmmoText.text = string.Empty;
            m_Weapon02AmmoSeparator.text = string.Empty;

            if(!Player.localPlayer.m_weaponHandler.isDualWeilding)
            {
                var equipSlot = Player.localPlayer.m_weaponHandler.CurrentWeapon;
                var EquipmentInSlot = Player.localPlayer.m_inventory.GetEquipmentInSlot(equipSlot);

                // Unity's object truthiness requires both the equipment and its Gun to exist
                // before any ammo is read.
                if(EquipmentInSlot && EquipmentInSlot.Gun)
                {
                    m_AmmoText.text = Player.localPlayer.m_inventory.GetWeaponAmmo(equipSlot).ToString();
                    // Reserve ammo is the count of inventory items whose item index matches the
                    // pickup on the gun's ammo type.
                    m_MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(EquipmentInSlot.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                    
                    // Fire modes 0, 1 and 2 map to labels, and any other value leaves the text
                    // empty.
                    switch(Player.localPlayer.m_inventory.GetWeaponFireMode(equipSlot))
                    {
                        case 0:
                            m_FireModeText.text = "SINGLE";
                            break;
                        case 1:
                            m_FireModeText.text = "BURST";
                            break;
                        case 2:
                            m_FireModeText.text = "FULL AUTO";
                            break;
                    }

                    m_AmmoSeparator.text = "|";
                }
            }
            else
            {
                var equipSlot = Player.localPlayer.m_weaponHandler.CurrentWeapon;
                var EquipmentInSlot = Player.localPlayer.m_inventory.GetEquipmentInSlot(equipSlot);

                if(EquipmentInSlot && EquipmentInSlot.Gun)
                {
                    // When dual wielding, the current slot's gun fills the Weapon02 labels and the
                    // fire mode, while the other hand fills the Weapon01 labels below.
                    m_Weapon02AmmoText.text = Player.localPlayer.m_inventory.GetWeaponAmmo(equipSlot).ToString();
                    m_Weapon02MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(EquipmentInSlot.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                    
                    m_Weapon02AmmoSeparator.text = "|";

                    switch(Player.localPlayer.m_inventory.GetWeaponFireMode(equipSlot))
                    {
                        case 0:
                            m_FireModeText.text = "SINGLE";
                            break;
                        case 1:
                            m_FireModeText.text = "BURST";
                            break;
                        case 2:
                            m_FireModeText.text = "FULL AUTO";
                            break;
                    }
                }

                // The other hand is slot 2 when slot 3 is current. Any other current slot, slot 1
                // included, picks slot 3.
                if (equipSlot == Pickup.EquipSlots.WeaponSlot03)
                {
                    equipSlot = Pickup.EquipSlots.WeaponSlot02;
                }
                else 
                {
                    equipSlot = Pickup.EquipSlots.WeaponSlot03;
                }

                EquipmentInSlot = Player.localPlayer.m_inventory.GetEquipmentInSlot(equipSlot);

                if(EquipmentInSlot && EquipmentInSlot.Gun)
                {
                    // The second weapon gets ammo and reserve labels but no fire mode.
                    m_Weapon01AmmoText.text = Player.localPlayer.m_inventory.GetWeaponAmmo(equipSlot).ToString();
                    m_Weapon01MoreAmmoText.text = Player.localPlayer.m_inventory.HowManyExistsInInventoryOfType(EquipmentInSlot.Gun.m_ammoType.GetComponent<Pickup>().m_itemIndex).ToString();
                    m_Weapon01AmmoSeparator.text = "|";
                }
            }
            
            // The container is cleared before the three spawns below add one icon each.
            m_Weapons.transform.Clear();

            SpawnWeaponIcon(Pickup.EquipSlots.WeaponSlot01);
            SpawnWeaponIcon(Pickup.EquipSlots.WeaponSlot02);
            SpawnWeaponIcon(Pickup.EquipSlots.WeaponSlot03);
        }

        private void SpawnWeaponIcon(Pickup.EquipSlots slot)
        {
            var EquipmentInSlot = Player.localPlayer.m_inventory.GetEquipmentInSlot(slot);

            bool boldText = false;


            // The current slot is bold, and while dual wielding slots 2 and 3 are both bold.
            if (slot == Player.localPlayer.m_weaponHandler.CurrentWeapon)
            {
                boldText = true;
            }
            else if (Player.localPlayer.m_weaponHandler.isDualWeilding)
            {
                if(slot == Pickup.EquipSlots.WeaponSlot02 || slot == Pickup.EquipSlots.WeaponSlot03)
                {
                    boldText = true;
                }
            }

            // An empty slot spawns no icon. Otherwise the icon image comes from the LootDatabase
            // entry for the equipment's item index.
            if (EquipmentInSlot)
            {
                GameObject GO = Instantiate(m_UIWeapon, m_Weapons.transform);
                UIWeapon uiWeapon = GO.GetComponent<UIWeapon>();

                uiWeapon.Setup(LootDatabase.Instance.GetDataEntry(EquipmentInSlot.m_itemIndex).weaponIcon, boldText);
            }
        }

        public void OnConnectionProblem()
        {
            // Shown while the connection has a problem and hidden again by
            // OnConnectionProblemSolved.
            m_ConnectionProblemObject.SetActive(true);
        }

        public void OnConnectionProblemSolved()
        {
            m_ConnectionProblemObject.SetActive(false);
        }
    }
}
