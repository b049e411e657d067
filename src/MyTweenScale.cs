/*
 * Scales its object's local scale in one of two modes chosen by isPingPong. One mode is a
 * sine-driven swing between fromSize and toSize. The other is a straight change toward toSize that
 * restarts each time the object is enabled.
 */
using UnityEngine;

public class MyTweenScale : MonoBehaviour {
	
	public bool isOnce = false;
	public bool isPingPong = false;
	/// <summary>
	/// Sine phase in radians; it grows by speed every second.
	/// </summary>
	private float value = 0;
	
	[SerializeField]
	private Vector3 fromSize = Vector3.one;
	[SerializeField]
	private Vector3 toSize = Vector3.one;
	[SerializeField]
	private int times = 4;
	
	private Vector3 origin;
	
	private bool isInit = false;
	
	void Awake () {
		origin = transform.localScale;
		isInit = true;
	}
	
	void Update () {
		if(isPingPong){
			value += speed * Time.deltaTime;
			
			Vector3 sub = fromSize - toSize;	
			// At phase 0 the factor is 0.5, giving the midway size. At π/2 it reaches fromSize,
			// and at 3π/2 it reaches toSize.
			transform.localScale =  toSize + ((1+Mathf.Sin(value)) * 0.5f) * sub;
			
			// The raw phase is compared with times. With times 4, the object disables after 4
			// radians, about 0.64 of one full swing.
			if(isOnce && value > times){
				gameObject.SetActive(false);
			}
		}else if(isChangeSize){
			
			if(transform.localScale.AlmostEquals(toSize,speed * Time.deltaTime * 5)){
				isChangeSize = false;
			}	
			// Outside ping-pong mode, each axis grows or shrinks toward its part of toSize at speed
			// units a second. Change stops once within speed*dt*5 of toSize.
			Vector3 s = transform.localScale;
			transform.localScale = new Vector3(Mathf.MoveTowards(s.x, toSize.x, speed * Time.deltaTime), Mathf.MoveTowards(s.y, toSize.y, speed * Time.deltaTime), Mathf.MoveTowards(s.z, toSize.z, speed * Time.deltaTime));
		}
	}
	
	private bool isChangeSize = false;
	private float sign = 1;
	public float speed;
	
	void OnEnable(){
		if(isInit){
			if(isOnce){
				value = 0;
				// With isOnce, each enable restarts at fromSize with phase 0, and on the next
				// Update the sine sets the scale near the midway size.
				transform.localScale = fromSize;
			}
			if(!isPingPong){
				isChangeSize = true;
				sign = transform.localScale.magnitude > toSize.magnitude ? -1 : 1;
			}
		}
	}
}
