/*
 * Maps costume keys to costume definitions so callers can look one up by key. The serialized list
 * is the source; a dictionary index is built from it when the asset is enabled, or on first lookup
 * if it is missing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Underdressed/Costumes/Costume Database", fileName = "CostumeDatabase_")]
public class CostumeDatabase : ScriptableObject
{
    [SerializeField] private List<CostumeDefinition> costumes = new();

    private Dictionary<string, CostumeDefinition> _byId;

    private void OnEnable()
    {
        BuildIndex();
    }

    private void BuildIndex()
    {
        // Entries with a null definition or a blank key are skipped, and a repeated key overwrites
        // the earlier one, so the last definition in the list wins.
        _byId = new Dictionary<string, CostumeDefinition>();
        foreach (CostumeDefinition def in costumes)
        {
            if (def == null)
            {
                continue;
            }

            if (string.IsNullOrWhiteSpace(def.costumeKey))
            {
                continue;
            }

            _byId[def.costumeKey] = def;
        }
    }

    public bool TryGet(string costumeId,out CostumeDefinition def)
    {
        // Rebuilds on demand if lookup runs before OnEnable has built the index. A null costumeId
        // makes Dictionary.TryGetValue throw ArgumentNullException.
        if (_byId == null)
        {
            BuildIndex();
        }

        return _byId.TryGetValue(costumeId, out def);
    }
}
