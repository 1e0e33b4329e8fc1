using UnityEngine;

/// <summary>
/// Mirrors the character through localScale.x so it faces the side the pointer is on.
/// </summary>
public class CharacterFacing : MonoBehaviour
{
    private bool facesRight = true;

    public void ApplyDefinition(CharacterDefinition definition)
    {
        if (definition == null) return;

        facesRight = definition.facesRight;
    }

    public void UpdateFacing(Vector2 direction)
    {
        // Straight up or down keeps the current facing.
        if (direction.x == 0f) return;

        bool faceRight = direction.x > 0f;

        // Art drawn facing right faces right at a positive scale; art drawn facing left needs the
        // negative one.
        bool flip = faceRight != facesRight;

        Vector3 s = transform.localScale;
        // Abs keeps the scale's magnitude and changes only its sign.
        s.x = Mathf.Abs(s.x) * (flip ? -1f : 1f);
        transform.localScale = s;
    }
}
