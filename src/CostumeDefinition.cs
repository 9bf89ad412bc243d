/*
 * Defines a costume by its key, the body parts it needs, and an icon. It checks a map of worn
 * parts (part to costume key) for an exact full match or a fraction matched.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Underdressed/Costumes/Costume Definition", fileName = "Costume_")]
public class CostumeDefinition : ScriptableObject
{
    public string costumeKey;
    public List<BodyPart> requiredParts = new List<BodyPart>();
    public Sprite icon;

    public bool IsComplete(IReadOnlyDictionary<BodyPart, string> wornParts)
    {
        if (requiredParts == null)
        {
            // With no required list, only an empty worn map counts as complete.
            return wornParts.Count == 0;
        }

        // The worn map must hold exactly as many entries as there are required parts. With 2
        // required and 3 worn entries this returns false, even if both required parts match.
        if (requiredParts.Count != wornParts.Count)
        {
            return false;
        }

        foreach (BodyPart partType in requiredParts)
        {
            if (!wornParts.TryGetValue(partType, out string wornCostumeId) || wornCostumeId != costumeKey)
            {
                return false;
            }
        }
        return true;
    }

    public float GetCompletionRatio(IReadOnlyDictionary<BodyPart, string> wornParts)
    {
        // An empty or null requirement counts as fully done (1).
        if (requiredParts == null || requiredParts.Count == 0)
        {
            return 1f;
        }

        int correctCount = 0;
        foreach (BodyPart partType in requiredParts)
        {
            if (wornParts.TryGetValue(partType, out string wornCostumeId) && wornCostumeId == costumeKey)
            {
                correctCount++;
            }
        }

        // Each required part whose worn key equals costumeKey adds one. With 3 required and 2
        // matching, the result is 2/3 ≈ 0.667. A part listed twice is counted twice.
        return (float)correctCount / requiredParts.Count;
    }
}
