/*
 * Draws a scrolling timeline of cues: each cue the TaskDirector reports as visible gets a
 * ScriptCueView, which is placed in a lane and moved every frame so its bar spans the cue's start
 * and end times relative to the current show time. Lanes are assigned greedily by start time so
 * overlapping cues sit side by side. A view is removed once its resolved or failed cue has passed
 * the top time line, and all views are cleared when the level ends. Awake also hands the
 * LevelManager to the start button, and the score label follows ScoreManager events.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScriptBoardUI : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private LevelManager levelManager;
    [SerializeField] private TaskDirector director;
    [SerializeField] private CostumeDatabase costumeDb;
    [SerializeField] private ScoreManager scoreManager;

    [Header("Layout")]
    [Tooltip("Container that holds cue UI elements.")]
    [SerializeField] private RectTransform contentRoot;

    [Tooltip("The y position that represents 'current time' line (icon pins here). Usually top edge of board.")]
    [SerializeField] private RectTransform topTimeLine;

    [Tooltip("How many seconds are visible on screen")]
    [SerializeField] private float secondsVisible = 30f;

    [Tooltip("Padding inside a lane.")]
    [SerializeField] private float lanePadding = 10f;

    [Header("Prefab")]
    [SerializeField] private ScriptCueView cueViewPrefab;

    private readonly List<ScriptCueView> _views = new();

    [Tooltip("If > 0, overrides cueSource.GetMaxLanes().")]
    [SerializeField] private int lanesOverride = 0;

    [Tooltip("Total usable width for lanes (usually the board width). If 0, uses contentRoot width.")]
    [SerializeField] private float laneAreaWidth = 0f; // 0 = use rect width

    [SerializeField] private GameStartButton gameStartButton;

    [SerializeField] private TextMeshProUGUI scoreLabel;

    private RectTransform _rectTransform;
    
    /// <summary>
    /// Board height divided by secondsVisible, so the full height covers that many seconds; for
    /// example, 600 px and 30 s give 20 px per second.
    /// </summary>
    private float PixelsPerSecond
    {
        get
        {
            return _rectTransform.rect.height / secondsVisible;
        }
    }

    /// <summary>
    /// Replaced by RecomputeLaneSizing in Awake; 130 is kept only if Awake returns before that
    /// call.
    /// </summary>
    private float laneWidth = 130f; // computed
    private CueSource cueSource
    {
        get
        {
            return director.CueSource;
        }
    }

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();

        if (levelManager == null)
        {
            Debug.LogError("ScriptBoardUI requires a LevelManager");
            return;
        }

        if (director == null)
        {
            Debug.LogError("ScriptBoardUI requires a TaskDirector");
            return;
        }

        if (scoreManager == null)
        {
            Debug.LogError("ScriptBoardUI requires a ScoreManager");
        }


        // Runs only here, so the lane width reflects the lane count and board width at Awake; it
        // reads cueSource through director, which is why director is checked first.
        RecomputeLaneSizing();

        if (gameStartButton != null)
        {
            gameStartButton.Init(levelManager);
        }
    }

    private void OnEnable()
    {

        if (levelManager != null)
        {
            levelManager.OnLevelEnd += OnLevelEnd;
        }

        if (director != null) director.OnCueBecameVisible += HandleCueVisible;

        if (scoreManager != null)
        {
            scoreManager.OnScoreChanged += OnScoreChanged;
        }
    }


    private void OnDisable()
    {
        if (levelManager != null)
        {
            levelManager.OnLevelEnd -= OnLevelEnd;
        }

        if (director != null) director.OnCueBecameVisible -= HandleCueVisible;

        if (scoreManager != null)
        {
            scoreManager.OnScoreChanged -= OnScoreChanged;
        }
    }

    private void OnScoreChanged(int score, int combo)
    {
        scoreLabel.text = score.ToString();
    }

    private void OnLevelEnd()
    {
        // Clear UI
        for (int i = _views.Count - 1; i >= 0; i--)
        {
            Destroy(_views[i].gameObject);
            _views.RemoveAt(i);
        }

        _views.Clear();
    }

    private void HandleCueVisible(CueInstance cue)
    {
        var view = Instantiate(cueViewPrefab, contentRoot);

        Sprite icon = ResolveIcon(cue);

        view.Bind(cue, icon);
        _views.Add(view);

        // Repacks every view, not just the new one, so earlier views may move to a different lane.
        RepackLanes();
    }

    private Sprite ResolveIcon(CueInstance cue)
    {
        // Intermission and level-end cards don't have an icon
        if (cue.IsIntermission || cue.IsLevelEnd) return null;

        // If no costume definition is specified, no icon.
        if (string.IsNullOrWhiteSpace(cue.def.costumeId)) return null;

        if (costumeDb != null && costumeDb.TryGet(cue.def.costumeId, out var def))
            return def.icon;

        return null;
    }

    private void Update()
    {
        if (director == null || contentRoot == null || topTimeLine == null) return;
        if (!director.IsRunning) return;

        float showTime = director.ShowTime;
        float topY = topTimeLine.anchoredPosition.y; // anchored to the board rect


        for (int i = _views.Count - 1; i >= 0; i--)
        {
            var view = _views[i];
            // Catches views destroyed elsewhere, since Unity reports destroyed objects as null.
            if (view == null)
            {
                _views.RemoveAt(i);
                continue;
            }

            var cue = view.Cue;

            // Compute Y positions (bar start/end) using Cue.StartTime/EndTime directly.
            // Y grows upward because: yStart > yEnd for future cues
            float yStart = TimeToY(cue.StartTime, showTime);
            float yEnd = TimeToY(cue.EndTime, showTime);

            // Update bar visuals/icon positions (pure UI)
            view.UpdateVisual(yStart, yEnd, topY);

            // Destroy resolved/failed cues once the bar has fully passed the top line.
            // (i.e., yEnd has gone above topY)
            if (yEnd > topY && (cue.state == CueState.Resolved || cue.state == CueState.Failed))
            {
                // Only resolved or failed cues are removed here; a cue in any other state keeps
                // its view after passing the line.
                Destroy(view.gameObject);
                _views.RemoveAt(i);
                continue;
            }
        }
    }

    /// <summary>
    /// With 20 px per second and showTime 10, a cue starting at 15 maps to -100 (below the line)
    /// and one ending at 8 maps to 40 (above it).
    /// </summary>
    private float TimeToY(float cueTime, float showTime)
    {
        // Negative = future (below), Positive = past (above)
        return -(cueTime - showTime) * PixelsPerSecond;
    }

    // --- Lane packing so overlapping cues don't collide ---

    private void RepackLanes()
    {
        // Sort by start time so older cues tend to go left.
        _views.Sort((a, b) => a.Cue.StartTime.CompareTo(b.Cue.StartTime));

        // Index is the lane; the value is the end time of the last cue placed in it.
        var laneEndTimes = new List<float>(); // last occupied end time per lane

        for (int i = 0; i < _views.Count; i++)
        {
            var v = _views[i];
            var cue = v.Cue;

            // Example: cues 0–5, 2–6 and 5–9 get lanes 0, 1 and 0, because lane 0 ends at 5, which
            // is not after 5.
            int lane = FindFirstFreeLane(laneEndTimes, cue.StartTime);
            if (lane == laneEndTimes.Count)
                laneEndTimes.Add(cue.EndTime);
            else
                laneEndTimes[lane] = cue.EndTime;

            float laneW = laneWidth + lanePadding;
            // Lanes grow leftward from the right edge; with width 130 and padding 10, lane 0 sits
            // at -10 and lane 1 at -150.
            float laneX = -(lane * laneW) - lanePadding;
            v.SetLaneX(laneX);

            v.SetLaneWidth(laneWidth, lanePadding);
        }
    }

    private static int FindFirstFreeLane(List<float> laneEndTimes, float startTime)
    {
        // An end time equal to the start counts as free, so back-to-back cues share a lane; the
        // lane count found here is not capped by GetLaneCount.
        for (int i = 0; i < laneEndTimes.Count; i++)
        {
            // Lane is free if its last cue ended before this one begins.
            if (laneEndTimes[i] <= startTime) return i;
        }
        return laneEndTimes.Count; // new lane
    }

    private int GetLaneCount()
    {
        if (cueSource == null)
        {
            Debug.LogError("cueSource is null");
        }

        // A positive lanesOverride wins, otherwise the cue source's maximum is used, and the
        // result is never below 1.
        int lanes = lanesOverride > 0 ? lanesOverride : (cueSource != null ? cueSource.GetMaxLanes() : 1);
        return Mathf.Max(1, lanes);
    }

    private void RecomputeLaneSizing()
    {
        int lanes = GetLaneCount();

        // A laneAreaWidth of 0 or less falls back to the board's own width, clamped to at least 1
        // pixel.
        float totalWidth = laneAreaWidth > 0f ? laneAreaWidth : _rectTransform.rect.width;
        totalWidth = Mathf.Max(1f, totalWidth);

        // total padding across lanes: left padding + between lanes + right padding
        // We’ll place each lane and apply padding inside its bar.
        float totalPadding = (lanes + 1) * lanePadding;

        // Example: 600 px wide, 4 lanes, padding 10 gives total padding 50 and lane width (600 -
        // 50) / 4 = 137.5.
        laneWidth = (totalWidth - totalPadding) / lanes;
        laneWidth = Mathf.Max(1f, laneWidth);

        // Push sizes into existing views (important if cues already exist)
        for (int i = 0; i < _views.Count; i++)
        {
            // Skips views destroyed elsewhere; only existing views get the new width.
            if (_views[i] == null) continue;
            _views[i].SetLaneWidth(laneWidth, lanePadding);
        }
    }
}
