/// <summary>
/// Itemsheet ItemProperty values. Hp is 1 and consumables go up to 5; 6 to 9 are key items, so
/// Life and FruitTree come after them. The HUD aliases name the widget each type fills. Values
/// other than Hp follow the order of use and must match the Itemsheet data.
/// </summary>
public enum GameItemType
{
    Hp = 1,
    EquipmentAdd = 2,
    Sp = 3,
    Anger = 4,
    TimeItem = 5,
    Life = 10,
    FruitTree = 11,
    AddLife = TimeItem,
    AddPower = Sp,
    AddBurstValue = Anger,
}
