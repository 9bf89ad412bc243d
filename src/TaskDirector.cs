using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the active cue list in SHOW TIME and exposes it for UI.
/// Polls a CueSource to pull cues ahead of time.
/// </summary>
public class TaskDirector : MonoBehaviour
{
    [Header("Source")]
    [SerializeField] public CueSource CueSource;

    [Header("Debug")]
    [SerializeField] private int seed = 1234;
    [SerializeField] private bool startNow = false;

    [Header("References")]
    [SerializeField] private LevelManager levelManager;
    
    [Header("Timeline")]
    [SerializeField] private bool autoStart = true;
    [SerializeField] private float timeScale = 1.0f;

    [Tooltip("How many seconds ahead of current time we should request cues from the source.")]
    [SerializeField] private float prefetchSeconds = 12f;

    [Tooltip("How many seconds ahead cues become 'Visible' for UI.")]
    [SerializeField] private float uiVisibilitySeconds = 8f;

    [Tooltip("Minimum overlap ratio for success. Cue fails once it becomes impossible to reach.")]
    [Range(0f, 1f)] [SerializeField] private float failThreshold = 0.4f;

    [Tooltip("Extra grace after a cue ends before it is auto-failed if never matched.")]
    [SerializeField] private float failGrace = 0.25f;

    /// <summary>
    /// Scaled game time since Begin. It only advances while the director is running.
    /// </summary>
    public float ShowTime { get; private set; }
    public bool IsRunning { get; private set; }
    public float FailThreshold => failThreshold;
    
    public event Action OnLevelEndCue;

    // Runtime state
    private readonly List<CueInstance> _activeCues = new();
    private int _nextLocalId = 0;

    // Events for the UI layer
    public event Action<CueInstance> OnCueBecameVisible;
    public event Action<CueInstance> OnCueFailedUnmatched;

    // Read-only view of currently-managed cues
    public IReadOnlyList<CueInstance> ActiveCues => _activeCues;

    private void Start()
    {
        if (autoStart) Begin();
    }

    /// <summary>
    /// Resets the source, reseeds it and clears all cues, so calling Begin again restarts the show
    /// from zero.
    /// </summary>
    public void Begin()
    {
        if (CueSource == null)
        {
            Debug.LogError("TaskDirector: No cueSource assigned.");
            return;
        }

        // ResetSource runs before Initialize, so a seeded source can rebuild its state after
        // rewinding.
        CueSource.ResetSource();
        CueSource.Initialize(seed);

        ShowTime = 0f;
        IsRunning = true;

        _activeCues.Clear();
        _nextLocalId = 0;

        PrefetchAsNeeded();
    }

    public void Stop()
    {
        IsRunning = false;
    }

    private void Update()
    {
        if (!IsRunning)
        {
            if (startNow)
            {
                startNow = false;
                Begin();
            }
            return;
        }

        // timeScale speeds up or slows down the whole cue timeline, including fail timing.
        ShowTime += Time.deltaTime * timeScale;

        // The order matters: cues must be fetched before their visibility is checked, and visible
        // before they can be failed.
        PrefetchAsNeeded();
        UpdateVisibleCues();
        AutoFailExpiredUnmatched();
    }

    // Pull cues from the source into our managed list
    private void PrefetchAsNeeded()
    {
        float targetTime = ShowTime + prefetchSeconds;

        // Pull cues until source runs out or peek says next cue starts later
        while (CueSource.HasMore && CueSource.TryPeekNext(out var peekDef))
        {
            if (peekDef.startTime > targetTime)
                break;

            CueSource.TryPopNext(out var nextDef);
            nextDef = EnsureRuntimeId(nextDef);

            var inst = new CueInstance
            {
                def = nextDef,
                state = CueState.Unseen
            };

            _activeCues.Add(inst);
        }

        // Sort active cues by startTime for easier UI
        _activeCues.Sort((a, b) => a.StartTime.CompareTo(b.StartTime));
    }

    private CueDef EnsureRuntimeId(CueDef cue)
    {
        // Runtime ids such as rt_0000 are only assigned to cues that arrive without an id.
        if (string.IsNullOrWhiteSpace(cue.id))
            cue.id = $"rt_{_nextLocalId++:D4}";
        return cue;
    }

    private void UpdateVisibleCues()
    {
        float visibleAt = ShowTime + uiVisibilitySeconds;

        for (int i = 0; i < _activeCues.Count; i++)
        {
            var c = _activeCues[i];
            if (c.state != CueState.Unseen) continue;

            if (c.StartTime <= visibleAt)
            {
                c.state = CueState.Visible;
                OnCueBecameVisible?.Invoke(c);
            }
        }
    }

    /// <summary>
    /// Intermissions are never failed, and the level-end cue fires its event once its end has
    /// passed.
    /// </summary>
    private void AutoFailExpiredUnmatched()
    {
        float showTime = ShowTime;

        for (int i = 0; i < _activeCues.Count; i++)
        {
            var cue = _activeCues[i];

            if (cue.state is CueState.Resolved or CueState.Failed)
                continue;

            if (cue.IsIntermission)
                continue;

            if (cue.IsLevelEnd)
            {
                // OnLevelEndCue fires on the frame after the end time and then falls through to be
                // marked Failed, so it fires only once.
                if (showTime <= cue.EndTime)
                    continue;

                OnLevelEndCue?.Invoke();
            }

            // Latest ShowTime at which a cue could still reach its success overlap ratio;
            // beyond it even full coverage cannot reach the threshold.
            float latestReachable = cue.EndTime - failThreshold * cue.Duration;

            // Early fail: can no longer reach the success ratio. Otherwise wait out
            // the cue plus a grace window (timeout-style fail).
            if (showTime >= latestReachable || showTime > cue.EndTime + failGrace)
            {
                cue.state = CueState.Failed;
                cue.overlapRatio = 0f;
                OnCueFailedUnmatched?.Invoke(cue);
            }
        }

        // Drop finished cues a while after they have ended.
        var keepUntil = showTime - 10f;
        // The pattern binds as (EndTime < keepUntil && Resolved) or Failed.
        _activeCues.RemoveAll(c => c.EndTime < keepUntil && c.state is CueState.Resolved or CueState.Failed);
    }
}
