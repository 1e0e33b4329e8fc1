using UnityEngine;

/// <summary>
/// Bobs the character up from its resting position while the player moves, and brings it back
/// down when the player stops.
/// </summary>
public class CharacterBobbingUI : MonoBehaviour
{
    private RectTransform rectTransform;
    private PlayerMovement movement;
    private Vector2 startPosition;

    private float bobAmplitude;
    private float bobSpeed;
    private float phase;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        startPosition = rectTransform.anchoredPosition;
        movement = GetComponentInParent<PlayerMovement>();
    }

    public void ApplyDefinition(CharacterDefinition definition)
    {
        if (definition == null) return;

        bobAmplitude = definition.bobAmplitude;
        bobSpeed = definition.bobSpeed;
    }

    void Update()
    {
        if (movement != null && movement.IsMoving)
        {
            // |sin| repeats every π, so the phase is wrapped there to keep it small.
            phase = Mathf.Repeat(phase + Time.deltaTime * bobSpeed, Mathf.PI);
            float height = Mathf.Abs(Mathf.Sin(phase)) * bobAmplitude;
            rectTransform.anchoredPosition = startPosition + new Vector2(0f, height);
            return;
        }

        // Settles at the bob's own top speed (amplitude × speed per second) and lands exactly on
        // the start; the next walk then begins from rest, where |sin(0)| is 0.
        phase = 0f;
        rectTransform.anchoredPosition = Vector2.MoveTowards(
            rectTransform.anchoredPosition, startPosition, Mathf.Abs(bobAmplitude * bobSpeed) * Time.deltaTime);
    }
}
