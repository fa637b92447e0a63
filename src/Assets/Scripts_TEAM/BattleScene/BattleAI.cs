/*
 * Chooses a computer-controlled fighter's action. It picks a random affordable skill, aims a heal
 * at the ally missing the most health or an attack at a random enemy, and hands the turn's
 * callback to the skill cast.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BattleAI : InstructionProvider
{
    private BattleSystem battle_;

    private void Awake()
    {
        battle_ = FindObjectOfType<BattleSystem>();
    }

    public override void RequestInstruction(Fighter caster, System.Action callback)
    {
        // Only consider skills the caster can afford
        List<Skill> usableSkills = new List<Skill>(caster.entity.skills.Where(s => caster.entity.CanUseSkill(s)));
        // With no affordable skill the turn is skipped by calling the callback directly, which
        // keeps the battle's turn loop moving.
        if (usableSkills.Count == 0)
        {
            callback();
            return;
        }

        int skillIndex = Random.Range(0, usableSkills.Count);
        Skill skill = usableSkills[skillIndex];
        if (skill.element == Element.Heal)
        {
            // Heal the ally missing the most health
            List<Fighter> allies = new List<Fighter>(battle_.GetFighterAllies(caster));
            // Works on a copy so sorting leaves the party list untouched. Order is most missing
            // health first, so an ally at 4/10 (missing 6) comes before one at 9/10 (missing 1).
            allies.Sort((lhs, rhs) => { return Mathf.RoundToInt(rhs.entity.maxHp - rhs.entity.hp - (lhs.entity.maxHp - lhs.entity.hp)); });
            skill.Cast(caster, allies[0], callback);
        }
        else
        {
            // Attack a random enemy
            List<Fighter> enemies = battle_.GetFighterEnemies(caster);
            skill.Cast(caster, enemies[Random.Range(0, enemies.Count)], callback);
        }
    }
}
