/*
 * Eases a camera toward a target plus an offset and an extra Movement, can aim it at a point
 * between the target and a lookat transform, and shakes its first child. Start fixes offset and
 * may lower the resolution, and FixedUpdate then follows and aims. The OnMovementOffset methods
 * build Movement, and the boss and tween methods change offset and rotation. OnShakeCamera writes
 * ShakeOffset, which Update applies to the child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraFollow : MonoBehaviour
{
	public Transform target, lookat;
	Vector3 offset;
	/// <summary>
	/// Extra displacement built by the OnMovementOffset methods and added to offset on every
	/// physics step.
	/// </summary>
	Vector3 Movement;

	public float smoothing = 5f;
	[SerializeField] bool isInitStartPos;
    [SerializeField] public Vector3 PositiveOffset, NegativeOffset, HeightOffset;
    Vector3 Z_Offset = new Vector3(0,0,-3);
    public Vector3 ShakeOffset;
    Vector3 appliedShake;
    bool isBossCamera, isSetNewTransfer;
	//位移平滑
	public bool IsFollow = true;
	[SerializeField] float fSpeed = 1f;
	/// <summary>
	/// Blend factors kept in [-1, 1]: fValue chooses between NegativeOffset and PositiveOffset, and
	/// fValueZ scales Z_Offset.
	/// </summary>
	float fValue, fValueZ;
	//視角平滑
	float lastCenterOffset = 0.7f;
	float prevMarkScale = 1f;
	public float markScale = 1f;


	void Start()
	{
		// With isInitStartPos the scene position is read as the offset itself, so the camera
		// starts at target position plus that vector.
		if( isInitStartPos )
		{
			offset = transform.position;
			transform.position = target.position + offset;	
		}
		else
		{
			offset = transform.position - target.position;
		}

		// The native size is saved only while either key is still 0, so the first screen size
		// stays stored after SetResolution changes Screen.width.
		if (PlayerPrefs.GetFloat("NativeWidth",0) == 0 || PlayerPrefs.GetFloat("NativeHeight",0) == 0 )
		{
			PlayerPrefs.SetFloat("NativeWidth", Screen.width);
			PlayerPrefs.SetFloat("NativeHeight", Screen.height);
		}

		var cam =GetComponent<Camera>();
		if(cam != null)
		{
			if (gameObject.CompareTag("MainCamera"))
			{
				// At quality level 2 or lower with a stored height up to 720, the main camera
				// drops to 960x540 but keeps the stored native aspect; other cameras only take
				// that aspect.
				if (QualitySettings.GetQualityLevel() <= 2 && PlayerPrefs.GetFloat("NativeHeight") <= 720)
				{
					Debug.Log("降低解析度---------------------------------------------------------------------");
					Screen.SetResolution(960 , 540, true);
					cam.aspect = PlayerPrefs.GetFloat("NativeWidth") / PlayerPrefs.GetFloat("NativeHeight");
				}
			}
			else
			{
				if (QualitySettings.GetQualityLevel() <= 2 && PlayerPrefs.GetFloat("NativeHeight") <= 720)
				{
					cam.aspect = PlayerPrefs.GetFloat("NativeWidth") / PlayerPrefs.GetFloat("NativeHeight");
				}
			}
		}

    }
    //物理更新補正平滑鏡頭移動
    void FixedUpdate()
	{
		if(!IsFollow)
		{
			return;
		}

		Vector3 nextPos = target.position + offset + Movement;
		// Inside FixedUpdate Time.deltaTime is the fixed step, so smoothing 5 with a 0.02 step
		// covers 10% of the remaining gap each step.
		transform.position = Vector3.Lerp(transform.position, nextPos, smoothing * Time.deltaTime);

		if( lookat != null )
		{
			//鏡頭與角色之間的方向
			Vector3 cameraToTarget = lookat.position - transform.position;
			cameraToTarget.y = 0;
			cameraToTarget.Normalize();

            //角色與目標物之間的方向
            Vector3 playerToTarget = lookat.position - target.position;
			playerToTarget.y = 0;
			playerToTarget.Normalize();

			float angle1 = Vector3.Angle(cameraToTarget, Vector3.forward);
			float angle2 = Vector3.Angle(playerToTarget, Vector3.forward);

            var centerOffset = angle1 / angle2;

			bool useLastOffset = false;
            // The ratio of the flat angles is kept only when both are at least 2.5 degrees, they
            // differ and angle1 is the smaller one; otherwise the last kept value is reused.
            if (angle1 == angle2 || angle1 == 0 || angle2 == 0 || centerOffset == float.PositiveInfinity )
            {
				useLastOffset = true;
            }
            else if (centerOffset > 1f)
            {
				useLastOffset = true;
            }
			else if (angle1 < 2.5f || angle2 < 2.5f)
			{
				useLastOffset = true;
			}

			if (useLastOffset)
			{
				centerOffset = lastCenterOffset;
			}
			else
			{
				// The kept ratio is clamped to [0.6, 1]: 30/60 gives 0.5, which is raised to 0.6.
				centerOffset = centerOffset < 0.6f ? 0.6f : centerOffset;
				centerOffset = centerOffset > 1f ? 1f : centerOffset;		
				lastCenterOffset = centerOffset;
			}			
            // markScale closes its gap to centerOffset at that rate per second, so from 1 toward
            // 0.75 with a 0.02 step it becomes 0.995.
            markScale += (centerOffset - prevMarkScale) * Time.deltaTime;
            prevMarkScale = markScale;

            //中心位置
            Vector3 centerPos = Vector3.Lerp(lookat.position, target.position, markScale);

            // The look point sits markScale of the way from lookat to target: at 1 it is the
            // target itself, at 0.6 it is 60% along, and it is raised by HeightOffset.
            transform.LookAt(centerPos + HeightOffset, Vector3.up);
        }

    }
    void Update()
    {
        if(ShakeOffset != appliedShake)
        {
            // Moves the first child, not this transform, so the shake adds on top of the follow
            // position; the offset already applied is taken back, so the child returns to rest.
            transform.GetChild(0).Translate(ShakeOffset - appliedShake);
            appliedShake = ShakeOffset;
        }        
    }
    #region 鏡頭視角轉換
    public void OnSetBossCamera()
    {
        // Nothing here clears isBossCamera, so only the first call has an effect.
        if (isBossCamera)
        {
            return;
        }
        isBossCamera = true;

        if ((int)PlayerSaveData.s_PlayerData.NowChapterID == (int)GameAllStageChapter.Chapter5)
        {
            transform.Rotate(-9.5322f, -5.464f, 2.4564f);
        }
        else
        {
            offset += new Vector3(0, -2.5f, 0);
            transform.Rotate(-15f, 0, 0);
        }

    }
	public void OnSetOffsetAndRot(Vector3 cameraOffset, Vector3 eulerAngles)
	{
        if (isSetNewTransfer)
        {
            return;
        }

        isSetNewTransfer = true;

        Vector3 newOffset = offset + cameraOffset;

		// Calls made during this one-second tween are ignored. On completion the tween writes the
		// precomputed newOffset, so the final value is exact, and it clears the guard.
		LeanTween.value(gameObject, offset, offset + cameraOffset, 1).
				  setLoopOnce().
				  setEase(LeanTweenType.linear).
				  setOnUpdate((Vector3 v3) => { offset = v3; }).
		          setOnComplete(()=> { offset = newOffset; isSetNewTransfer = false; } );

        LeanTween.rotate(gameObject, eulerAngles, 1).setLoopOnce().setEase(LeanTweenType.linear);
	}
	#endregion
	#region 移動座標位移
	public void OnMovementOffset(bool isAddH, float acceleration, bool isAddV, float accelerationV)
	{
		// While isAddH is true, fValue grows by fSpeed times acceleration per second; with fSpeed
		// 1, acceleration 2 and a 0.02 step that is 0.04 per call. Otherwise it decays by its own
		// fraction, so 0.5 becomes 0.49.
		if (isAddH == true )
		{
			fValue += fSpeed * acceleration * Time.deltaTime;
		}
		else
		{
			fValue -= fValue * fSpeed * Time.deltaTime;
		}

		if (isAddV == true )
		{
			fValueZ += fSpeed * 0.5f * accelerationV * Time.deltaTime;
		}
		else
		{
			fValueZ -= fValueZ * fSpeed * 0.5f * Time.deltaTime;
		}

		fValue = Mathf.Clamp(fValue , -1f , 1f);
		fValueZ = Mathf.Clamp(fValueZ, -1f, 1f);

		if (fValue >= 0)
		{
			Movement = Vector3.Lerp(Vector3.zero, PositiveOffset, fValue);
		}
		else
		{
			Movement = Vector3.Lerp(Vector3.zero, NegativeOffset, -fValue);
		}

		if (fValueZ >= 0)
		{
			Movement += Vector3.Lerp(Vector3.zero, Vector3.zero, fValue);
		}
		else
		{
			// A negative fValueZ pulls the camera back along Z_Offset, so -0.5 adds (0, 0, -1.5).
			Movement += Vector3.Lerp(Vector3.zero, Z_Offset, -fValueZ);
		}
	}

	/// <summary>
	/// Moves only the Z factor, at full fSpeed, and replaces Movement, so any horizontal part from
	/// OnMovementOffset is gone until that method runs again.
	/// </summary>
	public void OnMovementOffsetZ(bool isAdd, float acceleration = 0f)
	{
		if (isAdd == true)
		{
			fValueZ += fSpeed * acceleration * Time.deltaTime;
		}
		else
		{
			fValueZ -= fValueZ * fSpeed * Time.deltaTime;
		}
		
		fValueZ = Mathf.Clamp(fValueZ, -1f, 1f);

		if (fValueZ >= 0)
		{
			Movement = Vector3.Lerp(Vector3.zero, Vector3.zero, fValue);
		}
		else
		{
			Movement = Vector3.Lerp(Vector3.zero, Z_Offset, -fValueZ);
		}
	}
	#endregion
	#region 鏡頭震動
	public void OnShakeCamera(Vector3 amount, float time)
    {
        StartCoroutine(IShakeCamera(amount,time));
	}

    /// <summary>
    /// Alternates one frame of random offset with one frame of zero until t runs out, and ends at
    /// zero so Update returns the child to rest.
    /// </summary>
    IEnumerator IShakeCamera(Vector3 amount, float time)
    {
        var t = time;

        while (t > 0)
        {
            ShakeOffset.x = RandomShake(ShakeOffset.x, amount.x);
            ShakeOffset.y = RandomShake(ShakeOffset.y, amount.y);
            ShakeOffset.z = RandomShake(ShakeOffset.z, amount.z);

            t -= Time.deltaTime;
            yield return null;
            ShakeOffset = Vector3.zero;
            yield return null;
        }

        ShakeOffset = Vector3.zero;
    }

    /// <summary>
    /// Picks the side opposite the current value: a negative value gives [0, amount], a positive
    /// one gives [-amount, 0], and zero allows either side.
    /// </summary>
    float RandomShake(float value, float amount)
    {
        if (value < 0)
        {
            return Random.Range(0, amount);
        }
        else if(value == 0)
        {
            return Random.Range(-amount, amount);
        }
        else
        {
            return Random.Range(-amount, 0);
        }
    }
	#endregion

}
