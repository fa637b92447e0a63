/*
 * Builds tile sprites and caches them. SetTileSet swaps in the sub-tile sprites and empties the
 * cache. GetTile packs the four corner variations into one key and stitches a new texture only
 * when that key is missing. Awake publishes the newest copy as instance.
 */
using UnityEngine;
using System.Collections.Generic;

// Makes each tile's sprite from four sub-tile sprites of the tileset, once per combination
public class StitchedTileManager : MonoBehaviour {
    public static StitchedTileManager instance;

    private Sprite[] tileset;
    private Dictionary<int, Sprite> stitchedTiles = new Dictionary<int, Sprite>();

    void Awake() {
        instance = this;
    }

    public void SetTileSet(Sprite[] tileset) {
        this.tileset = tileset;
        // Cached sprites were stitched from the old tileset, so they must go.
        stitchedTiles.Clear();
    }

    // each argument is a sub-tile variation, 0 to 31
    public Sprite GetTile(int topLeft, int topRight, int bottomLeft, int bottomRight) {
        // Five bits per corner: 1, 2, 3, 4 gives 1 + 64 + 3072 + 131072 = 134209. Keys stay unique
        // only while each value is within 0 to 31.
        int key = topLeft | topRight << 5 | bottomLeft << 10 | bottomRight << 15;
        Sprite tile;
        if (!stitchedTiles.TryGetValue(key, out tile)) {
            // The size comes from sub-tile 0, and each corner is copied at its own full size into
            // one quarter, so all sub-tiles need this size.
            int width = (int) tileset[0].rect.width;
            int height = (int) tileset[0].rect.height;
            Texture2D texture = new Texture2D(2 * width, 2 * height);
            // Texture rows count up from the bottom, so the bottom corners go at y 0 and the top
            // ones at y height.
            copySubTile(tileset[bottomLeft], texture, 0, 0);
            copySubTile(tileset[bottomRight], texture, width, 0);
            copySubTile(tileset[topLeft], texture, 0, height);
            copySubTile(tileset[topRight], texture, width, height);
            texture.Apply();
            tile = Sprite.Create(texture, new Rect(0, 0, 2 * width, 2 * height), new Vector2(0.5f, 0.5f));
            tile.name = "Tile " + topLeft + "-" + topRight + "-" + bottomLeft + "-" + bottomRight;
            stitchedTiles[key] = tile;
        }
        return tile;
    }

    private void copySubTile(Sprite subTile, Texture2D texture, int x, int y) {
        Rect rect = subTile.rect;
        // Reads only the sprite's own rect, so sub-tiles cut from a shared texture copy just their
        // part.
        Color[] pixels = subTile.texture.GetPixels((int) rect.x, (int) rect.y, (int) rect.width, (int) rect.height);
        texture.SetPixels(x, y, (int) rect.width, (int) rect.height, pixels);
    }
}
