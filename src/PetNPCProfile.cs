/*
 * Defines a pet asset, made from the Create menu, that stores a pet's directional idle and walk
 * sprites, its display name and spawn weight, and its animation and movement tuning values. It
 * holds data only. The same-named tuning values appear in PetRoster.PetEntry, where they are
 * copied onto DogNPCWander and DogDirectionalAnimator.
 */
using UnityEngine;

[CreateAssetMenu(
    fileName = "NewPetNPCProfile",
    menuName = "IxdeTor/Pet NPC Profile"
)]
public class PetNPCProfile : ScriptableObject
{
    [Header("Idle Sprites")]
    public Sprite idleSouth1;
    public Sprite idleSouth2;
    public Sprite idleNorth1;
    public Sprite idleNeutral;

    [Header("Walk East/West")]
    public Sprite walkEast1;
    public Sprite walkEast2;

    [Header("Walk North")]
    public Sprite walkNorth1;
    public Sprite walkNorth2;

    [Header("Walk South")]
    public Sprite walkSouth1;
    public Sprite walkSouth2;

    [Header("Identity")]
    public string petName = "Brown Pup";

    [Tooltip("Higher number = more likely to spawn.")]
    [Min(0f)]
    public float spawnWeight = 1f;

    [Header("Animation Feel")]
    public float animationFps = 8.5f;
    public float moveThreshold = 10f;
    public bool flipForWest = true;

    [Header("Movement Feel")]
    public float moveSpeed = 220f;

    [Range(0f, 1f)]
    public float idleChance = 0.18f;

    public Vector2 idleTimeRange = new Vector2(0.4f, 1.6f);
    public Vector2 moveTimeRange = new Vector2(0.8f, 2.6f);

    public float jitter = 30f;

    [Range(0f, 1f)]
    public float directionHoldBias = 0.55f;
}
