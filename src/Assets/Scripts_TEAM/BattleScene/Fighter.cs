/*
 * Drives one fighter on the battlefield. It shows its entity's sprite, applies damage and reports
 * death to the BattleSystem, and frames each turn with a step toward the center and back.
 * BeginTurn hands control to the instruction provider, wrapping the battle's callback so that
 * EndTurn steps back before the battle advances. BumpTarget is a coroutine animation for contact
 * hits, with callbacks at impact and on return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class Fighter : MonoBehaviour
{
    public Entity entity;
    public InstructionProvider instructionProvider;
    public float forwardStepDistance = 0.1f;
    [Range(0.1f, 1.0f)]
    public float bumpTravelTime;
    [Range(0.1f, 1.0f)]
    public float returnTravelTime;

    private BattleSystem battle_;
    private SpriteRenderer renderer_;

    private void Awake()
    {
        battle_ = FindObjectOfType<BattleSystem>();
        renderer_ = GetComponent<SpriteRenderer>();
    }
    private void Start()
    {
        // Start runs after StartBattle has assigned entity, which happens right after the fighter
        // is instantiated.
        renderer_.sprite = entity.sprite;
    }

    public void ApplyDamage(Element element, int value)
    {
        entity.ApplyDamage(element, value);
        // Death is checked after the entity has applied the damage. The fighter leaves the turn
        // order and is hidden before its death sound plays.
        if (entity.hp == 0)
        {
            battle_.RemoveFromBattle(this);
            if (SoundEffectManager.instance != null)
            {
                SoundEffectManager.instance.PlaySound(entity.deathSound);
            }
        }
    }

    public void BeginTurn(System.Action callback)
    {
        // Steps toward the center: fighters on the left (negative x) move right, and those on the
        // right move left.
        transform.Translate((transform.localPosition.x < 0 ? Vector3.right : Vector3.left) * forwardStepDistance);

        // Ask instruction provider for next move
        instructionProvider.RequestInstruction(this, () => EndTurn(callback));
    }

    public IEnumerator BumpTarget(Fighter target, System.Action onContactCallback, System.Action onReturnCallback)
    {
        // Travel to target
        float timer = bumpTravelTime;
        Vector3 originalPosition = transform.localPosition;
        while (timer > 0.0f)
        {
            float progress = 1 - (timer / bumpTravelTime);
            // Both positions are local to the BattleSystem that parents every fighter, so they
            // share one frame. Progress runs from 0 to 1: with bumpTravelTime 0.4 and timer 0.1,
            // progress is 0.75.
            transform.localPosition = Vector3.Lerp(originalPosition, target.transform.localPosition, progress);
            timer -= Time.deltaTime;
            yield return null;
        }

        // Call hit callback
        onContactCallback();
        yield return null;

        // Travel back
        timer = returnTravelTime;
        while (timer > 0.0f)
        {
            float progress = (timer / returnTravelTime);
            // Progress now runs from 1 down to 0, retracing the path. Because the loop stops once
            // the timer passes zero, short of the exact endpoint, the position is snapped back to
            // the original afterwards.
            transform.localPosition = Vector3.Lerp(originalPosition, target.transform.localPosition, progress);
            timer -= Time.deltaTime;
            yield return null;
        }

        // Reset position and call callback
        transform.localPosition = originalPosition;
        onReturnCallback();
    }

    private void EndTurn(System.Action callback)
    {
        // Undoes the step from BeginTurn, then lets the battle advance.
        transform.Translate((transform.localPosition.x < 0 ? Vector3.left : Vector3.right) * forwardStepDistance);
        callback();
    }
}
