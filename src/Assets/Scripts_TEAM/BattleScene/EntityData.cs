/*
 * Holds a character's stats as an asset. The underscored fields hold the base values, and each
 * property adds the matching slot of balanceBonus, so a balancer can shift stats without touching
 * the base. For example, _maxHp 14 with a bonus of 3 gives maxHp 17.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityData : ScriptableObject
{
    public Sprite sprite;
    public int _maxHp;
    public int _maxMp;
    public int _attack;
    public int _defense;
    public int _magic;
    public int _speed;
    // Set by EnemyBalancer, in the order maxHp, maxMp, attack, defense, magic, speed
    public int[] balanceBonus = new int[6];
    public List<Skill> skills;
    public SoundEffectManager.SoundEffect deathSound;

    public int maxHp { get { return _maxHp + balanceBonus[0]; } }
    public int maxMp { get { return _maxMp + balanceBonus[1]; } }
    public int attack { get { return _attack + balanceBonus[2]; } }
    public int defense { get { return _defense + balanceBonus[3]; } }
    public int magic { get { return _magic + balanceBonus[4]; } }
    public int speed { get { return _speed + balanceBonus[5]; } }
}
