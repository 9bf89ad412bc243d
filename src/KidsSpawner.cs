/*
 * Instantiates kid prefabs under a holder object at positions from the position provider, with the
 * height set to y = 0. For each name it builds KidData, assigns it to the new kid, and reports the
 * kid to the callback given in Initialize. Initialize must be called before spawning, because
 * Spawn reads the position provider.
 */
using UnityEngine;
using UnityEngine.AI;

public class KidsSpawner : Spawner<KidController>
{
    [SerializeField] private KidController m_KidPrefab;
    [SerializeField] private Transform m_KidsHolder;

    private IPositionProvider m_PositionProvider;
    private event System.Action<string, KidController> KidSpawned;

    public void Initialize(IPositionProvider positionProvider, System.Action<string, KidController> kidSpawnedCallback)
    {
        m_PositionProvider = positionProvider;
        // Plain assignment replaces any earlier callback rather than adding another one.
        KidSpawned = kidSpawnedCallback;
    }

    public override KidController Spawn()
    {
        KidController kid = Instantiate(m_KidPrefab, m_PositionProvider.GetSpawnPosition(), Quaternion.identity, m_KidsHolder);
        
        Vector3 kidPosition = kid.transform.position;
        // The spawn height is overwritten with 0, whatever y the provider returned.
        kid.transform.position = new Vector3(kidPosition.x, 0f, kidPosition.z);

        return kid;
    }

    public void SpawnMany(string[] kidsNames)
    {
        if (kidsNames == null || kidsNames.Length == 0)
        {
            Debug.LogError("Kids Spawner: No kids names provided when trying to SpawnMany().");
            return;
        }

        for (int i = 0; i < kidsNames.Length; i++)
        {
            KidController kidController = Spawn();
            string kidName = kidsNames[i];

            KidData kidData = new KidData(kidName);
            // Data is assigned before the callback runs, so listeners already see the kid named
            // from its Id.
            kidController.SetKidData(kidData);

            KidSpawned?.Invoke(kidName, kidController);
        }
    }
}
