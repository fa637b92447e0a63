/// <summary>
/// An item opened by another item, as DungeonScene's door is opened by its key.
/// </summary>
public class UnlockableItem : ItemData {
    public ItemData keyToUnlock;
}
