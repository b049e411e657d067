using UnityEngine;

/// <summary>
/// In ping-pong mode, (1+sin)/2 swings the scale between toSize (sin -1) and fromSize (sin 1). With
/// isOnce, speed 2 and times 4, the object disables after 2 seconds.
/// </summary>
public class MyTweenScale : MonoBehaviour {
	
	public bool isOnce = false;
	public bool isPingPong = false;
	private float value = 0;
	
	[SerializeField]
	private Vector3 fromSize = Vector3.one;
	[SerializeField]
	private Vector3 toSize = Vector3.one;
	[SerializeField]
	private int times = 4;
	
	private Vector3 origin;
	
	private bool isInit = false;
	
	void Start () {
		origin = transform.localScale;
		isInit = true;
	}
	
	void Update () {
		if(isPingPong){
			value += speed * Time.deltaTime;
			
			Vector3 sub = fromSize - toSize;	
			transform.localScale =  toSize + ((1+Mathf.Sin(value)) * 0.5f) * sub;
			
			if(isOnce && value > times){
				gameObject.SetActive(false);
			}
		}else if(isChangeSize){
			
			if(transform.localScale.AlmostEquals(toSize,speed * Time.deltaTime * 5)){
				isChangeSize = false;
			}	
			// Outside ping-pong mode, all three axes grow or shrink equally. Change stops once
			// within speed*dt*5 of toSize, and the direction comes from OnEnable.
			transform.localScale += speed * sign * Time.deltaTime * Vector3.one;
		}
	}
	
	private bool isChangeSize = false;
	private float sign = 1;
	public float speed;
	
	void OnEnable(){
		// Skipped before Start has run, so the first enable neither resets nor starts the change.
		if(isInit){
			if(isOnce){
				value = 0;
				transform.localScale = fromSize;
			}
			if(!isPingPong){
				isChangeSize = true;
				sign = transform.localScale.magnitude > toSize.magnitude ? -1 : 1;
			}
		}
	}
}
