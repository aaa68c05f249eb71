/*
 * Connects one player's character rig to the network handler. The instance with control samples
 * its hip position, look angles, movement flags, car input and shots on a fixed timer and sends
 * them through PhotonServerHandler. Instances without control read the last state stored in their
 * TABGPlayerClient and ease all their rigidbodies toward it each frame, jumping the whole body in
 * LateUpdate when the gap grows too large. The public methods either apply incoming events
 * (damage, healing, revives, weapons, gear, seats, effects) to local components, or pass local
 * requests to the manager, most of them only when this instance has control. Awake caches
 * components and hooks listeners, and nothing per-frame runs until GetControl, or the m_SIMULATE
 * path in Start, sets m_inited.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Landfall.Network;
using UnityEngine;
using UnityEngine.PostProcessing;
using FMODUnity;
using TABG;
using TABG.Skydiving;
using TABG.VFX;
using TABG.Weapons.Firemodes;

namespace Landfall.Network
{
    /// <summary>
    /// m_HasControl picks the mode every frame: send in TickSendCounter or receive in
    /// ApplyRemoteUpdates and LateUpdate. m_inited gates both modes. It becomes true in GetControl,
    /// Start or GetRevived, and false again when OnDamaged finds the player dead.
    /// </summary>
    public class NetworkPlayer : MonoBehaviour
    {
        /// <summary>
        /// When set, Start takes the player from SimulateMovementController.LocalPlayer and runs
        /// this instance as a receiver without a manager. Damage is then routed to
        /// OnSimulatedDamaged instead of OnDamaged.
        /// </summary>
        [SerializeField]
        private bool m_SIMULATE;

        /// <summary>
        /// Seconds between sends, set in Awake as 1 / MSG_PER_SECOND, so 1 / 20 = 0.05 s.
        /// </summary>
        private float m_SendRate;
        /// <summary>
        /// Bit position of the G-mode flag in the movement byte, used both when packing in
        /// SendUpdate and when unpacking in ApplyRemoteUpdates so both ends agree.
        /// </summary>
        private const byte IS_G_MODE_BIT = 6;
        /// <summary>
        /// Collects frame time and is cleared only by ResetCounter after a send. If SendUpdate
        /// returns early because the player is dead, the value keeps growing and the send check
        /// passes on every frame.
        /// </summary>
        private float m_Counter;
        private Vector3 m_Position;
        /// <summary>
        /// The hip position is the position that gets sent and compared. m_Yrot supplies the pitch
        /// (euler x) and m_Xrot supplies the yaw (euler y) of the sent look vector.
        /// </summary>
        private Transform m_Hip, m_Yrot, m_Xrot;
        /// <summary>
        /// Scratch transform that turns received euler angles into a rotation, which m_Xrot is then
        /// lerped toward.
        /// </summary>
        private Transform m_SpectateHaxRotator;

        private readonly int MSG_PER_SECOND = 20;

        /// <summary>
        /// The lerp speeds are set again on every remote frame, from the skydiving flag, just
        /// before they are used.
        /// </summary>
        private float m_LerpSpeedY;
        private float m_LerpSpeedXZ;

        /// <summary>
        /// Assigned only in GetControl. Every method that calls the manager therefore needs
        /// GetControl to have run first.
        /// </summary>
        private PhotonServerHandler m_NetworkManager;
        private TABGPlayerClient m_Player;
        /// <summary>
        /// Copied from the client's PlayerIndex in GetControl. It identifies this player in effect,
        /// damage and throw calls.
        /// </summary>
        private byte m_Index;
        private HasControl m_ControlObject;
        private InteractionHandler m_PickupHandler;
        private InputHandler m_InputHandler;
        private PlayerDeath m_PlayerDeath;
        private Resurection m_Resurection;
        private TABGChat m_ChatHandler;
        private InteractionHandler m_InteractionHandler;
        private WeaponHandler m_Weaponhandler;
        private CharacterGearHandler m_GearHandler;
        private Healing m_Healing;
        private Standing m_Standing;
        /// <summary>
        /// Filled once by InitRigidbodies. An entry's position in the array is the byte index that
        /// Addforce receives.
        /// </summary>
        private Rigidbody[] m_Rigidbodies;
        private Transform m_Camera;
        private Sitting m_Sitting;
        /// <summary>
        /// Car and seat state is set by Sit. It decides whether SendUpdate sends car data and
        /// whether remote updates skip position syncing.
        /// </summary>
        private Car m_CurrentCar;
        private Seat m_CurrentSeat;
        private bool m_IsDriving;
        private bool m_IsInsideCar;

        private bool m_inited;
        private bool m_HasControl;
        private bool m_IsSkydiving;

        /// <summary>
        /// Switched by HaltNetwork and OpenNetwork. While false, the counter still runs but nothing
        /// is sent.
        /// </summary>
        private bool m_SendPackages = true;
        /// <summary>
        /// True only between StartSpectating and StopSpectating. Remote ADS state is applied only
        /// while it is set.
        /// </summary>
        private bool m_IsSpectatingThis;
        /// <summary>
        /// Set by StartRegHealth. Cleared by OnDamaged, WasDamaged, or once health reaches 100 in
        /// Update.
        /// </summary>
        private bool m_ReggingHealth;
        /// <summary>
        /// Full-auto tracking: set when FullAutoStart is sent, together with the gun and its ammo
        /// at that moment, so HandleShooting can report the rounds spent when fire is released.
        /// </summary>
        private bool m_IsCurrentlyFullAuto;

        private int m_AmmoWhenStartedFullAuto;
        private Gun m_FullAutoGun;
        [SerializeField]
        private int m_chunkX;
        [SerializeField]
        private int m_chunkY;

        [SerializeField] private float m_positionCheckTime = 0.5f;

        public NetworkPlayer()
        {
        }

        /// <summary>
        /// Network index of this player, valid after GetControl.
        /// </summary>
        public byte Index
        {
            get { return m_Index; }
        }

        // Use this for initialization
        void Awake()
        {
            // InitReferences must run before InitListeners, because the listeners are registered
            // on the weapon and gear handlers that it caches.
            m_SendRate = 1.0f / MSG_PER_SECOND;
            InitReferences();
            InitListeners();
        }

        void Start()
        {
            // Simulate path: control is turned off and updates start at once with no manager. The
            // client comes from the simulator rather than from GetControl.
            if (m_SIMULATE)
            {
                m_Player = SimulateMovementController.LocalPlayer;
                GetComponent<HasControl>().ChangeControl(false);
                m_inited = true;
                m_HasControl = false;
                m_PlayerDeath.AddOnDamageEvent(OnSimulatedDamaged);
            }
        }

        /// <summary>
        /// Caches child transforms and components on this object. m_PickupHandler and
        /// m_InteractionHandler both hold the same InteractionHandler. The camera lookup includes
        /// inactive objects, so a disabled camera is still found.
        /// </summary>
        private void InitReferences()
        {
            m_Hip = GetComponentInChildren<Hip>().transform;
            m_Yrot = transform.GetComponentInChildren<MouseYLook>().transform;
            m_Xrot = transform.GetComponentInChildren<RotateByMouseInput>().transform;
            m_Camera = GetComponentInChildren(typeof(PlayerCamera), true).transform;
            m_SpectateHaxRotator = transform.FindChildRecursively("SpectateHaxRotator");
            m_PickupHandler = GetComponent(typeof (InteractionHandler)) as InteractionHandler;
            m_InputHandler = GetComponent(typeof (InputHandler)) as InputHandler;
            m_PlayerDeath = GetComponent(typeof (PlayerDeath)) as PlayerDeath;
            m_Sitting = GetComponent(typeof (Sitting)) as Sitting;
            m_Resurection = GetComponent(typeof (Resurection)) as Resurection;
            m_ChatHandler = GetComponent(typeof (TABGChat)) as TABGChat;
            m_InteractionHandler = GetComponent(typeof (InteractionHandler)) as InteractionHandler;
            m_Weaponhandler = GetComponent(typeof (WeaponHandler)) as WeaponHandler;
            m_GearHandler = GetComponent(typeof (CharacterGearHandler)) as CharacterGearHandler;
            m_Healing = GetComponent(typeof (Healing)) as Healing;
            m_Standing = GetComponent(typeof (Standing)) as Standing;
            m_ControlObject = GetComponent(typeof (HasControl)) as HasControl;

            InitRigidbodies();
        }

        /// <summary>
        /// Called only for instances without control. It turns off the IgnoreLocalAxis found under
        /// the yaw transform, searching inactive children too.
        /// </summary>
        private void DisableUnwantedThings()
        {
            var component = m_Xrot.GetComponentInChildren<IgnoreLocalAxis>(true);
            if (component)
                component.enabled = false;
        }


        /// <summary>
        /// Gives each child rigidbody its array position through RigidBodyIndex and stores it at
        /// the same slot. A byte index received by Addforce then resolves to the same body this
        /// method numbered.
        /// </summary>
        private void InitRigidbodies()
        {
            var rigidbodies = GetComponentsInChildren<Rigidbody>();
            int count = rigidbodies.Length;
            m_Rigidbodies = new Rigidbody[count];
            Rigidbody rig;
            for (byte i = 0; i < count; i++)
            {
                rig = rigidbodies[i];
                rig.gameObject.FetchComponent<RigidBodyIndex>().Init(i);
                m_Rigidbodies[i] = rig;
            }
        }

        private void InitListeners()
        {
            m_Weaponhandler.AddOnChangedWeaponAction(OnWeaponChanged);
            m_GearHandler.AddOnAttachedGearAction(OnChangedGear);
        }

        /// <summary>
        /// Network entry point that activates the instance. m_Player must be set before m_Index is
        /// read from it. The damage hook is added whether or not this instance has control. Without
        /// control, local-only parts and visual control are switched off.
        /// </summary>
        public void GetControl(PhotonServerHandler manager, bool control, TABGPlayerClient player)
        {
            m_Player = player;
            m_Index = m_Player.PlayerIndex;
            m_ControlObject.ChangeControl(control);
            m_NetworkManager = manager;

            m_inited = true;
            m_HasControl = control;
            m_PlayerDeath.AddOnDamageEvent(OnDamaged);
            GetComponent<Player>().Initialize(control);
            if (!control)
            {
                DisableUnwantedThings();
                m_ControlObject.ChangeVisualControl (false);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (!m_inited)
                return;
            // The controlling instance only sends. Every other instance only applies received
            // state.
            if (m_HasControl)
            {
                TickSendCounter();
            }
            else
            {
                ApplyRemoteUpdates();
            }

            // Health regeneration at 2.5 points per second. At 60 fps, deltaTime is about 0.0167,
            // which adds about 0.042 per frame, so going from 90 to 100 takes 4 seconds. The new
            // value is written both to the client record and to PlayerDeath.
            if (m_ReggingHealth)
            {
                var health = m_Player.Health;
                // Once health is at or above 100, regeneration stops and the frame ends without
                // writing health.
                if (health >= 100)
                {
                    health = 100;
                    m_ReggingHealth = false;
                    return;
                }

                health += 2.5f*Time.deltaTime;
                
                
                m_Player.UpdateHealth(health);
                m_PlayerDeath.AssignNewHealth(health);
            }
        }

        /// <summary>
        /// Only Taser effects are sent, as WeaponEffect.Tase with the multiplier. Any other
        /// PlayerEffect does nothing.
        /// </summary>
        public void DoEffect(PlayerEffect effect, float multiplier)
        {
            WeaponEffect e;
            var tase = effect is Taser;
            if (tase)
            {
                e = WeaponEffect.Tase;
                m_NetworkManager.ClientDoEffect(m_Index, e, multiplier);
            }
        }

        public void ShowChatMessage(string message)
        {
            m_ChatHandler.NetworkShowChatMessage(message);
        }

        public void UpdateFireState(FiringMode mode, ShootDirectionWrapper wrap)
        {
            m_InputHandler.NetworkShoot(mode, wrap);
        }

        /// <summary>
        /// Hooked for every instance in GetControl. It reports the new health for this index, then
        /// stops regeneration. At zero or below, if the player is not already down, Kill(false)
        /// decides the outcome: dead stops per-frame updates, and down marks the client downed and
        /// shows a message. byte.MaxValue for the attacker means no specific attacker, and the
        /// local player then sees the self-down text.
        /// </summary>
        private void OnDamaged(Vector3 dir, ForceWrapper forceWrap, byte specificAttacker = byte.MaxValue)
        {
            var health = m_PlayerDeath.health;
            m_NetworkManager.DamageEntity(m_Index, health, dir, forceWrap, specificAttacker);
            m_ReggingHealth = false;
            if (health <= 0 && !m_PlayerDeath.isDown)
            {
                m_PlayerDeath.Kill(false);

                if (m_PlayerDeath.dead)
                {
                    m_inited = false;
                }
                else if (m_PlayerDeath.isDown)
                {
                    m_Player.Down();


                    if (m_HasControl)
                    {
                        if (specificAttacker != byte.MaxValue)
                        {
                            var damager = m_NetworkManager.GetPlayer(specificAttacker);

                            m_NetworkManager.ShowDownEvent("YOU WERE DOWNED BY " + damager.PlayerName);
                        }
                        else
                            m_NetworkManager.ShowDownEvent("YOU DOWNED: YOURSELF!");
                    }
                    else
                        m_NetworkManager.ShowDownEvent("YOU DOWNED: " + m_Player.PlayerName);
                }
            }
        }

        private void OnSimulatedDamaged(Vector3 dir, ForceWrapper wrapper, byte specificAttacker)
        {
            var health = m_PlayerDeath.health;

            if (health <= 0)
                return;
            
        }
        
        /// <summary>
        /// Ignores updates older than 0.2 s, so a stalled player is not pulled toward stale data.
        /// Rotation is always synced. Position is synced only outside cars.
        /// </summary>
        private void ApplyRemoteUpdates()
        {
            if (m_Player.TimeSinceLastPackage() > 0.2f)
            {
                return;
            }

            var rots = m_Player.PlayerRotation;

            m_SpectateHaxRotator.eulerAngles = new Vector3(rots.x, rots.y, 0);

            // Lerp factor deltaTime * 4. At 50 fps that is 0.08, so the view closes 8% of the
            // remaining angle each frame.
            m_Xrot.rotation = Quaternion.Lerp(m_Xrot.rotation, m_SpectateHaxRotator.rotation, Time.deltaTime*4f);

            // In a car, the body moves with the car, so only the look rotation is applied.
            if (m_IsInsideCar) return;

            if (m_IsSkydiving)
            {
                m_LerpSpeedY = 1f;
                m_LerpSpeedXZ = 1f;
            }
            else
            {
                m_LerpSpeedY = 5f;
                m_LerpSpeedXZ = 10f;
            }

            // Horizontal and vertical are eased at different rates. On foot at deltaTime 0.02, XZ
            // uses 0.2 and Y uses 0.1, so a hip 1 m off on each axis moves 0.2 m sideways and 0.1
            // m vertically this frame. Skydiving uses 0.02 for both.
            var tmpA = Vector3.Lerp(m_Hip.position, m_Player.PlayerPosition, Time.deltaTime*m_LerpSpeedXZ);
            var tmpB = Vector3.Lerp(m_Hip.position, m_Player.PlayerPosition, Time.deltaTime*m_LerpSpeedY);

            var lerped = new Vector3(tmpA.x, tmpB.y, tmpA.z);

            var positionDiff = (lerped) - m_Hip.position;

            // The same offset is added to every rigidbody, so the ragdoll moves as one piece. This
            // is skipped only when simulating and the player is downed. The bodies are fetched
            // fresh each frame rather than taken from m_Rigidbodies.
            if (!m_SIMULATE || !m_PlayerDeath.isDown)
            {
                
                var rigidbodies = GetComponentsInChildren<Rigidbody>();

                for (int i = 0; i < rigidbodies.Length; i++)
                {
                    var rig = rigidbodies[i];

                    rig.MovePosition(rig.position + positionDiff);
                }
            }

            // Unpacks bits 0 to 6 in the same order SendUpdate packs them. Bit 7 (jump) is not
            // read here.
            var movementByte = m_Player.MovementType;
            var forward = movementByte.IsBitSet(0);
            var backward = movementByte.IsBitSet(1);
            var strafe = movementByte.IsBitSet(2);
            var sprint = movementByte.IsBitSet(3);
            var crouch = movementByte.IsBitSet(4);
            var prone = movementByte.IsBitSet(5);
            var g_mode = movementByte.IsBitSet(IS_G_MODE_BIT);


            m_InputHandler.SetMovementFlags(forward, backward, strafe, sprint, crouch, prone, g_mode);
            var movementDirection = m_Player.MovementDirection;
            m_InputHandler.ChangeMovementVector(movementDirection);

            if (m_IsSpectatingThis)
            {
                var ads = m_Player.IsADS;
                m_InputHandler.ChangeADSState(ads);
            }
        }

        /// <summary>
        /// Receiving side only. In a car, the body's hip position is written back into the client
        /// record, since the car moves the body. Otherwise a hip that has drifted beyond 50 m while
        /// skydiving, or 5 m on foot, is moved the full distance at once. For example, a 6 m gap on
        /// the ground is closed in a single frame.
        /// </summary>
        void LateUpdate()
        {
            if (!m_inited) return;
            if (!m_HasControl)
            {
                if (m_IsInsideCar)
                {
                    m_Player.UpdatePosition(m_Hip.position);

                    return;
                }

                if (m_Player.TimeSinceLastPackage() > 0.2f)
                {
                    return;
                }

                if (Vector3.Distance(m_Hip.position, m_Player.PlayerPosition) > (m_IsSkydiving ? 50f : 5f))
                {
                    var diff = (m_Player.PlayerPosition) - m_Hip.position;

                    var rigidbodies = GetComponentsInChildren<Rigidbody>();
                    for (int i = 0; i < rigidbodies.Length; i++)
                    {
                        var rig = rigidbodies[i];

                        rig.MovePosition(rig.position + diff);
                    }
                }
            }
        }

        /// <summary>
        /// The request methods below send only from the controlling instance and are ignored
        /// elsewhere.
        /// </summary>
        public void RequestThrow(int index, int count, Vector3 pos, Vector3 rot)
        {
            if (!m_HasControl)
                return;
            m_NetworkManager.ClientRequestThrow(index, count, pos, rot);
        }

        public void RequestDrop(int index, int count, Vector3 pos)
        {
            if (!m_HasControl)
                return;
            m_NetworkManager.ClientRequestDrop(index, count, pos);
        }

        public void RequestPickUp(Pickup gun, byte slot)
        {
            if (!m_HasControl)
                return;
            m_NetworkManager.ClientRequestPickUp(gun, slot);
        }

        public void SendEffect(WeaponEffect w)
        {
            if (!m_HasControl)
                return;
            m_NetworkManager.ClientDoEffect(m_Index, w);
        }

        public void PickupWeapon(Pickup gun, byte slot)
        {


            // The byte slot is cast straight to Pickup.EquipSlots. The true argument is passed on
            // as given.
            m_PickupHandler.PickUp(gun, true, (Pickup.EquipSlots) slot);
        }

        /// <summary>
        /// GetIn needs a seat and throws on null. Sitting in a seat that has an inputHandler makes
        /// this player the driver. GetOut clears all car state. Every action, including any other
        /// one, is then forwarded to Sitting.
        /// </summary>
        public void Sit(Seat s, SeatAction a, Vector3 carPosExtra, Quaternion carRotExtra)
        {
            if (a == SeatAction.GetIn)
            {
                if (s == null)
                {
                    throw new Exception("Player wants to sit in a null seat!");
                }

                m_IsInsideCar = true;
                m_CurrentSeat = s;
                m_CurrentCar = s.GetComponentInParent<Car>();
                m_IsDriving = s.inputHandler != null;
            }
            else if (a == SeatAction.GetOut)
            {
                m_CurrentCar = null;
                m_IsDriving = false;
                m_IsInsideCar = false;
                m_CurrentSeat = null;
            }

            m_Sitting.NetworkForceSit(s, a);
        }

        /// <summary>
        /// The car is captured before ResetCar, which lines up the car root with its main
        /// rigidbody. The root is then moved to the given pose, taking its children with it.
        /// </summary>
        private void AdjustCar(Vector3 carPos, Quaternion carRot)
        {
            var car = m_CurrentCar;
            ResetCar();

            car.transform.position = carPos;
            car.transform.rotation = carRot;
        }


        /// <summary>
        /// Children are detached while keeping their world pose, the root is moved onto mainRig's
        /// position and rotation, and the children are reattached with world pose kept. The root
        /// therefore jumps without moving anything visible.
        /// </summary>
        private void ResetCar()
        {
            var children = new Transform[m_CurrentCar.transform.childCount];

            // Get Children
            for (int i = 0; i < children.Length; i++)
            {
                children[i] = m_CurrentCar.transform.GetChild(i);
            }

            // Set parents to null
            for (int i = 0; i < children.Length; i++)
            {
                children[i].SetParent(null, true);
            }

            // REsotre parents
            m_CurrentCar.transform.position = m_CurrentCar.mainRig.position;
            m_CurrentCar.transform.rotation = m_CurrentCar.mainRig.rotation;

            for (int i = 0; i < children.Length; i++)
            {
                children[i].SetParent(m_CurrentCar.transform, true);
            }
        }

        private void TickSendCounter()
        {
            m_Counter += Time.deltaTime;
            // Sends at most once per 0.05 s. Because the counter is not cleared while sending is
            // halted, the first frame after OpenNetwork sends at once.
            if (m_Counter >= m_SendRate && m_SendPackages)
            {
                SendUpdate();
            }
        }

        /// <summary>
        /// No state is sent for a dead player.
        /// </summary>
        private void SendUpdate()
        {
            if (m_PlayerDeath.dead)
                return;

            if (m_IsInsideCar)
            {
                // Only the driver sends the car's main rigidbody pose, its input direction, and
                // brake and handbrake flags built up as a bit set. Every occupant, driver
                // included, also sends look angles.
                if (m_IsDriving)
                {
                    var carPosition = m_CurrentCar.mainRig.position;
                    var carRotation = m_CurrentCar.mainRig.transform.rotation;
                    var inputDirection = m_CurrentSeat.inputHandler.inputDirection;
                    var inputSpace = m_CurrentSeat.inputHandler.space;
                    var inputH = m_CurrentSeat.inputHandler.pressedH;

                    var drivingByte = CarDrivingState.None;

                    if (inputSpace)
                        drivingByte |= CarDrivingState.Brakes;
                    if (inputH)
                        drivingByte |= CarDrivingState.Handbrake;

                    m_NetworkManager.SendCarUpdate(carPosition, carRotation, inputDirection, drivingByte);
                }

                var rot = new Vector2(m_Yrot.rotation.eulerAngles.x, m_Xrot.rotation.eulerAngles.y);

                m_NetworkManager.SendPassangerUpdate(rot);
                HandleShooting();

                ResetCounter();
            }
            else
            {
                var ads = m_InputHandler.IsADS;
                var inputDir = m_InputHandler.inputMovementDirection;

                // Packs one flag per bit: 0 forward, 1 backward, 2 strafe, 3 sprint, 4 crouch, 5
                // prone, 6 G-mode, 7 jump. For example, sprinting forward gives bits 0 and 3,
                // which is 9.
                byte movementByte = 0;
                if (m_InputHandler.isWalkingForward)
                    movementByte = movementByte.SetBit(0);
                if (m_InputHandler.isWalkingBackward)
                    movementByte = movementByte.SetBit(1);
                if (m_InputHandler.isStrafing)
                    movementByte = movementByte.SetBit(2);
                if (m_InputHandler.isSpringting)
                    movementByte = movementByte.SetBit(3);
                if (m_InputHandler.isCrouching)
                    movementByte = movementByte.SetBit(4);
                if (m_InputHandler.isProne)
                    movementByte = movementByte.SetBit(5);
                if (m_InputHandler.IsGMode)
                    movementByte = movementByte.SetBit(IS_G_MODE_BIT);
                if (m_InputHandler.DidJump)
                    movementByte = movementByte.SetBit(7);

                var rot = new Vector2(m_Yrot.rotation.eulerAngles.x, m_Xrot.rotation.eulerAngles.y);

                m_NetworkManager.SendPlayerUpdate(m_Hip.position, rot, inputDir, movementByte, ads);

                HandleShooting();

                ResetCounter();
            }
        }


        /// <summary>
        /// DidShoot returns null when there was no shot this frame. With no right-hand weapon, a
        /// shot is sent as plain Semi.
        /// </summary>
        private void HandleShooting()
        {
            var shot = m_InputHandler.DidShoot();
            if (shot != null)
            {
                // Is the player shooting with a Gun?
                if (m_Weaponhandler.rightWeapon == null)
                {
                    m_NetworkManager.SendPlayerFireUpdate(FiringMode.Semi, null);
                }
                else if (shot.WeaponType == WeaponType.Gun)
                {
                    var gun = m_Weaponhandler.rightWeapon.gun;
                    var fireMode = gun.currentFireMode;
                    // Fire mode 0 sends Semi. When the shot has a direction, 28 bytes are added:
                    // seven 4-byte floats, position x, y, z then rotation x, y, z, w, and
                    // ShootWithDirection is added to the mode. Otherwise an empty array is sent.
                    if (fireMode == 0)
                    {
                        var bytes = new byte[0];
                        if (shot.HasDirection)
                        {
                            bytes = new byte[28];
                            using (var stream = new MemoryStream(bytes))
                            {
                                using (var writer = new BinaryWriter(stream))
                                {
                                    writer.Write(shot.Position.x);
                                    writer.Write(shot.Position.y);
                                    writer.Write(shot.Position.z);
                                    writer.Write(shot.Direction.x);
                                    writer.Write(shot.Direction.y);
                                    writer.Write(shot.Direction.z);
                                    writer.Write(shot.Direction.w);
                                }
                            }
                        }

                        var mode = FiringMode.Semi;
                        if (shot.HasDirection)
                        {
                            mode |= FiringMode.ShootWithDirection;
                        }
                        
                        m_NetworkManager.SendPlayerFireUpdate(mode, bytes);

                    }
                    else if (fireMode == 1)
                    {
                        m_NetworkManager.SendPlayerFireUpdate(FiringMode.Burst, null);
                    }
                    else if (fireMode == 2)
                    {
                        // Full auto sends a single start message rather than one per shot. The
                        // ammo recorded is bullets + 1. For example, 29 bullets left after the
                        // first shot is recorded as 30.
                        if (!m_IsCurrentlyFullAuto)
                        {
                            m_NetworkManager.SendPlayerFireUpdate(FiringMode.FullAutoStart, null);
                            m_IsCurrentlyFullAuto = true;
                            m_AmmoWhenStartedFullAuto = m_Weaponhandler.rightWeapon.gun.bullets + 1;
                            m_FullAutoGun = gun;
                        }
                    }
                }
                else if (shot.WeaponType == WeaponType.Melee)
                {
                    m_NetworkManager.SendPlayerFireUpdate(FiringMode.Semi, null);
                }
            }
            else if (m_IsCurrentlyFullAuto)
            {
                // Once fire is released, the rounds spent are sent as a 4-byte int from
                // BitConverter. With 30 recorded and 20 left, that is 10.
                var shouldStopShooting = !m_InputHandler.IsHoldingFire;
                if (shouldStopShooting)
                {
                    var ammo = m_FullAutoGun.bullets;
                    var difference = m_AmmoWhenStartedFullAuto - ammo;

                    var bytes = BitConverter.GetBytes(difference);
                    m_NetworkManager.SendPlayerFireUpdate(FiringMode.FullAutoStop, bytes);
                    m_IsCurrentlyFullAuto = false;
                }
            }
        }


        private void ResetCounter()
        {
            m_Counter = 0;
        }

        /// <summary>
        /// Only the controlling instance sends its full list of gear indices when gear is attached.
        /// </summary>
        private void OnChangedGear()
        {
            // Send stuff
            if (!m_HasControl)
                return;
            var gear = m_GearHandler.GetAllGearIndices();
            m_NetworkManager.ClientChangeGear(gear);
        }

        /// <summary>
        /// Unlike the other requests, this is sent without checking control.
        /// </summary>
        public void RequestHeal(int healItemIndex)
        {
            m_NetworkManager.ClientRequestHeal(healItemIndex);
        }

        /// <summary>
        /// Reads from Player.localPlayer's inventory, not this object's, which is why only the
        /// controlling instance runs it. Empty slots are sent as -1.
        /// </summary>
        private void OnWeaponChanged(Pickup.EquipSlots equipSlot)
        {
            if (!m_HasControl) return;
            int firsti, secondi, thirdi;

            var primaryPickup = Player.localPlayer.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot01);
            var secondaryPickup =
                Player.localPlayer.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot02);
            var thirdPickup = Player.localPlayer.m_inventory.GetEquipmentInSlot(Pickup.EquipSlots.WeaponSlot03);

            firsti = primaryPickup == null ? -1 : primaryPickup.m_itemIndex;
            secondi = secondaryPickup == null ? -1 : secondaryPickup.m_itemIndex;
            thirdi = thirdPickup == null ? -1 : thirdPickup.m_itemIndex;


            byte slotFlag = (byte)equipSlot;

            // When dual wielding, slots 02 and 03 are reported together, and the throwable slot is
            // added when slot 02 changed.
            if (m_Weaponhandler.isDualWeilding)
            {
                var dualSlots = Pickup.EquipSlots.WeaponSlot02 | Pickup.EquipSlots.WeaponSlot03;
                if (equipSlot == Pickup.EquipSlots.WeaponSlot02)
                    dualSlots |= Pickup.EquipSlots.ThrowableSlot;
                slotFlag = (byte)dualSlots;
            }

            // Fetch Attachments
            int[] out_indices;
            // Builds six attachment indices, two per weapon slot in order 01, 02, 03, each pair
            // shaped by GetAttachmentsForNetworkSend.
            var primaryAttachments = Player.localPlayer.m_inventory.GetAllAttatchedSlots(Pickup.EquipSlots.WeaponSlot01,
                out out_indices);

            List<int> itemIndices = new List<int>();

            var att = GetAttachmentsForNetworkSend(out_indices, primaryAttachments);
            itemIndices.AddRange(att);

            primaryAttachments = Player.localPlayer.m_inventory.GetAllAttatchedSlots(Pickup.EquipSlots.WeaponSlot02,
                out out_indices);

            att = GetAttachmentsForNetworkSend(out_indices, primaryAttachments);
            itemIndices.AddRange(att);

            primaryAttachments = Player.localPlayer.m_inventory.GetAllAttatchedSlots(Pickup.EquipSlots.WeaponSlot03,
                out out_indices);

            att = GetAttachmentsForNetworkSend(out_indices, primaryAttachments);
            itemIndices.AddRange(att);

            // Handle local data
            switch (equipSlot)
            {
                case Pickup.EquipSlots.None:
                    break;
                case Pickup.EquipSlots.WeaponSlot01:
                    m_Player.ChangeWeaponType(firsti);
                    break;
                case Pickup.EquipSlots.WeaponSlot02:
                    m_Player.ChangeWeaponType(secondi);
                    break;
                case Pickup.EquipSlots.WeaponSlot03:
                    m_Player.ChangeWeaponType(thirdi);
                    break;
                
                case Pickup.EquipSlots.ThrowableSlot:
                    break;
                case Pickup.EquipSlots.HeadSlot:
                    break;
                case Pickup.EquipSlots.ArmorSlot:
                    break;
                case Pickup.EquipSlots.HolsterSlot:
                    break;
            }

            // Send Network data
            m_NetworkManager.ClientChangedWeapon(firsti, secondi, thirdi, slotFlag, itemIndices.ToArray());
        }

        /// <summary>
        /// Always returns two entries: barrel first, then the other attachment, with -1 for an
        /// empty one. No attachments gives [-1, -1]. A lone non-barrel attachment with index 12
        /// gives [-1, 12]. With two attachments where the first isn't a barrel, they are swapped.
        /// Only the first two are used, and slots is read at the same positions as attach.
        /// </summary>
        private List<int> GetAttachmentsForNetworkSend(int[] attach, Pickup.AttatchSlot[] slots)
        {
            List<int> inds = new List<int>(2);
            if (attach.Length <= 0)
            {
                inds.Add(-1);
                inds.Add(-1);
            }
            else if (attach.Length == 1)
            {
                if (slots[0] == Pickup.AttatchSlot.Barrel)
                {
                    inds.Add(attach[0]);
                    inds.Add(-1);
                }
                else
                {
                    inds.Add(-1);
                    inds.Add(attach[0]);
                }
            }
            else
            {
                if (slots[0] == Pickup.AttatchSlot.Barrel)
                {
                    inds.Add(attach[0]);
                    inds.Add(attach[1]);
                }
                else
                {
                    inds.Add(attach[1]);
                    inds.Add(attach[0]);
                }
            }
            return inds;
        }

        public void StartRegHealth()
        {
            m_ReggingHealth = true;
        }

        /// <summary>
        /// The controlling instance also runs its local healing response. Every instance then takes
        /// health from the client record.
        /// </summary>
        public void WasHealed()
        {
            if(m_HasControl)
                m_Healing.NetworkHealed();

            var health = m_Player.Health;
            m_PlayerDeath.AssignNewHealth(health);
        }

        /// <summary>
        /// Damage is old health minus new health, clamped so a rise counts as 0. From 80 to 65 that
        /// is 15, and from 50 to 70 it is 0. Health is assigned before DamagePlayer runs.
        /// </summary>
        public void WasDamaged(Vector3 dir = default(Vector3))
        {
            m_ReggingHealth = false;
            var health = m_Player.Health;

            var old = m_PlayerDeath.health;

            var damage = old - health;
            damage = Mathf.Clamp(damage, 0, damage); // No negative damage
            m_PlayerDeath.AssignNewHealth(health);

            m_PlayerDeath.DamagePlayer(damage, dir);

            // At zero, Kill(false) runs. If that newly downs the player, the client is marked down
            // and its stored health is set to 100.
            if (health <= 0)
            {
                var wasDowned = m_PlayerDeath.isDown;
                m_PlayerDeath.Kill(false);

                if (!wasDowned && m_PlayerDeath.isDown)
                {
                    m_Player.Down();
                    m_Player.UpdateHealth(100f);
                }
            }
        }

        /// <summary>
        /// The first argument to SetAliveState is the dead flag and the second the downed flag,
        /// matching the three cases. When both flags are set, nothing changes. Current health is
        /// kept in all cases.
        /// </summary>
        public void CorrectState(bool downed, bool dead)
        {
            if (downed && !dead)
            {
                m_PlayerDeath.SetAliveState(false, true, m_PlayerDeath.health);
            }
            else if (dead && !downed)
            {
                m_PlayerDeath.SetAliveState(true, false, m_PlayerDeath.health);
            }
            else if (!downed && !dead)
            {
                m_PlayerDeath.SetAliveState(false, false, m_PlayerDeath.health);
            }
        }

        /// <summary>
        /// Tase runs on any instance that has PhysicsEffects. Skydiving is applied only to
        /// instances without control, enabling Skydiving and launching upward. Every effect is
        /// logged.
        /// </summary>
        public void AddEffect(WeaponEffect w, float rangeMultiplier)
        {
            switch (w)
            {
                case WeaponEffect.Tase:
                    var phys = GetComponent<PhysicsEffects>();
                    if (phys)
                    {
                        phys.Tase(rangeMultiplier);
                    }
                    break;
                case WeaponEffect.Skydiving:
                    if (m_HasControl)
                        return;
                    var skydiving = GetComponent<Skydiving>();
                    if (skydiving)
                    {
                        skydiving.enabled = true;
                        skydiving.Launch(Vector3.up);
                    }
                    break;
            }
            Debug.Log($"Adding PLayer Effect: {w.ToString()} To PLayer: {m_Index}");
        }

        public void RequestSeat(Seat seat, SeatAction action)
        {
            if (m_HasControl)
            {
                m_NetworkManager.ClientRequestSeat(seat, action);
            }
        }

        /// <summary>
        /// Kills the player, drops control and disables this component, which also stops Update and
        /// LateUpdate.
        /// </summary>
        public void StripForRespawn()
        {
            m_PlayerDeath.Kill(true);
            GetComponent<HasControl>().ChangeControl(false);
            this.enabled = false;
        }

        /// <summary>
        /// The start health byte becomes a float, and the revived player's hip is passed to the
        /// local revive logic.
        /// </summary>
        public void StartReviving(TABGPlayerClient revivedPlayer, byte startHealth)
        {
            var health = (float) startHealth;
            var hip = revivedPlayer.PlayerHip;
            m_Resurection.NetworkStartRessing(hip, health);
        }

        public void FinishedReviving(TABGPlayerClient revivedPlayer)
        {
            var reviver = revivedPlayer.PlayerObject;

            m_Resurection.NetworkFinishedRessing(reviver);
        }

        /// <summary>
        /// Brings the player back and turns per-frame updates on again, undoing the stop made in
        /// OnDamaged on death.
        /// </summary>
        public void GetRevived()
        {
            m_PlayerDeath.Ressurect();
            m_inited = true;
        }

        /// <summary>
        /// Downs, then kills. On instances without control, this component is also removed.
        /// </summary>
        public void Die()
        {
            m_PlayerDeath.GetDowned();
            m_PlayerDeath.Kill(true);

            if (!m_HasControl)
                Destroy(this);
        }

        /// <summary>
        /// Allowed only on the controlling instance. The manager is told and a local death runs
        /// only if the client isn't already dead. The closing log runs in both cases.
        /// </summary>
        public void DieLocal()
        {
            if (!m_HasControl)
            {
                Debug.LogError("Calling DieLocal on remoteplayer, not allowed..");
                return;
            }

            if (!m_Player.IsDead)
            {
                m_NetworkManager.KillLocalPlayer();
                m_PlayerDeath.GetDowned();
                m_PlayerDeath.Kill(true);
            }

            Debug.Log("Calling Die Local!");
        }

        public void ChangeGear(int[] gear)
        {
            m_GearHandler.AttachGear(gear);
        }

        /// <summary>
        /// Returns the Pickup produced by the interaction handler, tagged with this player's index
        /// and transform.
        /// </summary>
        public Pickup ThrowItem(int itemIdentifier, int newIndex, int quantity, Vector3 pos, Vector3 rot)
        {
            return m_InteractionHandler.NetworkThrow(itemIdentifier, newIndex, quantity, pos, rot, m_Index,
                transform);
        }


        public void ThrowChatMessage(Vector3 pos, Vector2 rot, string text)
        {
            m_ChatHandler.ThrowNetworkMessage(pos, rot, text);
        }

        ///changed by inividual slotflag
        public void ChangeWeapons(int first, int second, int third, byte slotFlag, int[] attach)
        {
            // 0 uint slotflag where 1 = WeaponSlot1, 2 = WeaponSlot2, 4 = WeaponSlot3, 8 = ThrowableSlot, 16 = HeadSlot, 32 = ArmorSlot, 64 = holster
            switch ((Pickup.EquipSlots)slotFlag)
            {
                case Pickup.EquipSlots.None:
                    break;
                case Pickup.EquipSlots.WeaponSlot01:
                    m_Player.ChangeWeaponType(first);
                    break;
                case Pickup.EquipSlots.WeaponSlot02:
                    m_Player.ChangeWeaponType(second);
                    break;
                case Pickup.EquipSlots.WeaponSlot03:
                    m_Player.ChangeWeaponType(third);
                    break;
                
                case Pickup.EquipSlots.ThrowableSlot:
                    break;
                case Pickup.EquipSlots.HeadSlot:
                    break;
                case Pickup.EquipSlots.ArmorSlot:
                    break;
                case Pickup.EquipSlots.HolsterSlot:
                    break;
            }

            m_Weaponhandler.NetworkChangeWeapons(first, second, third, slotFlag, attach);
        }

        public void HaltNetwork()
        {
            m_SendPackages = false;
        }

        public void OpenNetwork()
        {
            m_SendPackages = true;
        }

        public void StopBeingRevived()
        {
            m_Resurection.NetworkStopBeingRessed();
        }

        public void StartBeingRevived(byte health)
        {
            var nHealth = (float) health;
            m_Resurection.NetworkStartBeingRessed(nHealth);
        }

        /// <summary>
        /// byte.MaxValue means no body. The mode byte is cast to Unity's ForceMode. The standing
        /// force cap time is |force| / 500, clamped to 0 to 4 s, and can only be raised. For
        /// example, 1000 gives 2 s, and 3000 gives 6, which is clamped to 4.
        /// </summary>
        public void Addforce(byte rigIndex, Vector3 force, byte forceMode)
        {
            if (rigIndex == byte.MaxValue)
                return;

            var rig = m_Rigidbodies[rigIndex];

            rig.AddForce(force, (ForceMode) forceMode);

            var time = force.magnitude/500f;
            time = Mathf.Clamp(time, 0f, 4f);
            if (m_Standing.forceCapTime < time)
                m_Standing.forceCapTime = time;
        }

        public void NetworkJump()
        {
            m_InputHandler.NetworkJump();
        }

        /// <summary>
        /// Counts team mates who are neither downed nor dead. An empty array returns 0.
        /// </summary>
        public int GetVeryAliveTeamMateCount()
        {
            var teamMates = m_NetworkManager.GetTeamMates();

            if (teamMates.Length == 0)
                return 0;

            int veryAliveTeamMates = 0;
            for (int i = 0; i < teamMates.Length; i++)
            {
                if (!teamMates[i].IsDowned && !teamMates[i].IsDead)
                {
                    veryAliveTeamMates++;
                }
            }
            return veryAliveTeamMates;
        }

        public void SendSkydivingLand(Vector3 pos)
        {
            m_NetworkManager.ClientSkydivingLand(pos);
        }

        /// <summary>
        /// The skydiving flag switches the remote lerp speeds and the snap distance, 50 m instead
        /// of 5 m.
        /// </summary>
        public void StartSkydiving()
        {
            m_IsSkydiving = true;
        }

        public void StopSkydiving()
        {
            m_IsSkydiving = false;
        }

        /// <summary>
        /// Removes the Player component, PlayerDeath and this component. Unity runs these Destroy
        /// calls at the end of the frame.
        /// </summary>
        public void LoseControl()
        {
            Debug.Log("Losing control of local player");
            m_ControlObject.ChangeVisualControl(false);
            m_ControlObject.ChangeControl(false);
            var player = GetComponent<Player>();
            if (player)
            {
                Destroy(player);
            }

            if (m_PlayerDeath)
            {
                Destroy(m_PlayerDeath);
            }
            Destroy(this);
        }

        /// <summary>
        /// Enables the camera and visual control, then enables post-processing and the FMOD
        /// listener found on the camera object itself, logging whichever is missing.
        /// </summary>
        public void StartSpectating()
        {
            EnableCamera();
            ChangeSpectatingControl(true);
            m_IsSpectatingThis = true;

            var post = m_Camera.GetComponent<PostProcessingBehaviour>();

            if (post)
            {
                Debug.Log("Starting to spectate: " + name + " Enabling Post: ", post);
                post.enabled = true;
            }
            else
            {
                Debug.Log("Could not find postprocessing on: " + name, this);
            }

            var studioL = m_Camera.GetComponent<StudioListener>();

            if (studioL)
            {
                Debug.Log("Starting to spectate: " + name + " Enabling Studiolistener: ", studioL);
                studioL.enabled = true;
            }
            else
            {
                Debug.Log("Could not find listener on: " + name, this);
            }
        }

        /// <summary>
        /// Clears the flag first, then disables the camera and visual control, then disables the
        /// post-processing and listener found among the children.
        /// </summary>
        public void StopSpectating()
        {
            m_IsSpectatingThis = false;
            DisableCamera();
            ChangeSpectatingControl(false);

            var post = GetComponentInChildren<PostProcessingBehaviour>();

            if (post)
            {
                post.enabled = false;
            }

            var studioL = GetComponentInChildren<StudioListener>();

            if (studioL)
            {
                studioL.enabled = false;
            }
        }

        /// <summary>
        /// Activates the camera object and also enables its Camera component. A missing camera is
        /// logged and skipped.
        /// </summary>
        private void EnableCamera()
        {
            if (m_Camera == null)
            {
                Debug.LogError("Trying to enable camera on player: " + m_Player.PlayerName +
                               " But camera object is null?");
                return;
            }
            m_Camera.gameObject.SetActive(true);
            m_Camera.GetComponent<Camera>().enabled = true;
        }

        private void DisableCamera()
        {
            if (m_Camera == null)
                return;
            m_Camera.gameObject.SetActive(false);
            m_Camera.GetComponent<Camera>().enabled = false;
        }

        private void ChangeSpectatingControl(bool control)
        {
            // Enable disable components which are not needed..
            m_ControlObject.ChangeVisualControl(control);
        }


        /// <summary>
        /// Reads the Downed and Transcendent flags from the client state as bit masks. Neither flag
        /// is cleared here, so each call acts again while it stays set.
        /// </summary>
        public void UpdatePlayerState()
        {
            
            var downed = (m_Player.PlayerState & PlayerState.Downed) == PlayerState.Downed;
            if (downed)
            {
                 var gains = GetComponent<Gains>();
                 gains.GetRipt();
            }
            var transcend = (m_Player.PlayerState & PlayerState.Transcendent) == PlayerState.Transcendent;
            if (transcend)
            {
                m_InteractionHandler.hasTranscended = true;
            }
        }

        /// <summary>
        /// Forwards to the manager without checking control.
        /// </summary>
        public void GetRiptDawg()
        {
            m_NetworkManager.RipShitUp();
        }

        public void TranscendBro()
        {
            m_NetworkManager.TranscendToGod();
        }
    }
}
