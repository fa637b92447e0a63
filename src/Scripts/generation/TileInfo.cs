/// <summary>
/// One generated grid cell: its kind, a sprite variation, and any item on it. isWall counts all
/// three wall kinds. ToString gives '#' for walls and '.' otherwise, which DungeonScene.LevelText
/// prints.
/// </summary>
public class TileInfo {
    public enum Type { CorridorWall, RoomWall, HardenedWall, RoomFloor, CorridorFloor }

    public Type type;
    public int variation;
    public ItemData content;

    public TileInfo(Type type, int variation, ItemData content = null) {
        this.type = type;
        this.variation = variation;
        this.content = content;
    }

    public bool isWall() {
        return type == Type.CorridorWall || type == Type.RoomWall || type == Type.HardenedWall;
    }

    // one character per tile, for debugLog
    public override string ToString() {
        return isWall() ? "#" : ".";
    }
}
