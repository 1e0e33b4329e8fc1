using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps through the character's walk frames while the player moves and shows the idle sprite
/// otherwise.
/// </summary>
[RequireComponent(typeof(Image))]
public class CharacterImageAnimator : MonoBehaviour
{
    private Image img;
    private PlayerMovement movement;

    private Sprite idleSprite;
    private Sprite[] walkFrames;
    private float fps;
    private float t;

    void Awake()
    {
        img = GetComponent<Image>();
        movement = GetComponentInParent<PlayerMovement>();
    }

    /// <summary>
    /// Only stores the sprites, so it may run before Awake; Update shows them.
    /// </summary>
    public void ApplyDefinition(CharacterDefinition definition)
    {
        if (definition == null) return;

        idleSprite = definition.idleSprite;
        walkFrames = definition.walkFrames;
        fps = definition.animationFps;
    }

    void Update()
    {
        bool moving = movement != null && movement.IsMoving;
        bool hasWalkFrames = walkFrames != null && walkFrames.Length > 0;

        Sprite sprite = idleSprite;

        if (moving && hasWalkFrames)
        {
            // t grows by fps per second; at 8 each walk frame shows for 0.125 s.
            t += Time.deltaTime * fps;
            int frame = (int)t % walkFrames.Length;
            sprite = walkFrames[frame];
        }
        else
        {
            // Clearing t makes every new walk start on the first frame.
            t = 0f;
        }

        // A missing sprite keeps the one already shown rather than blanking the image.
        if (sprite != null)
            img.sprite = sprite;
    }
}
