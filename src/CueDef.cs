/*
 * Serializable record of one timed costume cue: an id, the requested costume, a start time and
 * duration in seconds, and intermission and level-end flags. EndTime is derived, so start 4 with
 * duration 2.5 ends at 6.5.
 */
using System;
using UnityEngine;

/// <summary>
/// Lightweight cue description. This is what boards/sources produce.
/// </summary>
[Serializable]
public struct CueDef
{
    [Tooltip("Unique id for debugging/UI. Scripted sources can auto-fill if empty.")]
    public string id;

    [Tooltip("Costume ID like 'dragon', 'princess'.")]
    public string costumeId;

    [Min(0f)]
    public float startTime;

    [Min(0.01f)]
    public float duration;

    [Tooltip("Intermissions appear on the board but are never matched/scored.")]
    public bool isIntermission;

    public bool isLevelEnd;
    
    public float EndTime => startTime + duration;

    public override string ToString()
    {
        return $"{id} {costumeId} [{startTime:0.00}..{EndTime:0.00}] intermission={isIntermission} levelEnd={isLevelEnd}";
    }
}
