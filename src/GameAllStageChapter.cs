/// <summary>
/// Stage ids of the six chapters (stagetable ID).
/// </summary>
public enum GameAllStageChapter
{
    Chapter1 = 120001,
    Chapter2 = 120002,
    Chapter3 = 120003,
    Chapter4 = 120004,
    Chapter5 = 120005,
    Chapter6 = 120006,
}
