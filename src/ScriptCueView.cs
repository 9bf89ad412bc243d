using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws one cue's bar and icon; the board drives its lane X and vertical span each frame.
/// </summary>
public class ScriptCueView : MonoBehaviour
{
    [Header("Refs")]
    [SerializeField] private RectTransform barRect;
    [SerializeField] private Image iconImage;
    [SerializeField] private RectTransform iconRect;
    [SerializeField] private Image barFill;
    [SerializeField] private TextMeshProUGUI label;

    [SerializeField] private float iconVerticalPadding = 4f;

    public CueInstance Cue { get; private set; }

    private float _laneWidth = 130f;
    private float _lanePadding = 10f;
    private float _laneX;

    /// <summary>
    /// A null cue throws here, including in the label expression's null branch.
    /// </summary>
    public void Bind(CueInstance cue, Sprite icon)
    {
        Cue = cue;

        if (label != null) label.text = (cue != null) ? (cue.IsIntermission ? "Intermission" : (cue.IsLevelEnd ? "Level End" : cue.def.costumeId)) : cue.def.costumeId;

        if (iconImage != null)
        {
            iconImage.sprite = icon;
            iconImage.enabled = (icon != null);
        }

        if (barFill != null)
        {
            // Only intermission and level-end cards get a neutral fill; other cues keep the prefab
            // colour until they resolve.
            if (cue.IsIntermission || cue.IsLevelEnd)
            {
                barFill.color = new Color(1f, 1f, 1f, 0.25f); // neutral
            }
        }

        ApplyWidth();
    }

    public void SetLaneX(float laneX)
    {
        _laneX = laneX;
    }

    public void UpdateVisual(float yStart, float yEnd, float topLineY)
    {
        if (barRect == null) return;

        // Bar spans from yEnd (leading edge) to yStart (trailing edge)
        float yTop = Mathf.Max(yStart, yEnd);
        float yBottom = Mathf.Min(yStart, yEnd);
        // A minimum height of 6 keeps zero-length cues visible.
        float height = Mathf.Max(6f, yTop - yBottom);

        // The bar is shifted half a lane left of laneX, so laneX marks the lane's right side.
        float barX = _laneX - (_laneWidth * 0.5f);

        barRect.anchoredPosition = new Vector2(barX, yBottom);
        // The width stays the padded one from ApplyWidth; only the height changes each frame.
        barRect.sizeDelta = new Vector2(barRect.sizeDelta.x, height);

        // --- Icon pin at the moment of entrance: bottom of bar (yEnd when moving up)
        if (iconRect != null)
        {
            // icon height (approx preferred height)
            float iconH = iconRect.rect.height;
            float pivotY = iconRect.pivot.y;

            // padding from each edge so icon never overlaps borders or label
            float padY = Mathf.Clamp((yTop - yBottom - iconH) * 0.5f, 0f, iconVerticalPadding);

            // entrance pin stays near bottom, but never inside the top edge zone
            float maxPinY = Mathf.Min(yTop, topLineY) - padY - (1f - pivotY) * iconH;
            // Pivot terms turn edge limits into anchored positions for any icon pivot.
            float minPinY = yBottom + padY + pivotY * iconH;

            // Min keeps the icon at the bottom limit, and below the top line while the bar
            // crosses it; when the limits cross, the top limit wins.
            float pinY = Mathf.Min(maxPinY, minPinY);

            // This X replaces the one set in ApplyWidth, so the icon follows the bar.
            iconRect.anchoredPosition = new Vector2(barX, pinY);
        }

        // Optional: simple color for resolution
        if (barFill != null)
        {
            // keep state-driven visuals minimal: green/red when resolving
            if (Cue.state == CueState.Resolved) barFill.color = new Color(0.4f, 1f, 0.4f, 0.9f);
            else if (Cue.state == CueState.Failed) barFill.color = new Color(1f, 0.4f, 0.4f, 0.9f);
        }
    }

    public void SetLaneWidth(float laneWidth, float lanePadding)
    {
        _laneWidth = Mathf.Max(1f, laneWidth);
        // Padding is clamped non-negative so the width subtraction cannot widen the bar.
        _lanePadding = Mathf.Max(0f, lanePadding);
        ApplyWidth();
    }

    private void ApplyWidth()
    {
        // With a lane of 130 and a padding of 10 the bar is 110 wide, and it is never below 1.
        float w = Mathf.Max(1f, _laneWidth - _lanePadding * 2f);

        if (barRect != null)
            barRect.sizeDelta = new Vector2(w, barRect.sizeDelta.y);

        // Keep icon inside bar horizontally (left side of bar)
        if (iconRect != null)
            iconRect.anchoredPosition = new Vector2(-(_lanePadding + w * 0.5f), iconRect.anchoredPosition.y);
    }
}
