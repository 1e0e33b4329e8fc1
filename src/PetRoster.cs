/*
 * Picks one of several pets already placed in the scene, with a chance proportional to its weight,
 * and shows only that one. ChooseWeightedPet runs on Start when chooseOnStart is set and can also
 * be called later. It deactivates every listed object, activates the pick, then copies the entry's
 * optional position, movement and animation overrides onto its RectTransform, DogNPCWander and
 * DogDirectionalAnimator. Each group of overrides applies only when its flag is on, but the
 * animator is linked to the mover whenever both exist.
 */
using UnityEngine;

public class PetRoster : MonoBehaviour
{
    [System.Serializable]
    public class PetEntry
    {
        [Header("Scene Object")]
        public GameObject petObject;

        [Header("Identity")]
        public string petName = "Brown Dog";

        [Tooltip("Higher number = more likely to be chosen.")]
        [Min(0f)]
        public float weight = 1f;

        [Header("Optional Starting Position")]
        public bool overrideStartPosition = false;
        public Vector2 startPosition = new Vector2(0f, -150f);

        [Header("Optional Movement Settings")]
        public bool overrideMovementSettings = false;
        public float moveSpeed = 220f;

        [Range(0f, 1f)]
        public float idleChance = 0.18f;

        public Vector2 idleTimeRange = new Vector2(0.4f, 1.6f);
        public Vector2 moveTimeRange = new Vector2(0.8f, 2.6f);
        public float jitter = 30f;

        [Range(0f, 1f)]
        public float directionHoldBias = 0.55f;

        [Header("Optional Animation Settings")]
        public bool overrideAnimationSettings = false;
        public float animationFps = 8.5f;
        public float moveThreshold = 10f;
        public bool flipForWest = true;
    }

    [Header("Startup")]
    public bool chooseOnStart = true;

    [Header("Pet Roster")]
    public PetEntry[] pets;

    [Header("Debug")]
    public bool logChosenPet = true;

    private void Start()
    {
        if (chooseOnStart)
        {
            ChooseWeightedPet();
        }
    }

    public void ChooseWeightedPet()
    {
        if (pets == null || pets.Length == 0)
        {
            Debug.LogWarning("PetRoster: No pets assigned.");
            return;
        }

        // Deactivating first means that when no valid pet is found below, every listed pet stays
        // hidden.
        DisableAllPets();

        PetEntry chosenPet = PickWeightedPet();

        if (chosenPet == null || chosenPet.petObject == null)
        {
            Debug.LogWarning("PetRoster: Chosen pet is missing a scene object.");
            return;
        }

        chosenPet.petObject.SetActive(true);
        // With an override flag off, the matching component keeps the values it already has.
        ApplyEntrySettings(chosenPet);

        if (logChosenPet)
        {
            Debug.Log("PetRoster chose: " + chosenPet.petName);
        }
    }

    private void DisableAllPets()
    {
        foreach (PetEntry entry in pets)
        {
            if (entry == null) continue;
            if (entry.petObject == null) continue;

            entry.petObject.SetActive(false);
        }
    }

    private void ApplyEntrySettings(PetEntry pet)
    {
        RectTransform rect =
            pet.petObject.GetComponent<RectTransform>();

        if (rect != null && pet.overrideStartPosition)
        {
            rect.anchoredPosition = pet.startPosition;
        }

        DogNPCWander wander =
            pet.petObject.GetComponent<DogNPCWander>();

        if (wander != null && pet.overrideMovementSettings)
        {
            wander.moveSpeed = pet.moveSpeed;
            wander.idleChance = pet.idleChance;
            wander.idleTimeRange = pet.idleTimeRange;
            wander.moveTimeRange = pet.moveTimeRange;
            wander.jitter = pet.jitter;
            wander.directionHoldBias = pet.directionHoldBias;
        }

        DogDirectionalAnimator animatorScript =
            pet.petObject.GetComponent<DogDirectionalAnimator>();

        if (animatorScript != null)
        {
            if (wander != null)
            {
                animatorScript.mover = wander;
            }

            if (pet.overrideAnimationSettings)
            {
                animatorScript.fps = pet.animationFps;
                animatorScript.moveThreshold = pet.moveThreshold;
                animatorScript.flipForWest = pet.flipForWest;
            }
        }
    }

    /// <summary>
    /// Uses the same two-pass weighted draw, skipping entries with no object or a weight at or
    /// below zero. Example: weights 2, 0 and 2 give a total of 4, so the middle entry can never be
    /// chosen and a roll of 3 lands on the third.
    /// </summary>
    private PetEntry PickWeightedPet()
    {
        float totalWeight = 0f;

        foreach (PetEntry entry in pets)
        {
            if (entry == null) continue;
            if (entry.petObject == null) continue;
            if (entry.weight <= 0f) continue;

            totalWeight += entry.weight;
        }

        if (totalWeight <= 0f)
        {
            // When no entry has a positive weight, the first entry with an object is used whatever
            // its weight. A null here makes the caller warn and return.
            return GetFirstValidPet();
        }

        float roll = Random.Range(0f, totalWeight);
        float current = 0f;

        foreach (PetEntry entry in pets)
        {
            if (entry == null) continue;
            if (entry.petObject == null) continue;
            if (entry.weight <= 0f) continue;

            current += entry.weight;

            if (roll <= current)
            {
                return entry;
            }
        }

        return GetFirstValidPet();
    }

    /// <summary>
    /// Returns the first non-null entry that has a scene object, or null if there is none.
    /// </summary>
    private PetEntry GetFirstValidPet()
    {
        foreach (PetEntry entry in pets)
        {
            if (entry != null && entry.petObject != null)
            {
                return entry;
            }
        }

        return null;
    }
}
