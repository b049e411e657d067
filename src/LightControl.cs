/*
 * Drives a light, or the scene's ambient intensity when no light is assigned, from the player's
 * movement. Start records the original or target values that later blending needs. For the three
 * distance-based types, Update waits 10 seconds and then runs one blend step about every 0.05
 * seconds, mixing stored values by how close the player is. Trigger entry handles one-shot
 * actions: switching the light, enabling or disabling other objects, and setting the shadow type.
 * Trigger stay copies a target light's settings once and then deactivates this object.
 */
using UnityEngine;

public class LightControl : MonoBehaviour {

	public LightControlParameter Parameter;

	/// <summary>
	/// Values read once from TargetLight in Start. A blend rate of 1 reaches these values.
	/// </summary>
	Quaternion m_TargetRot;
	float m_TargetIntensity;
	Vector3 m_TargetCol_RGB;
	float m_TargetCol_A;

	/// <summary>
	/// Values read once from LastTargetLight. A blend rate of 0 gives these values.
	/// </summary>
	Quaternion m_LastRot;
	float m_LastIntensity;
	Vector3 m_LastColor_RGB;
	float m_LastColor_A;
	
	/// <summary>
	/// True when the original intensity is at or above Parameter.Intensity, so nearing the player
	/// dims toward it; otherwise nearing brightens.
	/// </summary>
	bool m_isDarken;
	float m_originalIntensity;

	bool m_isShadowFade;
	float m_originalShadowStrength;
		
	// Use this for initialization
	void Start () {
		// With no MainLight, every type falls through to ambient mode below.
		if (Parameter.MainLight != null) {
			if (Parameter.Type == MyLightControlType.CloserThickShadowStrength) {
				m_originalShadowStrength = Parameter.MainLight.shadowStrength;
				if(m_originalShadowStrength >= Parameter.ShadowStrength)
					m_isShadowFade = true;
			}
			else if(Parameter.Type == MyLightControlType.CloserColorAndIntensity){
				// Needs both TargetLight and LastTargetLight assigned. Later changes to those
				// lights are not followed.
				m_TargetRot = Parameter.TargetLight.transform.rotation;
				m_TargetIntensity = Parameter.TargetLight.intensity;
				m_TargetCol_RGB = new Vector3(Parameter.TargetLight.color.r, Parameter.TargetLight.color.g, Parameter.TargetLight.color.b);
				m_TargetCol_A = Parameter.TargetLight.color.a;

				m_LastRot = Parameter.LastTargetLight.transform.rotation;
				m_LastIntensity = Parameter.LastTargetLight.intensity;
				m_LastColor_RGB = new Vector3(Parameter.LastTargetLight.color.r, Parameter.LastTargetLight.color.g, Parameter.LastTargetLight.color.b);
				m_LastColor_A = Parameter.LastTargetLight.color.a;
			}
			else {
				m_originalIntensity = Parameter.MainLight.intensity;
				if(m_originalIntensity >= Parameter.Intensity)
					m_isDarken = true;
			}
		}
		else {
			m_originalIntensity = RenderSettings.ambientIntensity;
			if(m_originalIntensity >= Parameter.Intensity)
				m_isDarken = true;
		}	
	}

	/// <summary>
	/// The first countdown lasts 10 seconds. Each later step is re-armed at 0.05 and runs once the
	/// timer drops below zero.
	/// </summary>
	float m_timer = 10;
	// Update is called once per frame
	void Update () {
		if (Parameter.Type != MyLightControlType.CloserLight
			&& Parameter.Type != MyLightControlType.CloserThickShadowStrength 
			&& Parameter.Type != MyLightControlType.CloserColorAndIntensity )
				return;
		if (m_timer >= 0) 
			m_timer -= Time.deltaTime;
		else {
			if(Parameter.Type == MyLightControlType.CloserLight)
				UpdateLightIntensity();
			else if(Parameter.Type == MyLightControlType.CloserThickShadowStrength)
				UpdateShadowStrength();
			else if(Parameter.Type == MyLightControlType.CloserColorAndIntensity)
				UpdateColorAndIntensity();
			m_timer = 0.05f;
		}
	}

	void OnTriggerEnter(Collider col){
		if (col.CompareTag("Player")) {

			// 開關燈
			if(Parameter.Type == MyLightControlType.CloseLight){
				// A missing MainLight means ambient light is switched off instead.
				if(Parameter.MainLight != null){
					Parameter.MainLight.gameObject.SetActive(false);
				}
				else
					RenderSettings.ambientIntensity = 0;
			}
			else if(Parameter.Type == MyLightControlType.OpenLightn){
				if(Parameter.MainLight != null){
					Parameter.MainLight.gameObject.SetActive(true);
				}
				else
					RenderSettings.ambientIntensity = m_originalIntensity;
			}
			else if(Parameter.Type == MyLightControlType.CloseOtherLightControl){
				for(int i = 0 ; i < Parameter.LightControls.Length ; i++){
					if(Parameter.LightControls[i] != null){
						Parameter.LightControls[i].gameObject.SetActive(false);
					}
				}
			}
			else if(Parameter.Type == MyLightControlType.OpenOtherLightControl){
				for(int i = 0 ; i < Parameter.LightControls.Length ; i++){
					if(Parameter.LightControls[i] != null){
						Parameter.LightControls[i].gameObject.SetActive(true);
					}
				}
			}
			else if(Parameter.Type == MyLightControlType.SetShadow){
				if(Parameter.MainLight != null){
					Parameter.MainLight.shadows = Parameter.ShadowType;
				}
			}
		}
	}

	void OnTriggerStay(Collider col){
		if (col.CompareTag("Player")) {

			// Applies once, because the object deactivates itself even when MainLight is null.
			if(Parameter.Type == MyLightControlType.SetColorAndIntensity){
				if(Parameter.MainLight != null){
					Parameter.MainLight.color = Parameter.TargetLight.color;
					Parameter.MainLight.intensity = Parameter.TargetLight.intensity;
					Parameter.MainLight.transform.rotation = Parameter.TargetLight.transform.rotation;
				}
				gameObject.SetActive(false);
			}
		}
	}

	void UpdateLightIntensity(){
		if(MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player != null){
			Vector3 playerPos = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.transform.position;
			Vector3 selfPos = this.transform.position;
			// With y and z cleared, only the x offset counts as distance.
			playerPos.z = playerPos.y = selfPos.z = selfPos.y = 0;
			float newDist = Vector3.Distance(playerPos, selfPos);
			if(newDist <= Parameter.Dis){
				if(m_isDarken){
					if(Parameter.MainLight != null){
						// Example: original 1.0, Intensity 0.2, Dis 10, distance 4 gives rate 0.6,
						// so 1.0 − 0.8 × 0.6 = 0.52.
						Parameter.MainLight.intensity = m_originalIntensity - (m_originalIntensity - Parameter.Intensity) * ((Parameter.Dis - newDist) / Parameter.Dis);
					}
					else
						RenderSettings.ambientIntensity = m_originalIntensity - (m_originalIntensity - Parameter.Intensity) * ((Parameter.Dis - newDist) / Parameter.Dis);
				}
				else{
					if(Parameter.MainLight != null){
						// Example: original 0.5, Intensity 2, Dis 10. A distance of 4 gives 1.2. A
						// distance of 8 gives 0.4, which is clamped up to 0.5.
						float tempLightIntensity = Parameter.Intensity * ((Parameter.Dis - newDist) / Parameter.Dis);
						Parameter.MainLight.intensity = (tempLightIntensity >= m_originalIntensity) ? tempLightIntensity : m_originalIntensity;
					}
					else{
						float tempLightIntensity = Parameter.Intensity * ((Parameter.Dis - newDist) / Parameter.Dis);
						RenderSettings.ambientIntensity = tempLightIntensity >= m_originalIntensity ? tempLightIntensity : m_originalIntensity;
					}
				}
			}
			else{
				// Outside the range, the original value is restored, and only written when it
				// differs.
				if(Parameter.MainLight != null){
					if(Parameter.MainLight.intensity != m_originalIntensity)
						Parameter.MainLight.intensity = m_originalIntensity;
				}
				else if(RenderSettings.ambientIntensity != m_originalIntensity)
					RenderSettings.ambientIntensity = m_originalIntensity;
			}
		}
	}

	void UpdateShadowStrength(){
		if(Parameter.MainLight == null)
			return;
		if(MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player != null){
			Vector3 playerPos = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.transform.position;
			Vector3 selfPos = this.transform.position;
			playerPos.z = playerPos.y = selfPos.z = selfPos.y = 0;
			float newDist = Vector3.Distance(playerPos, selfPos);
			if(newDist <= Parameter.Dis){
				// Uses the same fade or raise scheme as the intensity blend, applied to
				// shadowStrength.
				if(m_isShadowFade)
					Parameter.MainLight.shadowStrength = m_originalShadowStrength - (m_originalShadowStrength - Parameter.ShadowStrength) * ((Parameter.Dis - newDist) / Parameter.Dis);
				else{
					float tempShadowStrength = Parameter.ShadowStrength * ((Parameter.Dis - newDist) / Parameter.Dis);
					Parameter.MainLight.shadowStrength = tempShadowStrength >= m_originalShadowStrength ? tempShadowStrength : m_originalShadowStrength;
				}
			}
			else{
				if(Parameter.MainLight.shadowStrength != m_originalShadowStrength)
					Parameter.MainLight.shadowStrength = m_originalShadowStrength;
			}
		}
	}

	void UpdateColorAndIntensity(){
		if(Parameter.MainLight == null || MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player == null)
			return;
		Vector3 playerPos = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player.transform.position;
		Vector3 selfPos = this.transform.position;
		// Only y is cleared, so distance is measured on the x–z plane. Outside Dis nothing is
		// reset, and the last blended state remains.
		playerPos.y = selfPos.y = 0;
		float newDist = Vector3.Distance(playerPos, selfPos);
		if(newDist <= Parameter.Dis){
			// Example: Dis 10 and distance 2.5 give 0.75, three quarters of the way from the last
			// values to the target values.
			float rate = (Parameter.Dis - newDist) / Parameter.Dis;

			float fIntensity = (m_TargetIntensity - m_LastIntensity) * rate;
			Parameter.MainLight.intensity = m_LastIntensity + fIntensity;

			Vector3 rgbOffset = (m_TargetCol_RGB - m_LastColor_RGB) * rate;
			float alphaOffset = (m_TargetCol_A - m_LastColor_A) * rate;
			Parameter.MainLight.color = new Color(m_LastColor_RGB.x + rgbOffset.x, m_LastColor_RGB.y + rgbOffset.y, m_LastColor_RGB.z + rgbOffset.z, m_LastColor_A + alphaOffset);

			Parameter.MainLight.transform.rotation = Quaternion.Slerp(m_LastRot, m_TargetRot, rate);
		}
	}
}
