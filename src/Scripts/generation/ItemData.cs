using UnityEngine;

// What a tile holds: spawn point, exit, door, key, enemies
public class ItemData : ScriptableObject {
    public GameObject prefab;
}
