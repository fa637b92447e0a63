/*
 * Holds a character's state in one battle, copied from an EntityData. The constructor reads the
 * balanced stats once, starts hp and mp full and copies the skill list, so the battle never alters
 * the shared asset. Skills are looked up by the button pattern typed in, and ApplyDamage keeps hp
 * between 0 and maxHp.
 */
using UnityEngine;
using System.Collections.Generic;

public class Entity
{
    public string name;
    public Sprite sprite;
    public float hp;
    public float mp;
    public int maxHp;
    public int maxMp;
    public int attack;
    public int defense;
    public int magic;
    public int speed;
    public List<Skill> skills;
    public SoundEffectManager.SoundEffect deathSound;

    public Entity(EntityData data)
    {
        name = data.name;
        sprite = data.sprite;
        maxHp = data.maxHp;
        maxMp = data.maxMp;
        attack = data.attack;
        defense = data.defense;
        magic = data.magic;
        speed = data.speed;
        hp = maxHp;
        mp = maxMp;
        skills = new List<Skill>(data.skills);
        deathSound = data.deathSound;
    }

    public bool CanUseSkill(Skill skill)
    {
        return mp >= skill.mpCost;
    }

    public Skill GetSkill(SkillPattern pattern)
    {
        // Returns the first skill whose pattern has the same states in the same order, or null
        // when none matches.
        return skills.Find(s => s.pattern.Equals(pattern));
    }

    public void ApplyDamage(Element element, int value)
    {
        if (element == Element.Heal)
        {
            hp = Mathf.Min(maxHp, hp + value);
        }
        else
        {
            hp = Mathf.Max(0, hp - value);
        }
    }
}
