/*
 * Switches a wall section: Awake caches child box colliders and adds a particle component, and
 * SetActive toggles both together.
 */
using UnityEngine;

public class SectionControl : MonoBehaviour {

	[Tooltip("編號(這是第幾道牆)")]
	public int m_number;

	private ActiveParticle particle;
	private BoxCollider[] colliders;

	void Awake(){
		colliders = GetComponentsInChildren<BoxCollider> ();
		particle = gameObject.AddComponent<ActiveParticle>();
	}

	public void SetActive(bool isOn){
		for (int i = 0; i < colliders.Length; i++)
			colliders [i].enabled = isOn;
		particle.time = 1.5f;
		particle.SetActive(isOn);
	}
}
