/*
 * Starts a test battle from entity data set in the inspector when the battle scene is played on
 * its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MockBattleInstantiator : MonoBehaviour
{
    public List<EntityData> playerEntityData;
    public List<EntityData> computerEntityData;

    private void Start()
    {
        // More than one loaded scene means OpenBattleScene brought the battle in and starts it
        // itself.
        if (SceneManager.sceneCount > 1)
        {
            return;
        }

        List<Entity> playerEntities = new List<Entity>();
        foreach (EntityData entityData in playerEntityData)
        {
            playerEntities.Add(new Entity(entityData));
        }
        List<Entity> computerEntities = new List<Entity>();
        foreach (EntityData entityData in computerEntityData)
        {
            computerEntities.Add(new Entity(entityData));
        }
        BattleSystem battleSystem = FindObjectOfType<BattleSystem>();
        battleSystem.StartBattle(playerEntities, computerEntities);
    }
}
