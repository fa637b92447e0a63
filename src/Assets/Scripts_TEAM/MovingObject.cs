/*
 * Holds one flag, which DungeonScene.StartEncounter sets before opening a battle.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour
{
    public bool isMoving;
}
