/*
 * Animates a projectile from caster to target and fires an impact callback on arrival. It then
 * hides itself, waits afterImpactDelay, calls the turn-end callback and destroys its own
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class Projectile : MonoBehaviour
{
    public AnimationCurve speedCurve; // Normalized curve where 0 is the start and 1 is travel time
    public float speed;
    public float afterImpactDelay;

    private Vector3 origin_;
    private Vector3 target_;
    private System.Action onImpactCallback_;
    private System.Action onTurnEndCallback_;

    private SpriteRenderer renderer_;

    private void Awake()
    {
        renderer_ = GetComponent<SpriteRenderer>();
    }

    public void Fire(Fighter caster, Fighter target, System.Action onImpactCallback, System.Action onTurnEndCallback)
    {
        // Both endpoints are captured at fire time, so later movement of either fighter isn't
        // followed.
        origin_ = caster.transform.position;
        target_ = target.transform.position;
        onImpactCallback_ = onImpactCallback;
        onTurnEndCallback_ = onTurnEndCallback;

        transform.position = origin_;

        StartCoroutine(FireCoroutine());
    }

    private IEnumerator FireCoroutine()
    {
        // Travel to target
        Vector3 travelVector = target_ - origin_;
        float travelDistance = travelVector.magnitude;
        travelVector.Normalize();
        // Travel time scales with distance: 6 units at speed 12 takes 0.5 s. speedCurve maps the
        // elapsed fraction of time to a fraction of the distance, so a curve ending at 1 lands on
        // the target.
        float travelTime = travelDistance / speed;
        float timer = travelTime;
        // Zero distance gives zero travel time and the loop is skipped, so impact happens right
        // away.
        while (timer > 0.0f)
        {
            float progress = 1 - (timer / travelTime);
            transform.position = origin_ + (travelVector * speedCurve.Evaluate(progress) * travelDistance);
            timer -= Time.deltaTime;
            yield return null;
        }

        // Activate on impact callback (damage + bump)
        // then wait some time before ending turn
        onImpactCallback_();
        renderer_.enabled = false;
        yield return new WaitForSeconds(afterImpactDelay);
        onTurnEndCallback_();

        Destroy(gameObject);
    }
}
