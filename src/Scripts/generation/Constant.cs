/// <summary>
/// Size of one grid tile in world units, used when placing spawned items.
/// </summary>
public static class Constant {
    public const float tileWidth = 1.0f;
    public const float tileHeight = 1.0f;
}
