/*
 * Draws a button pattern as a row of arrow images under this object, down for pressed and up for
 * released. Neither SetPattern overload removes anything, so callers clear the row first with
 * ClearPattern.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SkillPatternDisplay : MonoBehaviour
{
    public Transform bulletPrefab;
    public Transform arrowPrefab;
    public Sprite upArrow;
    public Sprite downArrow;
    public float horizontalSpace;

    public void SetPattern(SkillPattern pattern)
    {
        Vector2 prefabSize = arrowPrefab.GetComponent<RectTransform>().sizeDelta;
        for (int i = 0; i < pattern.buttonStates.Length; i++)
        {
            Transform arrowTransform = Instantiate(arrowPrefab);

            arrowTransform.SetParent(transform, false);
            // Slots are spaced by the arrow prefab's width plus horizontalSpace: a width of 16 and
            // a space of 4 put arrows at x = 0, 20, 40, 60.
            Vector2 position = new Vector2(i * (prefabSize.x + horizontalSpace), 0.0f);
            arrowTransform.localPosition = position;

            Image arrow = arrowTransform.GetComponent<Image>();
            arrow.sprite = pattern.buttonStates[i] ? downArrow : upArrow;
        }
    }

    public void SetPattern(List<bool> pattern, int maxLength)
    {
        Vector2 prefabSize = arrowPrefab.GetComponent<RectTransform>().sizeDelta;
        // Entries beyond maxLength are dropped and missing ones become bullet placeholders, so the
        // row always has maxLength slots: with maxLength 4 and 1 entry, it shows one arrow and
        // three bullets.
        int patternSize = Mathf.Min(maxLength, pattern.Count);

        int i;
        // Fill pattern with existing buttons
        for (i = 0; i < patternSize; i++)
        {
            Transform arrowTransform = Instantiate(arrowPrefab);

            arrowTransform.SetParent(transform, false);
            Vector2 position = new Vector2(i * (prefabSize.x + horizontalSpace), 0.0f);
            arrowTransform.localPosition = position;

            Image arrow = arrowTransform.GetComponent<Image>();
            arrow.sprite = pattern[i] ? downArrow : upArrow;
        }

        // Complete with empty places
        for (; i < maxLength; i++)
        {
            Transform bulletTransform = Instantiate(bulletPrefab);

            bulletTransform.SetParent(transform, false);
            Vector2 position = new Vector2(i * (prefabSize.x + horizontalSpace), 0.0f);
            bulletTransform.localPosition = position;
        }
    }

    public void ClearPattern()
    {
        transform.DestroyChildren();
    }
}
