/*
 * Covers the pet scripts: a roster that keeps one pet active, chosen by weight, and applies its
 * overrides; a spawner that swaps earlier pets for a fresh linked clone; and a wandering dog whose
 * animator picks sprites and facing from its velocity. Positions are read as anchored positions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PetTests : SceneTest
{
    static GameObject Dog(string n, GameObject p)
    {
        var d = Child(n, p); d.AddComponent<DogNPCWander>(); d.AddComponent<DogDirectionalAnimator>(); return d;
    }
    /// <summary>
    /// The cast requires the pet's transform to be a RectTransform.
    /// </summary>
    static Vector2 Pos(GameObject g) => ((RectTransform)g.transform).anchoredPosition;

    [Fact]
    public void RosterActivatesOneWeightedPetWithItsOverridesNeverAZeroWeight()
    {
        var r = Root("Room");
        var dogs = new[] { Dog("A", r), Dog("B", r), Dog("C", r) };
        // Weights run 0, 1 and 2 with the index, and each entry's overrides also carry the index,
        // so the checks can tell which pet got which settings.
        var roster = r.AddComponent<PetRoster>().Set("pets", dogs.Select((d, i) => new PetRoster.PetEntry
        {
            petObject = d,
            weight = i,
            overrideStartPosition = true,
            startPosition = new Vector2(i * 100, 5),
            overrideMovementSettings = true,
            moveSpeed = 30 + i,
            overrideAnimationSettings = true,
            animationFps = 4 + i
        }).ToArray());
        r.SetActive(true); Frame();
        var seen = new int[3];
        for (int k = 0; k < 30; k++)
        {
            // The first pick comes from activation, and later ones call ChooseWeightedPet.
            if (k > 0) roster.ChooseWeightedPet();
            Assert.Single(dogs, d => d.activeSelf);
            int i = System.Array.FindIndex(dogs, d => d.activeSelf); seen[i]++;
            var w = dogs[i].GetComponent<DogNPCWander>(); var a = dogs[i].GetComponent<DogDirectionalAnimator>();
            Assert.True(Vector2.Distance(new Vector2(i * 100, 5), Pos(dogs[i])) < 1 && w.moveSpeed == 30 + i && a.fps == 4 + i && a.mover == w);
        }
        // The zero-weight pet must never appear, and weight 2 must be picked more often than
        // weight 1.
        Assert.True(seen[0] == 0 && seen[1] > 0 && seen[2] > seen[1]);
    }

    [Fact]
    public void SpawnerReplacesEarlierPetWithOneLinkedCloneInsideBounds()
    {
        var pup = Dog("Pup", Root("Assets"));
        var ui = Root("UI"); var park = Child("Park", ui); Dog("Old", park); Child("Sign", park);
        ui.AddComponent<PetRandomSpawner>().Set("spawnParent", park.transform)
          .Set("pets", new[] { new PetRandomSpawner.PetSpawnOption { petName = "Pup", petPrefab = pup } })
          .Set("minX", 10f).Set("maxX", 20f).Set("minY", -5f).Set("maxY", 5f);
        ui.SetActive(true); Frame();
        var kids = park.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        // The old dog is gone, the sign stays, and the clone is named from the option's petName.
        Assert.Equal(new[] { "Sign", "Pet NPC - Pup" }, kids.Select(k => k.name));
        var p = kids[1]; Vector2 v = Pos(p);
        Assert.True(p.activeInHierarchy && v.x >= 10 && v.x <= 20 && v.y >= -5 && v.y <= 5);
        // The clone's animator must follow the clone's own wanderer.
        Assert.Same(p.GetComponent<DogNPCWander>(), p.GetComponent<DogDirectionalAnimator>().mover);
    }

    [Fact]
    public void ProfiledDogWandersInBoundsAndAnimatorFacesItsVelocity()
    {
        var r = Root("Park"); var d = Dog("Dog", r);
        var w = d.GetComponent<DogNPCWander>().Set("minX", -100f).Set("maxX", 100f).Set("minY", -50f).Set("maxY", 50f);
        var a = d.GetComponent<DogDirectionalAnimator>(); a.mover = w;
        var img = d.GetComponent<Image>();
        var s = Enumerable.Range(0, 7).Select(_ => new Sprite()).ToArray();
        var pf = ScriptableObject.CreateInstance<PetNPCProfile>();
        pf.idleNeutral = s[0]; pf.walkEast1 = s[1]; pf.walkEast2 = s[2]; pf.walkNorth1 = s[3]; pf.walkNorth2 = s[4];
        // Sprite 0 is idle, 1 and 2 face east, 3 and 4 face north, and 5 and 6 face south.
        pf.walkSouth1 = s[5]; pf.walkSouth2 = s[6]; pf.moveSpeed = 150; pf.idleChance = 0;
        r.SetActive(true);
        w.ApplyProfile(pf); a.ApplyProfile(pf);
        Assert.Same(s[0], img.sprite);
        var used = new HashSet<Sprite>();
        for (int k = 0; k < 1200; k++)
        {
            Frame(); Vector2 p = Pos(d), v = w.Velocity;
            Assert.True(p.x >= -100 && p.x <= 100 && p.y >= -50 && p.y <= 50 && v.magnitude < 150.1f);
            // Frames slower than 10 are skipped because their direction is not asserted.
            if (v.magnitude < 10) continue;
            used.Add(img.sprite);
            bool h = Mathf.Abs(v.x) > Mathf.Abs(v.y);
            // s[1..3] holds s[1] and s[2]. A mostly horizontal velocity needs an east sprite;
            // otherwise the sprite is north when y is not negative and south when it is. Moving
            // left must also make the x scale negative.
            Assert.Contains(img.sprite, h ? s[1..3] : v.y >= 0 ? s[3..5] : s[5..7]);
            Assert.Equal(h && v.x < 0, d.transform.localScale.x < 0);
        }
        // Six sprites seen while moving means every walk frame was used and the idle sprite never
        // was.
        Assert.Equal(6, used.Count);
    }
}
