using UnityEngine;

/// <summary>
/// Wanders a RectTransform between random targets inside the bounds and exposes Velocity for the
/// animator.
/// </summary>
public class DogNPCWander : MonoBehaviour
{
    [Header("Movement")]
    public float moveSpeed = 220f;
    public float arriveDistance = 6f;

    /// <summary>
    /// Bounds are in anchoredPosition units. Each min must not exceed its max for the clamps to
    /// hold.
    /// </summary>
    [Header("Bounds (anchoredPosition)")]
    public float minX = -850f;
    public float maxX = 840f;
    public float minY = -420f;
    public float maxY = 12f;

    [Header("Behavior")]
    [Range(0f, 1f)] public float idleChance = 0.18f;  // 18% idle moment
    public Vector2 idleTimeRange = new Vector2(0.4f, 1.6f);
    public Vector2 moveTimeRange = new Vector2(0.8f, 2.6f);

    [Header("Wander Feel")]
    public float jitter = 30f;              // small randomness each new target
    public float directionHoldBias = 0.55f; // 0..1, higher = keeps going same direction more often

    public Vector2 Velocity { get; private set; }
    public bool IsMoving => Velocity.sqrMagnitude > 0.0005f;

    private RectTransform rt;
    private Vector2 target;
    private float decisionTimer;
    private Vector2 lastDir = Vector2.right;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    void Start()
    {
        PickNewDecision();
    }

    public void ApplyProfile(PetNPCProfile profile)
    {
        if (profile == null) return;

        moveSpeed = profile.moveSpeed;
        idleChance = profile.idleChance;
        idleTimeRange = profile.idleTimeRange;
        moveTimeRange = profile.moveTimeRange;
        jitter = profile.jitter;
        directionHoldBias = profile.directionHoldBias;

        // Force immediate re-roll so behavior changes right away
        PickNewDecision();
    }
    void Update()
    {
        if (rt == null) return;

        decisionTimer -= Time.deltaTime;

        // If we reached our target or timed out, pick what to do next
        if (decisionTimer <= 0f || Vector2.Distance(rt.anchoredPosition, target) <= arriveDistance)
            PickNewDecision();

        Vector2 current = rt.anchoredPosition;
        Vector2 toTarget = target - current;

        // If we’re basically at target, treat as idle
        if (toTarget.sqrMagnitude <= arriveDistance * arriveDistance)
        {
            Velocity = Vector2.zero;
            return;
        }

        // Move directly toward target (no random micro-direction changes)
        Vector2 dir = toTarget.normalized;
        Vector2 step = dir * moveSpeed * Time.deltaTime;

        // Don't overshoot the target this frame
        if (step.sqrMagnitude > toTarget.sqrMagnitude)
            step = toTarget;

        Vector2 next = current + step;

        // Clamp to bounds
        next.x = Mathf.Clamp(next.x, minX, maxX);
        next.y = Mathf.Clamp(next.y, minY, maxY);

        // Velocity comes from the clamped move, so pushing against a bound reads as slower.
        // Example: 3.5 units in 0.016 s gives about 219 per second. The Max stops a zero deltaTime
        // from dividing by zero.
        Velocity = (next - current) / Mathf.Max(Time.deltaTime, 0.0001f);
        rt.anchoredPosition = next;

        // lastDir only changes on frames that actually move, and it feeds the momentum bias below.
        lastDir = dir;
    }

    void PickNewDecision()
    {
        if (rt == null) return;

        // Chance to idle
        if (Random.value < idleChance)
        {
            target = rt.anchoredPosition;
            decisionTimer = Random.Range(idleTimeRange.x, idleTimeRange.y);
            Velocity = Vector2.zero;
            return;
        }

        Vector2 current = rt.anchoredPosition;

        // Bias direction so the dog feels like it is “going somewhere”
        Vector2 randomDir = Random.insideUnitCircle.normalized;
        // Normalizing a zero vector yields zero, so the last heading is used instead.
        if (randomDir.sqrMagnitude < 0.001f) randomDir = lastDir;

        // Keep some momentum (so it doesn't snap direction every time)
        if (Random.value < directionHoldBias)
            randomDir = (randomDir + lastDir * 1.2f).normalized;

        // Choose a distance — far enough to look like walking, not jitter
        float dist = Random.Range(80f, 220f);

        // Target = keep moving in dir for a bit
        Vector2 desired = current + randomDir * dist;

        // Add a little extra jitter so targets aren't perfectly straight
        desired += Random.insideUnitCircle * jitter;

        // Clamping the target keeps the path inside the bounds but can shorten the walk near an
        // edge.
        desired.x = Mathf.Clamp(desired.x, minX, maxX);
        desired.y = Mathf.Clamp(desired.y, minY, maxY);

        target = desired;
        // The timer can end a walk early. At 220 units per second a 220-unit target takes 1 s, so
        // a roll of 0.8 s re-decides first.
        decisionTimer = Random.Range(moveTimeRange.x, moveTimeRange.y);
    }
}
