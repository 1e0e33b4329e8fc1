using UnityEngine;

/// <summary>
/// This asset lists the characters RandomCharacterOnStart can roll from, all equally likely.
/// </summary>
[CreateAssetMenu(
    fileName = "NewCharacterRoster",
    menuName = "IxdeTor/Character Roster"
)]
public class CharacterRoster : ScriptableObject
{
    public CharacterDefinition[] characters;

    /// <summary>
    /// Picks one of the assigned entries at random, skipping empty slots. Returns null when none
    /// is assigned.
    /// </summary>
    public CharacterDefinition Roll()
    {
        if (characters == null) return null;

        int count = 0;
        foreach (CharacterDefinition character in characters)
        {
            if (character != null) count++;
        }

        if (count == 0) return null;

        // The int overload excludes the maximum, so this is 0..count-1.
        int pick = Random.Range(0, count);

        foreach (CharacterDefinition character in characters)
        {
            if (character == null) continue;
            if (pick == 0) return character;
            pick--;
        }

        return null;
    }
}
