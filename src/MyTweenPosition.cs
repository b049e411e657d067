/*
 * Moves its object's local position in one of two modes chosen by isPingPong. One mode is a
 * sine-driven swing between fromPos and toPos. The other is a straight move toward toPos that
 * restarts each time the object is enabled.
 */
using UnityEngine;

public class MyTweenPosition : MonoBehaviour {
	
	public bool isOnce = false;
	public bool isPingPong = false;
	/// <summary>
	/// Sine phase in radians; it grows by speed every second.
	/// </summary>
	private float value = 0;
	
	[SerializeField]
	private Vector3 fromPos = Vector3.zero;
	[SerializeField]
	private Vector3 toPos = Vector3.zero;
	[SerializeField]
	private int times = 4;
	
	private Vector3 origin;
	
	private bool isInit = false;
	
	void Awake () {
		origin = transform.localPosition;
		isInit = true;
	}
	
	void Update () {
		if(isPingPong){
			value += speed * Time.deltaTime;
			
			Vector3 sub = fromPos - toPos;	
			// At phase 0 the factor is 0.5, which puts the object midway. At π/2 it reaches
			// fromPos, and at 3π/2 it reaches toPos.
			transform.localPosition =  toPos + ((1+Mathf.Sin(value)) * 0.5f) * sub;
			
			// times is compared with the raw phase, not with a count of cycles. With times 4, the
			// object disables after 4 radians, about 0.64 of one full swing.
			if(isOnce && value > times){
				gameObject.SetActive(false);
			}
			
		}else if(isChangePosition){
			
			if(transform.localPosition.AlmostEquals(toPos,speed * Time.deltaTime * 5)){
				isChangePosition = false;
			}	
			// Outside ping-pong mode, each axis moves toward its part of toPos at speed units a
			// second. Movement stops once within speed*dt*5 of toPos.
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(Mathf.MoveTowards(p.x, toPos.x, speed * Time.deltaTime), Mathf.MoveTowards(p.y, toPos.y, speed * Time.deltaTime), Mathf.MoveTowards(p.z, toPos.z, speed * Time.deltaTime));
		}
	}
	
	private bool isChangePosition = false;
	private float sign = 1;
	public float speed;
	
	void OnEnable(){
		if(isInit){
			if(isOnce){
				value = 0;
				// With isOnce, each enable restarts at fromPos with phase 0, and on the next
				// Update the sine places the object near the midpoint.
				transform.localPosition = fromPos;
			}
			if(!isPingPong){
				isChangePosition = true;
				sign = transform.localPosition.magnitude > toPos.magnitude ? -1 : 1;
			}
		}
	}
}
