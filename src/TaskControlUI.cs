using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Has no members, so attaching it changes nothing.
/// </summary>
public class TaskControlUI : MonoBehaviour {
}
