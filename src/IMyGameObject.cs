using UnityEngine;

/// <summary>
/// 碰撞基底
/// </summary>
public abstract class IMyGameObject : MonoBehaviour
{
    //碰撞半徑
    public float fModelRadius = 0.5f;
    //碰撞高度
    public float fModelHigh = 1.8f;
}
