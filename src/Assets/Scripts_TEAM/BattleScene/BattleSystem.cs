/*
 * Runs a turn-based battle. It loads the battle scene on top of the overworld, spawns a fighter
 * and a stats panel for each entity, orders all fighters by speed and then cycles through turns.
 * Each turn waits half a second, asks the current fighter to act, and resumes in EndTurn through
 * the callback the fighter invokes once its instruction provider finishes. Fighters that reach
 * zero health call RemoveFromBattle, which keeps the turn index on the right fighter. After a turn
 * ends with either party empty, the battle closes, leading to the game-over scene or back to a
 * reactivated overworld.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class BattleSystem : MonoBehaviour
{
    public Transform playerFighterPrefab;
    public Transform computerFighterPrefab;
    public Transform fighterStatsDisplayPrefab;
    public float horizontalSpace;
    public float verticalSpace;
    public float statDisplayOffset = 1.5f;
    public PlayerInstructionProvider playerInputHandler;

    /// <summary>
    /// Turn order, sorted by speed when the battle starts; fighterIndex_ indexes into it.
    /// </summary>
    private List<Fighter> fighters_ = new List<Fighter>();
    /// <summary>
    /// Sides used for ally and enemy lookups and for the win/loss check; each fighter is added to
    /// one of them and leaves it when removed.
    /// </summary>
    private List<Fighter> playerParty_ = new List<Fighter>();
    private List<Fighter> computerParty_ = new List<Fighter>();
    private int fighterIndex_;

    /// <summary>
    /// Coroutine that loads the battle scene additively so the overworld stays loaded. It hides the
    /// overworld and starts the battle only once loading is done, because the BattleSystem it looks
    /// up lives in the loaded scene.
    /// </summary>
    public static IEnumerator OpenBattleScene(List<Entity> playerEntities, List<Entity> computerEntities, MusicManager.MusicTrack battleTheme = MusicManager.MusicTrack.BATTLE)
    {
        AsyncOperation asyncLoading = SceneManager.LoadSceneAsync("Battle", LoadSceneMode.Additive);
        while (!asyncLoading.isDone)
        {
            yield return null;
        }
        GameObject overworldParentObject = OverworldManager.instance.gameObject.transform.parent.gameObject;
        overworldParentObject.SetActive(false);
        BattleSystem battleSystem = FindObjectOfType<BattleSystem>();
        battleSystem.StartBattle(playerEntities, computerEntities, battleTheme);
    }

    public void StartBattle(List<Entity> playerEntities, List<Entity> computerEntities, MusicManager.MusicTrack battleTheme = MusicManager.MusicTrack.BATTLE)
    {
        Canvas sceneCanvas = FindObjectOfType<Canvas>();
        // Half the canvas size; subtracting it turns a screen point measured from the bottom-left
        // corner into an offset from the canvas center.
        Vector3 screenOffset = sceneCanvas.GetComponent<RectTransform>().sizeDelta * 0.5f;

        for (int i = 0; i < playerEntities.Count; ++i)
        {
            Transform fighterTransform = Instantiate(playerFighterPrefab);
            fighterTransform.SetParent(transform, false);
            // Stacks the party vertically around zero: with 3 fighters, i = 0, 1, 2 give y = -1,
            // 0, 1 times verticalSpace. Players stand on the positive-x side and computer fighters
            // on the negative side.
            Vector3 position = new Vector3(horizontalSpace * 0.5f, (0.5f * (1 - playerEntities.Count) + i) * verticalSpace);
            fighterTransform.localPosition = position;

            Fighter fighter = fighterTransform.GetComponent<Fighter>();
            playerParty_.Add(fighter);

            Transform statsDisplayTransform = Instantiate(fighterStatsDisplayPrefab);
            statsDisplayTransform.SetParent(sceneCanvas.transform, false);
            // Places the stats panel beside the fighter on screen, to its right here and to its
            // left for computer fighters.
            statsDisplayTransform.localPosition = Camera.main.WorldToScreenPoint(fighter.transform.position + Vector3.right * statDisplayOffset) - screenOffset;

            FighterStatsDisplay statsDisplay = statsDisplayTransform.GetComponent<FighterStatsDisplay>();
            statsDisplay.fighter = fighter;

            fighter.entity = playerEntities[i];
            // Player fighters take orders from the shared input handler; computer fighters keep
            // whatever provider their prefab already has.
            fighter.instructionProvider = playerInputHandler;

            fighterTransform.gameObject.name = fighter.entity.name;
        }
        for (int i = 0; i < computerEntities.Count; ++i)
        {
            Transform fighterTransform = Instantiate(computerFighterPrefab);
            fighterTransform.SetParent(transform, false);
            Vector3 position = new Vector3(horizontalSpace * -0.5f, (0.5f * (1 - computerEntities.Count) + i) * verticalSpace);
            fighterTransform.localPosition = position;

            Fighter fighter = fighterTransform.GetComponent<Fighter>();
            computerParty_.Add(fighter);

            Transform statsDisplayTransform = Instantiate(fighterStatsDisplayPrefab);
            statsDisplayTransform.SetParent(sceneCanvas.transform, false);
            statsDisplayTransform.localPosition = Camera.main.WorldToScreenPoint(fighter.transform.position + Vector3.left * statDisplayOffset) - screenOffset;

            FighterStatsDisplay statsDisplay = statsDisplayTransform.GetComponent<FighterStatsDisplay>();
            statsDisplay.fighter = fighter;

            fighter.entity = computerEntities[i];

            fighterTransform.gameObject.name = fighter.entity.name;
        }

        // Sort all fighters by their speed stat
        fighters_.AddRange(playerParty_);
        fighters_.AddRange(computerParty_);
        // Sorts by descending speed, so speeds 5 and 8 put the 8 first. List.Sort is not stable,
        // so fighters with equal speed have no guaranteed order.
        fighters_.Sort((lhs, rhs) => { return rhs.entity.speed - lhs.entity.speed; });

        // Reset turn order and start first turn
        fighterIndex_ = 0;

        // Remove from battle any participant who were already default-killed
        for (int i = fighters_.Count - 1; i >= 0; --i)
        {
            // Walks backwards so removing an entry doesn't shift the ones still to be checked.
            // Entities that enter with no health never get a turn and are hidden like fighters
            // that die in battle.
            Fighter fighter = fighters_[i];
            if (fighter.entity.hp < float.Epsilon)
            {
                RemoveFromBattle(fighter);
            }
        }

        // Play battle music
        if (MusicManager.instance != null)
        {
            MusicManager.instance.PlayTrack(battleTheme);
        }

        // The first turn goes to index 0, the fastest fighter still standing.
        StartCoroutine(BeginTurn());
    }

    public void RemoveFromBattle(Fighter fighter)
    {
        int index = fighters_.IndexOf(fighter);

        fighters_.RemoveAt(index);
        // Keeps fighterIndex_ on the same fighter after the removal: with fighterIndex_ 3 and the
        // removed fighter at 1, the index drops to 2.
        if (fighterIndex_ > index)
        {
            fighterIndex_--;
        }

        // Remove from appropriate party
        if (playerParty_.Contains(fighter))
        {
            playerParty_.Remove(fighter);
        }
        else
        {
            computerParty_.Remove(fighter);
        }

        // Hide fighter
        fighter.gameObject.SetActive(false);

        Debug.Log(fighter.name + " was removed from battle");
    }

    public List<Fighter> GetFighterAllies(Fighter caster)
    {
        // Returns the live party list rather than a copy, so a caller that reorders it changes the
        // party itself.
        return playerParty_.Contains(caster) ? playerParty_ : computerParty_;
    }

    public List<Fighter> GetFighterEnemies(Fighter caster)
    {
        return playerParty_.Contains(caster) ? computerParty_ : playerParty_;
    }

    /// <summary>
    /// Pauses briefly before each turn. The fighter calls EndTurn when its action is over, which
    /// starts the next turn.
    /// </summary>
    private IEnumerator BeginTurn()
    {
        yield return new WaitForSeconds(0.5f);
        fighters_[fighterIndex_].BeginTurn(EndTurn);
    }

    private void EndTurn()
    {
        // Advances before the end check; the modulo wraps from the slowest fighter back to the
        // fastest.
        fighterIndex_ = (fighterIndex_ + 1) % fighters_.Count;
        if (playerParty_.Count == 0 || computerParty_.Count == 0)
        {
            CloseBattleScene();
        }
        else
        {
            StartCoroutine(BeginTurn());
        }
    }

    public void CloseBattleScene()
    {
        // Stop the overworld code from dangling in the wind
        if (SceneManager.sceneCount == 1)
        {
            // A single loaded scene means the battle was started on its own, with no overworld to
            // return to, so the battle scene stays open.
            Debug.Log("Overworld is not loaded.");
            return;
        }

        // Uses the default single-scene load, so the game-over scene replaces every loaded scene,
        // the overworld included.
        if (playerParty_.Count == 0)
        {
            // Battle loss
            SceneManager.LoadScene("GameOver");
        }
        else
        {
            // On a win only the battle scene is unloaded, and the overworld that was deactivated
            // on entry is switched back on.
            SceneManager.UnloadScene("Battle");

            // Play victory tune
            SoundEffectManager.instance.PlaySound(SoundEffectManager.SoundEffect.VICTORY);

            // Resume background track
            if (MusicManager.instance != null)
            {
                MusicManager.instance.PlayTrack(MusicManager.MusicTrack.DUNGEON);
            }

            GameObject overworldParentObject = OverworldManager.instance.gameObject.transform.parent.gameObject;
            overworldParentObject.SetActive(true);

            // Stop the player's movement after battle
            GameObject player = GameObject.FindGameObjectWithTag("Player");
            // Clears the moving flag on the player's MovingObject before control returns to the
            // overworld.
            player.GetComponent<MovingObject>().isMoving = false;
        }
    }
}
