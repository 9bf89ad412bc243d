/*
 * Each press of the configured key builds a worn-parts map from the three costume fields. The map
 * is reported to the detector under the given kid id, skipping the trigger volume. Missing
 * references are found in the scene on Awake, and presses are ignored while either reference is
 * absent.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug trigger: press a key to simulate a kid entering the stage,
/// so the scoring pipeline can be tested.
/// </summary>
public class StageEntryDebugHotkey : MonoBehaviour
{
    [SerializeField] private StageEntryDetector detector;
    [SerializeField] private TaskDirector director;

    [Header("Simulated worn parts")]
    public string kidId = "kid_debug";
    public string maskCostumeId;   // leave empty for bare
    public string torsoCostumeId;
    public string legsCostumeId;

    [SerializeField] private KeyCode triggerKey = KeyCode.Space;

    private Dictionary<BodyPart, string> _worn = new();

    private void Awake()
    {
        if (detector == null) detector = FindFirstObjectByType<StageEntryDetector>();
        if (director == null) director = FindFirstObjectByType<TaskDirector>();
    }

    private void Update()
    {
        if (detector == null || director == null) return;

        if (Input.GetKeyDown(triggerKey))
        {
            // The map is reused between presses, so it is cleared first. Blank fields leave their
            // body part out instead of storing an empty id.
            _worn.Clear();
            SetWorn(BodyPart.Mask, maskCostumeId);
            SetWorn(BodyPart.Torso, torsoCostumeId);
            SetWorn(BodyPart.Legs, legsCostumeId);

            detector.ReportStageEntry(kidId, _worn);
        }
    }

    private void SetWorn(BodyPart bodyPart, string key)
    {
        if (string.IsNullOrWhiteSpace(key)) return;
        _worn[bodyPart] = key;
    }
}
