/*
 * Turns resolved-cue events from the resolver into a running score and combo count. After every
 * event it raises OnScoreChanged with the total and combo.
 */
using System;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private TaskResolver _resolver;
    [Header("Scoring")]
    [SerializeField] private int basePointsPerCue = 100;

    [SerializeField] private float minScoreMultiplier = 0.5f;
    [SerializeField] private float maxScoreMultiplier = 1.0f;
    [Header("Combo")]
    [SerializeField] private int comboBonusPerStep = 10;
    
    public int TotalScore { get; private set; }
    public int Combo { get; private set; }
    
    public event Action<int, int> OnScoreChanged;

    private void Awake()
    {
        if (_resolver == null)
        {
            Debug.LogError("No TaskResolver assigned!");
            return;
        }
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable means a disabled manager gets no events
    /// and the handler is never attached twice.
    /// </summary>
    private void OnEnable()
    {
        if (_resolver != null)
            _resolver.OnCueResolved += HandleCueResolved;
    }

    private void OnDisable()
    {
        if (_resolver != null)
            _resolver.OnCueResolved -= HandleCueResolved;
    }
    
    /// <summary>
    /// Any other result value leaves score and combo untouched, but listeners are still notified.
    /// </summary>
    private void HandleCueResolved(CueResolvedEvent e)
    {
        switch (e.result)
        {
            case ResolveResult.Success:
                AwardSuccess(e.overlapRatio);
                break;

            case ResolveResult.Fail:
            case ResolveResult.FailTooLowOverlap:
            case ResolveResult.NoMatchingCue:
                ResetCombo();
                break;
        }
        
        OnScoreChanged?.Invoke(TotalScore, Combo);
    }

    /// <summary>
    /// Combo increases before scoring, so the first success already earns one bonus step. With the
    /// defaults and overlap 0.8, the multiplier is 0.9 and 100×0.9 gives 90; adding 1×10 makes 100.
    /// </summary>
    private void AwardSuccess(float overlapRatio)
    {
        Combo += 1;
        
        // Score formula, that lays score multiplier between (minScoreMultiplier, maxScoreMultiplier) 
        // based on the overlap ratio between [0,1]
        var ratio = Mathf.Clamp01(overlapRatio);
        float multiplier = Mathf.Lerp(minScoreMultiplier, maxScoreMultiplier, ratio);
        
        int totalAward = Mathf.RoundToInt(basePointsPerCue * multiplier) + (Combo * comboBonusPerStep);
        TotalScore += totalAward;
    }

    private void ResetCombo()
    {
        Combo = 0;
    }

    public void ResetScore()
    {
        TotalScore = 0;
        Combo = 0;
        OnScoreChanged?.Invoke(TotalScore, Combo);
    }
}
