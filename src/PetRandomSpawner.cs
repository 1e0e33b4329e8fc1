/*
 * On Start, spawns one pet prefab under a UI parent, choosing it at random with a probability
 * proportional to its weight. Before spawning, it destroys any child of the parent that has a
 * DogNPCWander. It then places the new RectTransform at a random or fixed anchored position and
 * links its DogDirectionalAnimator to its DogNPCWander.
 */
using UnityEngine;

public class PetRandomSpawner : MonoBehaviour
{
    [System.Serializable]
    public class PetSpawnOption
    {
        public string petName;
        public GameObject petPrefab;

        [Tooltip("Higher number = more likely to spawn.")]
        [Min(0f)]
        public float spawnWeight = 1f;
    }

    [Header("Spawn Parent")]
    public RectTransform spawnParent;

    [Header("Available Pet Prefabs")]
    public PetSpawnOption[] pets;

    [Header("Spawn Position")]
    public bool useRandomSpawnPosition = true;
    public Vector2 fixedSpawnPosition = new Vector2(0f, -150f);

    /// <summary>
    /// Random positions are drawn between these bounds in the parent's anchored coordinates.
    /// </summary>
    public float minX = -850f;
    public float maxX = 840f;
    public float minY = -420f;
    public float maxY = 12f;

    private void Start()
    {
        SpawnOneRandomPet();
    }

    private void SpawnOneRandomPet()
    {
        if (spawnParent == null)
        {
            Debug.LogWarning("PetRandomSpawner: No spawn parent assigned.");
            return;
        }

        if (pets == null || pets.Length == 0)
        {
            Debug.LogWarning("PetRandomSpawner: No pets assigned.");
            return;
        }

        // Walking children from last to first keeps each index valid, and only children with a
        // DogNPCWander are removed, so other UI under the parent stays.
        for (int i = spawnParent.childCount - 1; i >= 0; i--)
        {
            Transform child = spawnParent.GetChild(i);

            if (child.GetComponent<DogNPCWander>() != null)
            {
                Destroy(child.gameObject);
            }
        }

        PetSpawnOption chosenPet = PickWeightedPet();

        if (chosenPet == null || chosenPet.petPrefab == null)
        {
            Debug.LogWarning("PetRandomSpawner: Chosen pet is missing a prefab.");
            return;
        }

        GameObject petObject = Instantiate(
            chosenPet.petPrefab,
            spawnParent
        );

        petObject.name = "Pet NPC - " + chosenPet.petName;

        RectTransform petRect =
            petObject.GetComponent<RectTransform>();

        if (petRect != null)
        {
            if (useRandomSpawnPosition)
            {
                float spawnX = Random.Range(minX, maxX);
                float spawnY = Random.Range(minY, maxY);

                petRect.anchoredPosition =
                    new Vector2(spawnX, spawnY);
            }
            else
            {
                petRect.anchoredPosition =
                    fixedSpawnPosition;
            }
        }

        DogNPCWander petMover =
            petObject.GetComponent<DogNPCWander>();

        DogDirectionalAnimator animatorScript =
            petObject.GetComponent<DogDirectionalAnimator>();

        // Linking only when both components exist leaves the animator's mover as it was otherwise.
        if (animatorScript != null && petMover != null)
        {
            animatorScript.mover = petMover;
        }
    }

    /// <summary>
    /// Skips null options, options with no prefab and non-positive weights, and sums the rest. It
    /// then walks the same options again, adding weights until the running sum reaches a roll in
    /// [0, total]. Example: weights 1 and 3 give a total of 4, so a roll of 0.7 picks the first and
    /// 2.5 the second. If nothing is eligible, pets[0] is returned as is, and the caller's null and
    /// prefab check then logs and stops.
    /// </summary>
    private PetSpawnOption PickWeightedPet()
    {
        float totalWeight = 0f;

        foreach (PetSpawnOption option in pets)
        {
            if (option == null) continue;
            if (option.petPrefab == null) continue;
            if (option.spawnWeight <= 0f) continue;

            totalWeight += option.spawnWeight;
        }

        if (totalWeight <= 0f)
        {
            return pets[0];
        }

        float roll = Random.Range(0f, totalWeight);
        float current = 0f;

        foreach (PetSpawnOption option in pets)
        {
            if (option == null) continue;
            if (option.petPrefab == null) continue;
            if (option.spawnWeight <= 0f) continue;

            current += option.spawnWeight;

            if (roll <= current)
            {
                return option;
            }
        }

        // Returned only when no running sum reaches the roll.
        return pets[0];
    }
}
