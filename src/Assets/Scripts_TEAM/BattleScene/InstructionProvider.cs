/*
 * Base for action choosers; the callback must be called to end the turn.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class InstructionProvider : MonoBehaviour
{
	public abstract void RequestInstruction(Fighter caster, System.Action callback);
}
