/*
 * A button rhythm compared by value, so that Entity.GetSkill can match a pattern typed in. Equal
 * patterns need the same length and the same states in order. The hash reads the states as binary
 * digits with the first most significant: held, released, held, released gives 10.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class SkillPattern
{
    public bool[] buttonStates;

    public SkillPattern(List<bool> buttonStates)
    {
        this.buttonStates = buttonStates.ToArray();
    }

    public override bool Equals(object obj)
    {
        SkillPattern other = obj as SkillPattern;
        return other != null && buttonStates.SequenceEqual(other.buttonStates);
    }

    public override int GetHashCode()
    {
        int hash = 0;
        foreach (bool state in buttonStates)
        {
            hash = hash * 2 + (state ? 1 : 0);
        }
        return hash;
    }
}
