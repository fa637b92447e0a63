/*
 * A placed grid tile: its generated TileInfo plus its column and row.
 */
using UnityEngine;

public class Tile : MonoBehaviour {
    public TileInfo tileInfo;
    public int x;
    public int y;
}
