/*
 * Shows a sprite on a UI Image that matches how the linked DogNPCWander is moving. Each frame, a
 * speed at or above moveThreshold counts as walking, and the larger velocity axis picks one of
 * four facings. While walking, a counter advanced at fps alternates two walk frames. Below the
 * threshold the counter resets and an idle sprite for the last facing is shown. West reuses the
 * east sprites, mirrored by negating the x scale. ApplyProfile replaces sprites and timing and
 * writes to img, which Awake sets.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DogDirectionalAnimator : MonoBehaviour
{
    /// <summary>
    /// South is the starting facing, so the first idle frame before any movement uses the south
    /// idle sprite.
    /// </summary>
    private enum Dir { South, North, East, West }

    [Header("Reference")]
    public DogNPCWander mover;

    [Header("Idle Sprites")]
    public Sprite idleSouth1;
    public Sprite idleSouth2;
    public Sprite idleNorth1;
    public Sprite idleNeutral;

    [Header("Timing")]
    public float fps = 8.5f;
    /// <summary>
    /// Compared against the magnitude of mover.Velocity, in the same units per second that the
    /// mover reports.
    /// </summary>
    public float moveThreshold = 10f;

    [Header("Walk East/West")]
    public Sprite walkEast1;
    public Sprite walkEast2;

    [Header("Walk North")]
    public Sprite walkNorth1;
    public Sprite walkNorth2;

    [Header("Walk South")]
    public Sprite walkSouth1;
    public Sprite walkSouth2;

    [Header("Flip")]
    public bool flipForWest = true;

    private Image img;
    private float t;
    /// <summary>
    /// Only changes while moving, so idle keeps the facing of the last walk.
    /// </summary>
    private Dir dir = Dir.South;

    void Awake()
    {
        img = GetComponent<Image>();
        // Falls back to idleSouth1 when no neutral idle sprite is assigned.
        if (idleNeutral != null) img.sprite = idleNeutral;
        else if (idleSouth1 != null) img.sprite = idleSouth1;
    }

    public void ApplyProfile(PetNPCProfile profile)
    {
        if (profile == null) return;

        idleSouth1 = profile.idleSouth1;
        idleSouth2 = profile.idleSouth2;
        idleNorth1 = profile.idleNorth1;
        idleNeutral = profile.idleNeutral;

        walkEast1 = profile.walkEast1;
        walkEast2 = profile.walkEast2;

        walkNorth1 = profile.walkNorth1;
        walkNorth2 = profile.walkNorth2;

        walkSouth1 = profile.walkSouth1;
        walkSouth2 = profile.walkSouth2;

        fps = profile.animationFps;
        moveThreshold = profile.moveThreshold;
        flipForWest = profile.flipForWest;

        if (idleNeutral != null) img.sprite = idleNeutral;
        else if (idleSouth1 != null) img.sprite = idleSouth1;
    }

    void Update()
    {
        if (mover == null) return;

        Vector2 velocity = mover.Velocity;
        bool moving = velocity.magnitude >= moveThreshold;

        if (moving)
        {
            // A tie goes to the vertical branch: (100, 100) faces North, while (-150, 40) has the
            // larger x and faces West.
            if (Mathf.Abs(velocity.x) > Mathf.Abs(velocity.y))
                dir = velocity.x >= 0 ? Dir.East : Dir.West;
            else
                dir = velocity.y >= 0 ? Dir.North : Dir.South;
        }

        if (!moving)
        {
            // Resetting the counter makes every new walk start on the first frame.
            t = 0f;
            SetIdleSprite();
            return;
        }

        // At fps 8.5, t reaches 1.7 after 0.2 s, giving tick 1 and the second frame, so frames
        // swap about every 0.118 s.
        t += Time.deltaTime * fps;
        int tick = (int)t;
        SetWalkSprite(tick);
    }

    void SetIdleSprite()
    {
        FlipX(false);

        switch (dir)
        {
            case Dir.North: img.sprite = idleNorth1 != null ? idleNorth1 : idleNeutral; break;
            case Dir.South: img.sprite = idleSouth1 != null ? idleSouth1 : idleNeutral; break;
            // Idle East and idle West share the neutral sprite; only the mirroring differs.
            case Dir.East: img.sprite = idleNeutral != null ? idleNeutral : idleSouth1; break;
            case Dir.West:
                img.sprite = idleNeutral != null ? idleNeutral : idleSouth1;
                if (flipForWest) FlipX(true);
                break;
        }
    }

    void SetWalkSprite(int tick)
    {
        // The flip is set on every frame so that turning from west to east unmirrors the image.
        if (dir == Dir.West && flipForWest) FlipX(true);
        else FlipX(false);

        switch (dir)
        {
            case Dir.East:
            case Dir.West:
                {
                    Sprite a = walkEast1;
                    // With no second frame assigned, b equals a and the walk shows a single still
                    // sprite.
                    Sprite b = (walkEast2 != null) ? walkEast2 : walkEast1;
                    img.sprite = (tick % 2 == 0) ? a : b;
                    break;
                }
            case Dir.North:
                {
                    Sprite a = walkNorth1;
                    Sprite b = (walkNorth2 != null) ? walkNorth2 : walkNorth1;
                    img.sprite = (tick % 2 == 0) ? a : b;
                    break;
                }
            case Dir.South:
            // Any unmatched value also falls through to the south walk frames.
            default:
                {
                    Sprite a = walkSouth1;
                    Sprite b = (walkSouth2 != null) ? walkSouth2 : walkSouth1;
                    img.sprite = (tick % 2 == 0) ? a : b;
                    break;
                }
        }
    }

    void FlipX(bool on)
    {
        Vector3 s = transform.localScale;
        // Abs keeps the scale's magnitude and changes only its sign, so an x scale of 2 becomes -2
        // for west and 2 otherwise.
        s.x = Mathf.Abs(s.x) * (on ? -1f : 1f);
        transform.localScale = s;
    }
}
