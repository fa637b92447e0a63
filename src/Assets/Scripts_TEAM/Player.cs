/*
 * Holds the party, which DungeonScene fills and sends into battle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    public List<Entity> entities = new List<Entity>();
}
