/*
 * An empty component with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
#pragma warning disable 0649

public class TaskTipsUI : MonoBehaviour {

   
}
