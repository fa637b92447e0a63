/*
 * Shows one skill's element icon, name, MP cost and button pattern, dimming the whole entry to
 * alphaWhenInactive when the skill is not usable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(CanvasGroup))]
public class SkillDisplay : MonoBehaviour
{
    public Image elementIcon;
    public List<Sprite> elementIconSprites;
    public Text nameLabel;
    public Text mpCostLabel;
    public SkillPatternDisplay patternDisplay;

    private CanvasGroup canvasGroup_;
    [Range(0.0f, 1.0f)]
    public float alphaWhenInactive = 0.5f;

    private void Awake()
    {
        canvasGroup_ = GetComponent<CanvasGroup>();
    }

    public void SetSkill(Skill skill, bool isActive)
    {
        // Indexes by the element's enum value, so the sprite list must follow the enum's order.
        elementIcon.sprite = elementIconSprites[(int)skill.element];
        nameLabel.text = skill.name;
        mpCostLabel.text = skill.mpCost.ToString();
        if (patternDisplay.transform.childCount > 0)
        {
            patternDisplay.ClearPattern();
        }
        patternDisplay.SetPattern(skill.pattern);
        canvasGroup_.alpha = isActive ? 1.0f : alphaWhenInactive;
    }
}
