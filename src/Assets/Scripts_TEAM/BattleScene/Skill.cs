/*
 * A castable action as an asset. Cast spends the MP, works out the amount, and then delivers it:
 * physical skills bump the target, and the others instantiate a projectile. On contact both call
 * target.ApplyDamage, and callback when done.
 */
using UnityEngine;

public class Skill : ScriptableObject
{
    public Element element;
    public int mpCost;
    public int power;
    public SkillPattern pattern;
    public Projectile projectilePrefab;

    public void Cast(Fighter caster, Fighter target, System.Action callback)
    {
        caster.entity.mp -= mpCost;

        // Physical skills hit with attack, the others with magic; heals ignore defense
        int value;
        if (element == Element.Heal)
        {
            value = power + caster.entity.magic;
        }
        else
        {
            int strength = element == Element.Physical ? caster.entity.attack : caster.entity.magic;
            // Defense is subtracted and the result floored at 1. The Goblin's Bite (power 4,
            // attack 5) against the Knight's defense of 3 gives 6; against a defense of 20 it
            // gives 1.
            value = System.Math.Max(1, power + strength - target.entity.defense);
        }
        Debug.Log(caster.name + " used " + name + " on " + target.name + " for " + value);

        System.Action onContactCallback = () => target.ApplyDamage(element, value);
        if (element == Element.Physical)
        {
            caster.StartCoroutine(caster.BumpTarget(target, onContactCallback, callback));
        }
        else
        {
            Projectile projectile = Instantiate(projectilePrefab);
            projectile.Fire(caster, target, onContactCallback, callback);
        }
    }
}
