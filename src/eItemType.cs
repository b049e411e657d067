/// <summary>
/// Itemsheet ItemType values; 5 marks the chapter unlock items.
/// </summary>
public enum eItemType
{
    Unlock = 5,
}
