/*
 * Holds the settings a level is generated from: size in tiles, tileset, rooms, items and
 * probabilities. DungeonScene sets the seed, tileset, rooms, enemies, door and key, and leaves the
 * rest at these defaults.
 */
using UnityEngine;

public class GenerationTemplateData : ScriptableObject {
    public int seed = -1;
    public int width = 40;
    public int height = 30;
    public Sprite[] tileset;
    public CustomRoomData[] customRooms;
    public ItemData[] enemies;
    public ItemData doorData;
    public ItemData doorKeyData;
    public int cutoutDepthThreshold = 2;
    public float splitProbability = 0.5f;
    public float customRoomProbability = 0.8f;
    public float randomRoomProbability = 0.5f;
    public float spawnProbability = 0.05f;
}
