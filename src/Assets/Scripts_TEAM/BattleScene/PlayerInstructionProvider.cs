/*
 * Turns player button input into a fighter's action. RequestInstruction stores the caster and the
 * turn-end callback. SelectSkill then waits for a first press and samples the button once per beat
 * for four beats to form a pattern. A pattern matching an affordable skill moves on to
 * SelectTarget, where a cursor steps through the valid targets each beat until the button is
 * pressed; any other pattern ends the turn with a miss sound. TerminateRequest ends the turn in
 * both cases and clears the stored state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerInstructionProvider : InstructionProvider
{
    [Range(0.1f, 1.0f)]
    public float beatDuration = 0.5f;
    public PlayerTurnUI playerUI;

    private BattleSystem battle_;
    private Fighter caster_;
    private System.Action onTurnFinishedCallback_;

    private void Start()
    {
        battle_ = FindObjectOfType<BattleSystem>();
    }

    private IEnumerator SelectSkill()
    {
        while (!Input.GetButtonDown("Button"))
        {
            yield return null; // skip a frame
        }
        // Gather player input to build skill pattern
        List<bool> buttonStates = new List<bool>();
        // Each pass waits one beat, then records whether the button is held at that moment: held
        // is true, released is false.
        while (buttonStates.Count < 4)
        {
            // Beat tick delay
            float timer = beatDuration;
            while (timer > 0.0f)
            {
                timer -= Time.deltaTime;
                float progress = Mathf.Min(1.0f, 1 - (timer / beatDuration));
                // The gauge spans all four beats: with 2 beats recorded and the third half
                // elapsed, fill is (2 + 0.5) × 0.25 = 0.625.
                playerUI.SetCastProgress((buttonStates.Count + progress) * 0.25f);
                yield return null;
            }

            // Record button state
            bool buttonPress = Input.GetButton("Button");
            buttonStates.Add(buttonPress);
            playerUI.SetPattern(buttonStates);
            if (buttonPress)
            {
                if (SoundEffectManager.instance != null)
                {
                    SoundEffectManager.instance.PlaySound(SoundEffectManager.SoundEffect.BEEPLOW);
                }
            }
            else
            {
                if (SoundEffectManager.instance != null)
                {
                    SoundEffectManager.instance.PlaySound(SoundEffectManager.SoundEffect.BEEPHIGH);
                }
            }
        }

        // Try loading and casting skill
        SkillPattern pattern = new SkillPattern(buttonStates);
        Skill skill = caster_.entity.GetSkill(pattern);
        // Unknown patterns and skills the caster can't afford both forfeit the turn.
        if (skill == null || !caster_.entity.CanUseSkill(skill))
        {
            TerminateRequest();
            SoundEffectManager.instance.PlaySound(SoundEffectManager.SoundEffect.ACTIONMISS);
        }
        else
        {
            StartCoroutine(SelectTarget(skill));
        }
    }

    private IEnumerator SelectTarget(Skill skill)
    {
        int targetIndex = 0;
        // Heals pick among allies; every other element picks among enemies.
        List<Fighter> targets = (skill.element == Element.Heal) ? battle_.GetFighterAllies(caster_) : battle_.GetFighterEnemies(caster_);

        playerUI.ShowCursor(targets[0]);
        // The cursor starts on the first target and advances one target per beat, wrapping back to
        // the start, until the button is pressed.
        float timer = beatDuration;
        while (!Input.GetButtonDown("Button"))
        {
            yield return null; // skip a frame

            // Beat tick delay
            if (timer > 0.0f)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                timer = beatDuration;
                targetIndex = (targetIndex + 1) % targets.Count;
                playerUI.UpdateCursorPosition(targets[targetIndex]);
            }
        }
        playerUI.HideCursor();

        // The skill is given TerminateRequest as its completion callback.
        skill.Cast(caster_, targets[targetIndex], TerminateRequest);
    }

    private void TerminateRequest()
    {
        caster_ = null;
        // The callback leads to BattleSystem.EndTurn, whose next turn starts only after a delay,
        // so clearing the field afterwards can't erase a new request's callback.
        onTurnFinishedCallback_();
        onTurnFinishedCallback_ = null;
    }

    public override void RequestInstruction(Fighter caster, System.Action onTurnFinishedCallback)
    {
        caster_ = caster;
        onTurnFinishedCallback_ = onTurnFinishedCallback;

        playerUI.SetFighter(caster);

        StartCoroutine(SelectSkill());
    }
}
