/*
 * Mirrors a fighter's health and mana onto gauges and labels every frame, skipping any UI piece
 * left unassigned. It also quits the application while Escape is held.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterStatsDisplay : MonoBehaviour
{
    public Fighter fighter;
    public Gauge healthBar;
    public Gauge manaBar;
    public Text healthLabel;
    public Text manaLabel;

    public void Update()
    {
        if (Input.GetKey(KeyCode.Escape)) {
            Application.Quit();
        }

        // Panels have no fighter until StartBattle assigns one.
        if (fighter == null)
        {
            return;
        }
        if (healthBar != null)
        {
            healthBar.Fill(fighter.entity.hp / fighter.entity.maxHp);
        }
        if (manaBar != null)
        {
            manaBar.Fill(fighter.entity.mp / fighter.entity.maxMp);
        }

        if (healthLabel != null)
        {
            healthLabel.text = fighter.entity.hp.ToString();
        }

        if (manaLabel != null)
        {
            manaLabel.text = fighter.entity.mp.ToString();
        }
    }
}
