/// <summary>
/// Skills fired by scripted events rather than by a hero's skill list.
/// </summary>
public class WeaponStaticData
{
    /// <summary>
    /// Cast to int as skilltable IDs.
    /// </summary>
    public enum WeaponID
    {
        KillAll_atk00 = 80000,
        NormalAtkOfMoon3 = 85012,
    }
}
