/// <summary>
/// Holds one inspector value, a summon animation delay, with no behaviour.
/// </summary>
public class EmitterSummonAnim : UnityEngine.MonoBehaviour
{
    public float SummonAnimDelay;
}
