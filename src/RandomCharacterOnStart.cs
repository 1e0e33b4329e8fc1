using UnityEngine;

/// <summary>
/// Attach to the Player Hub (or any parent). On Awake (before child Start() calls),
/// rolls a random CharacterDefinition from the roster and pushes it to animator,
/// bobbing, facing and player movement.
/// </summary>
public class RandomCharacterOnStart : MonoBehaviour
{
    [Header("Roster")]
    public CharacterRoster roster;

    [Header("Targets")]
    public CharacterImageAnimator animator;
    public CharacterBobbingUI bobbing;
    public CharacterFacing facing;
    public PlayerMovement playerMovement;

    [Tooltip("Optional: set a fixed seed for testing. Leave 0 for normal randomness.")]
    public int debugSeed = 0;

    public CharacterDefinition CurrentDefinition { get; private set; }

    void Awake()
    {
        // A non-zero seed reseeds Unity's global Random, which affects every later Random call,
        // not only the roll.
        if (debugSeed != 0)
            Random.InitState(debugSeed);

        // Inactive children are searched too. PlayerMovement is looked up on this object or its
        // parents.
        if (animator == null) animator = GetComponentInChildren<CharacterImageAnimator>(true);
        if (bobbing == null) bobbing = GetComponentInChildren<CharacterBobbingUI>(true);
        if (facing == null) facing = GetComponentInChildren<CharacterFacing>(true);
        if (playerMovement == null) playerMovement = GetComponentInParent<PlayerMovement>();

        // With no roster or no rolled definition, nothing is applied and CurrentDefinition stays
        // null.
        if (roster == null) return;

        CharacterDefinition def = roster.Roll();
        if (def == null) return;

        // App entry point: random character on launch.
        ApplyCharacter(def);
    }

    /// <summary>
    /// Push a specific character (without rerolling).
    /// </summary>
    public void ApplyCharacter(CharacterDefinition definition)
    {
        // A null definition is ignored and the previous one is kept. Each missing target is
        // skipped on its own.
        if (definition == null) return;

        CurrentDefinition = definition;

        if (animator != null) animator.ApplyDefinition(definition);
        if (bobbing != null) bobbing.ApplyDefinition(definition);
        if (facing != null) facing.ApplyDefinition(definition);
        if (playerMovement != null) playerMovement.ApplyDefinition(definition);
    }
}
