using UnityEngine;

/// <summary>
/// Springs the RectTransform's sizeDelta toward targetScale.
/// </summary>
public class PhysicsLerpToLocalScale : MonoBehaviour
{
    public float hitFriction = 0.5f; // Multiply with -1 and this value
    public float killVelocity = 0.1f; // Kill the velocity of the beam when hitting the target at a speed slower than this value
    public float spring = 10;
    public float drag = 0.8f;
    public OneShotSFX hitTargetSound;
    public bool hardTarget;
    public bool useFixedUpdate = true;
    public Vector2 targetScale;
    public bool unscaled;
    Vector2 velocity;
    Vector2 startScale;
    float startDistToTarget;
    RectTransform rectTransform;
    int soundPlays;


    void Awake()
    {
        rectTransform = transform as RectTransform;
    }
    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        startScale = rectTransform.sizeDelta;
        // Call Initialize again after changing targetScale, or the overshoot test uses a stale
        // distance.
        startDistToTarget = Vector2.Distance(startScale, targetScale);
    }

    /// <summary>
    /// The remaining offset is added to velocity, which is then damped. With drag 0.8, 80% of the
    /// velocity survives each step.
    /// </summary>
    void UpdateVelocity()
    {
        var a = targetScale - rectTransform.sizeDelta;
        velocity += a;
        velocity *= drag;
    }

    void FixedUpdate()
    {
        if (useFixedUpdate) UpdateVelocity();
    }

    public void AddForce(Vector2 force)
    {
        velocity += force;
    }

    Vector2 DeltaPos()
    {
        // The frame time is capped at 0.05 s. With spring 10, one frame moves the size by at most
        // half of the velocity.
        return velocity * spring * Mathf.Clamp(unscaled ? Time.unscaledDeltaTime : Time.deltaTime, 0, 0.05f);
    }

    void Update()
    {
        if (!useFixedUpdate) UpdateVelocity();

        var deltaPos = DeltaPos();
        rectTransform.sizeDelta += deltaPos;

        // An overshoot is detected as being farther from the start than the target is. The
        // velocity then reverses, scaled by hitFriction, and the size snaps to the target.
        if (hardTarget)
        {
            var currDist = Vector2.Distance(startScale, rectTransform.sizeDelta);

            // If traveled more than the distance, hit target
            if (currDist > startDistToTarget)
            {
                Debug.Log("SWITCH");
                velocity = -velocity * hitFriction;

                // If the velocity is very low, we kill it so we don't get a very smal bounce and return to the target
                if (velocity.magnitude < killVelocity) velocity = Vector2.zero;

                // Play sound
                if (soundPlays < 1 && hitTargetSound)
                {
                    hitTargetSound.Play();
                    soundPlays++;
                }

                // Snap to target
                rectTransform.sizeDelta = targetScale;
            }
        }
    }
}
