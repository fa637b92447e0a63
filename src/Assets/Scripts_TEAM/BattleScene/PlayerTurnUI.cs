/*
 * Player turn panel that shows the active fighter's name and four skills, fills a cast gauge,
 * draws the pattern being entered and moves a target cursor over fighters. SetFighter(null) hides
 * the panel by fading its CanvasGroup. PlayerInstructionProvider drives the other methods during a
 * turn.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasGroup))]
public class PlayerTurnUI : MonoBehaviour
{
    public Text nameLabel;
    public Gauge castGauge;
    public SkillPatternDisplay patternDisplay;
    public List<SkillDisplay> skillDisplayList;
    public Image targetCursor;
    public float horizontalCursorOffset = 0.2f;

    private CanvasGroup canvasGroup_;
    private Vector3 canvasCenterPosition_;

    private void Awake()
    {
        canvasGroup_ = GetComponent<CanvasGroup>();
        SetFighter(null);
    }

    private void Start()
    {
        // Half the canvas size, used to turn screen points into offsets from the canvas center.
        canvasCenterPosition_ = FindObjectOfType<Canvas>().GetComponent<RectTransform>().sizeDelta * 0.5f;
    }

    public void SetCastProgress(float progress)
    {
        castGauge.Fill(progress);
    }

    public void SetPattern(List<bool> pattern)
    {
        patternDisplay.ClearPattern();
        // Redraws exactly four slots, padding beats not yet entered with placeholders.
        patternDisplay.SetPattern(pattern, 4);
    }

    public void ShowCursor(Fighter initialTarget)
    {
        targetCursor.color = Color.white;

        // Flip the cursor depending on which side the target stands
        bool pointRight = initialTarget.transform.localPosition.x > 0.0f;
        Vector3 scale = targetCursor.transform.localScale;
        // Mirrors the cursor horizontally when the target stands on the positive-x side, so it
        // faces the other way.
        scale.x = pointRight ? -1 : 1;
        targetCursor.transform.localScale = scale;

        UpdateCursorPosition(initialTarget);
    }

    public void UpdateCursorPosition(Fighter target)
    {
        // Position on enemy or ally
        bool pointRight = target.transform.localPosition.x > 0.0f;
        // Offsets the cursor toward the middle of the field: to the left of targets on the right,
        // and to the right of targets on the left.
        Vector3 cursorOffset = (pointRight ? Vector3.left : Vector3.right) * horizontalCursorOffset;
        Vector3 cursorPosition = Camera.main.WorldToScreenPoint(target.transform.position + cursorOffset);
        targetCursor.transform.localPosition = cursorPosition - canvasCenterPosition_;
    }

    public void HideCursor()
    {
        // Hides the cursor by making the image transparent rather than disabling it.
        targetCursor.color = Color.clear;
    }

    public void SetFighter(Fighter fighter)
    {
        if (fighter == null)
        {
            canvasGroup_.alpha = 0.0f;
        }
        else
        {
            canvasGroup_.alpha = 1.0f;

            nameLabel.text = fighter.name;

            // Expects the entity to have at least four skills and the list to hold at least four
            // displays. Skills the fighter can't afford right now are shown dimmed.
            for (int i = 0; i < 4; i++)
            {
                Skill skill = fighter.entity.skills[i];
                skillDisplayList[i].SetSkill(skill, fighter.entity.CanUseSkill(skill));
            }

            SetCastProgress(0.0f);
            SetPattern(new List<bool>());
        }
    }
}
