/*
 * Turns the local player's keys into movement flags and shots each frame, while a player without
 * control skips the keys and is driven by the network methods. Fire spends one of the held gun's
 * bullets and builds a ShootDirectionWrapper; a local shot waits in m_Shot until DidShoot takes
 * it. NetworkShoot sets IsHoldingFire, and Update then keeps firing for a remote player each frame
 * while it stays on.
 */
using TABG;
using TABG.Weapons.Firemodes;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public bool isWalkingForward, isWalkingBackward, isStrafing, isSpringting, isCrouching, isProne;
    public bool IsGMode, DidJump, IsADS, IsHoldingFire;
    public Vector3 inputMovementDirection;

    private HasControl m_HasControl;
    private WeaponHandler m_WeaponHandler;
    private ShootDirectionWrapper m_Shot;

    void Awake()
    {
        m_HasControl = GetComponent<HasControl>();
        m_WeaponHandler = GetComponent<WeaponHandler>();
    }

    void Update()
    {
        if (!m_HasControl.hasControl)
        {
            // A remote full-auto shot repeats every frame until FullAutoStop clears IsHoldingFire;
            // its return value isn't kept.
            if (IsHoldingFire)
                Fire(null);
            return;
        }

        isWalkingForward = Input.GetKey(KeyCode.W);
        isWalkingBackward = Input.GetKey(KeyCode.S);
        isStrafing = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D);
        isSpringting = Input.GetKey(KeyCode.LeftShift);
        isCrouching = Input.GetKey(KeyCode.LeftControl);
        isProne = Input.GetKey(KeyCode.Z);
        IsGMode = Input.GetKey(KeyCode.G);
        DidJump = Input.GetKeyDown(KeyCode.Space);
        IsADS = Input.GetKey(KeyCode.Mouse1);
        IsHoldingFire = Input.GetKey(KeyCode.Mouse0);
        inputMovementDirection = new Vector3(Axis(KeyCode.D, KeyCode.A), 0, Axis(KeyCode.W, KeyCode.S));

        var weapon = m_WeaponHandler.rightWeapon;
        // Mode 2 fires every frame while held; other modes fire once per press.
        var fullAuto = weapon && weapon.gun && weapon.gun.currentFireMode == 2;
        if (Input.GetKeyDown(KeyCode.Mouse0) || (IsHoldingFire && fullAuto))
        {
            var shot = Fire(null);
            // An empty gun returns null, leaving any earlier shot still waiting.
            if (shot != null)
                m_Shot = shot;
        }
    }

    public static float Axis(KeyCode positive, KeyCode negative)
    {
        // Both keys held give 0; W alone gives 1 and S alone -1.
        return (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);
    }

    // The shot that went off since the last call, or null
    public ShootDirectionWrapper DidShoot()
    {
        // Reading clears the shot, so each shot is handed out once.
        var shot = m_Shot;
        m_Shot = null;
        return shot;
    }

    // A gun's shot uses a bullet; without a gun the player hits
    private ShootDirectionWrapper Fire(ShootDirectionWrapper shot)
    {
        var weapon = m_WeaponHandler.rightWeapon;
        // With no gun this is a melee shot, and no bullet is used.
        if (!weapon || !weapon.gun)
            return new ShootDirectionWrapper { WeaponType = WeaponType.Melee };

        var gun = weapon.gun;
        if (gun.bullets <= 0)
            return null;
        gun.bullets--;
        // A network shot keeps its sent position and direction; a local one takes the gun's
        // transform.
        return shot ?? new ShootDirectionWrapper
        {
            WeaponType = WeaponType.Gun,
            HasDirection = true,
            Position = gun.transform.position,
            Direction = gun.transform.rotation
        };
    }

    public void SetMovementFlags(bool forward, bool backward, bool strafe, bool sprint, bool crouch, bool prone, bool gMode)
    {
        isWalkingForward = forward;
        isWalkingBackward = backward;
        isStrafing = strafe;
        isSpringting = sprint;
        isCrouching = crouch;
        isProne = prone;
        IsGMode = gMode;
    }

    public void ChangeMovementVector(Vector3 direction)
    {
        inputMovementDirection = direction;
    }

    public void ChangeADSState(bool ads)
    {
        IsADS = ads;
    }

    public void NetworkShoot(FiringMode mode, ShootDirectionWrapper wrap)
    {
        // FullAutoStop only ends holding; no shot is fired.
        if ((mode & FiringMode.FullAutoStop) != 0)
        {
            IsHoldingFire = false;
            return;
        }
        IsHoldingFire = (mode & FiringMode.FullAutoStart) != 0;
        Fire(wrap.HasDirection ? wrap : null);
    }

    public void NetworkJump()
    {
        DidJump = true;
    }
}
