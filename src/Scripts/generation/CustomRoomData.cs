/*
 * Holds a hand-made room as an asset. getTileArray turns the layout into TileInfo: walls get
 * variation 0 and floors variation 1. The result is indexed [column, row] with row 0 the top
 * layout line, so layout[j][i] lands at tiles[i, j]. The width comes from the first row.
 */
using UnityEngine;

public class CustomRoomData : ScriptableObject {
    public int currentlyInLevel = 0;
    public int limitPerLevel = 1;
    public bool allowSpawnAndExit = true;
    // rows from the top: '#' room wall, 'H' hardened wall, anything else room floor
    public string[] layout;

    public int GetWidth() {
        return layout[0].Length;
    }

    public int GetHeight() {
        return layout.Length;
    }

    public TileInfo[,] getTileArray() {
        TileInfo[,] tiles = new TileInfo[GetWidth(), GetHeight()];
        for (int i = 0; i < GetWidth(); i++) {
            for (int j = 0; j < GetHeight(); j++) {
                char c = layout[j][i];
                if (c == '#')
                    tiles[i, j] = new TileInfo(TileInfo.Type.RoomWall, 0);
                else if (c == 'H')
                    tiles[i, j] = new TileInfo(TileInfo.Type.HardenedWall, 0);
                else
                    tiles[i, j] = new TileInfo(TileInfo.Type.RoomFloor, 1);
            }
        }
        return tiles;
    }
}
