using UnityEngine;

/// <summary>
/// This asset holds one playable character's sprites and feel. RandomCharacterOnStart pushes it to
/// the animator, bobbing, facing and player movement.
/// </summary>
[CreateAssetMenu(
    fileName = "NewCharacterDefinition",
    menuName = "IxdeTor/Character Definition"
)]
public class CharacterDefinition : ScriptableObject
{
    [Header("Sprites")]
    public Sprite idleSprite;
    public Sprite[] walkFrames;

    [Header("Animation Feel")]
    public float animationFps = 8f;

    [Header("Bobbing")]
    public float bobAmplitude = 4f;
    public float bobSpeed = 10f;

    [Header("Facing")]
    [Tooltip("Whether the sprites are drawn facing right.")]
    public bool facesRight = true;

    [Header("Movement Feel")]
    [Tooltip("Multiplies the player's base move speed; 1 keeps it.")]
    public float moveSpeedMultiplier = 1f;
}
