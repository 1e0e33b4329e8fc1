/*
 * Turns on child Outline glows and an optional interact text when a pointer RectTransform comes
 * within hoverDistance of this element. Both world positions are compared every frame. Start
 * switches everything off first. IsHovering repeats the same distance test for other scripts
 * without changing any visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GlowOnHover : MonoBehaviour
{
    [Header("Pointer")]
    public RectTransform pointer;   // drag your Pointer here
    public float hoverDistance = 60f; // how close before glow activates

    [Header("Hover Colors")]
    public Color glowColor = new Color(0.7f, 0.2f, 1f, 1f); // neon purple
    public Color textColor = new Color(0.7f, 0.2f, 1f, 1f); // same purple

    [Header("Optional")]
    public bool enableTextOnHover = true;

    [Header("Interact Text (optional)")]
    public Text interactText;      // UI Text (if not using TMP)
    public TextMeshProUGUI interactTMP; // TMP (optional)

    private Outline[] outlines;
    private RectTransform rect;

    void Start()
    {
        rect = GetComponent<RectTransform>();
        // Passing true also collects outlines on inactive children. The list is built once, so
        // outlines added after Start are not toggled.
        outlines = GetComponentsInChildren<Outline>(true);

        SetHoverVisual(false); // start off
    }

    void Update()
    {
        if (pointer == null || rect == null) return;

        // world positions
        Vector2 pointerPos = pointer.position;
        Vector2 itemPos = rect.position;

        bool near = Vector2.Distance(pointerPos, itemPos) <= hoverDistance;

        SetHoverVisual(near);
    }

    void SetHoverVisual(bool hover)
    {
        if (outlines != null)
        {
            foreach (var o in outlines)
            {
                // Skips entries whose component has since been destroyed.
                if (!o) continue;

                // The color is reapplied on every call, so changing glowColor at runtime takes
                // effect on the next frame.
                o.effectColor = glowColor; // outline color (glow ring)
                o.enabled = hover;         // turn glow on/off
            }
        }

        // When this is off, the texts keep whatever color and enabled state they already had.
        if (enableTextOnHover)
        {
            if (interactText)
            {
                interactText.color = textColor;
                interactText.enabled = hover;
            }

            if (interactTMP)
            {
                interactTMP.color = textColor;
                interactTMP.enabled = hover;
            }
        }
    }

    public bool IsHovering()
    {
        if (pointer == null || rect == null) return false;

        Vector2 pointerPos = pointer.position;
        Vector2 itemPos = rect.position;

        return Vector2.Distance(pointerPos, itemPos) <= hoverDistance;
    }
}
