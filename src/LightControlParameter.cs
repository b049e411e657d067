/*
 * Inspector settings for LightControl. The fields that are read depend on Type.
 */
using UnityEngine;

[System.Serializable]
public class LightControlParameter {
	public Light MainLight;
	public float Intensity;
	public float Dis;
	public MyLightControlType Type;
	public GameObject[] LightControls;
	public LightShadows ShadowType;
	public float ShadowStrength;
	public Light TargetLight;
	public Light LastTargetLight;
}
