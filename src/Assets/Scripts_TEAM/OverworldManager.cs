/*
 * Sets up an overworld level. Awake publishes the newest copy as instance. Start first rebalances
 * the enemies, then generates the level from the template and builds it. SpawnItem places an
 * item's prefab at the tile coordinates times the tile size and parents it to this object, so tile
 * (3, 2) lands at (3, 2, 0).
 */
using UnityEngine;

public class OverworldManager : MonoBehaviour
{
    public static OverworldManager instance;

    public bool isBossLevel;
    public GenerationTemplateData generationTemplate;
    public DungeonLevelGenerator levelGenerator;
    public EnemyBalancer enemyBalancer;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        enemyBalancer.RebalanceEnemies();
        levelGenerator.generateLevel(generationTemplate);
        levelGenerator.instantiateLevel();
    }

    public void SpawnItem(int x, int y, ItemData item)
    {
        GameObject spawned = Instantiate(item.prefab, new Vector3(Constant.tileWidth * x, Constant.tileHeight * y, 0), Quaternion.identity);
        spawned.transform.SetParent(transform);
    }
}
