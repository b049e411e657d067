/// <summary>
/// Itemsheet CharacterType values of the heroes; the same numbers as
/// CharacterManagerControl.CharacterTag.
/// </summary>
public enum Character
{
    Saltoo = 1,
    Shiya = 2,
}
