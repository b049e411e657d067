/*
 * Draws editor gizmos for an object: a forward line, a line and distance to a destination, wire
 * shapes, and a line to a look point blended like the follow camera's but with a 1-degree floor.
 * The angles and mark are exposed as serialized fields. OnDrawGizmos updates fAngle on every
 * repaint and, with isShowEditMode set, draws the selection gizmos even when the object is not
 * selected.
 */
using UnityEngine;

public class DebugDrawLine : MonoBehaviour
{
	//編輯時是否顯示
	public bool isShowFrontLine,isShowEditMode;
	//場景中是否顯示
	public bool isShowLine,isShowSphereWire,isShowBoxWire,isShowCenter,isShowLookAtCenter;
	public Transform destination;
	public float fDistance;
	public float radius;
	public Vector3 boxSize;

	//顯示角度
	[SerializeField] public float fAngle;

    [SerializeField] public Transform follow, lookat;
    [SerializeField] public float angle1, angle2, mark;
    float lastMark = 0.7f;
    float prevMarkScale = 1f;
    public float markScale = 1f;

    void OnDrawGizmos()
	{
		if(destination != null)
		{
			fAngle = GetAngle(destination);
		}
		else
		{
			fAngle = 0;
		}

		if(isShowEditMode)
		{
			OnDrawGizmosSelected();
		}
	}

	void OnDrawGizmosSelected()
	{		
		Gizmos.color = Color.red;
		if( isShowFrontLine )
		{
			Gizmos.DrawLine(transform.position , transform.position + transform.forward.normalized * 3f );
		}		
		if( isShowLine && destination != null )
		{
			Gizmos.DrawLine(transform.position, destination.position);
			// Written to a public field, which the inspector displays.
			fDistance =  Vector3.Distance(transform.position , destination.position);
		}
		if( isShowSphereWire )
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(transform.position , radius);
		}
		if( isShowBoxWire )
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(transform.position , boxSize);
		}
		if( isShowCenter )
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(transform.position , 0.5f);
		}

        if( isShowLookAtCenter && follow != null && lookat != null )
		{
            Gizmos.color = Color.blue;

            //鏡頭與角色之間的方向
            Vector3 cameraToTarget = lookat.position - transform.position;
            cameraToTarget.y = 0;
            cameraToTarget.Normalize();

            //角色與目標物之間的方向
            Vector3 playerToTarget = lookat.position - follow.position;
            playerToTarget.y = 0;
            playerToTarget.Normalize();

            angle1 = Vector3.Angle(cameraToTarget, Vector3.forward);
            angle2 = Vector3.Angle(playerToTarget, Vector3.forward);

            mark = angle1 / angle2;
            bool useLastMark = false;

            // The ratio is kept only when angle1 is the smaller angle and both angles are at least
            // 1 degree; otherwise lastMark is reused.
            if (angle1 == angle2 || angle1 == 0 || angle2 == 0 || mark == float.PositiveInfinity)
            {
                useLastMark = true;
            }
            else if (mark > 1f)
            {
                useLastMark = true;
            }
            else if (angle1 < 1f || angle2 < 1f)
            {
                useLastMark = true;
            }

            if (useLastMark)
            {
                mark = lastMark;
            }
            else
            {
                mark = mark < 0.6f ? 0.6f : mark;
                mark = mark > 1f ? 1f : mark;

                lastMark = mark;
            }

            // This state persists between repaints, so markScale drifts toward mark by the frame
            // time on each draw.
            markScale += (mark - prevMarkScale) * Time.deltaTime;
            prevMarkScale = markScale;

            //中心位置
            Vector3 centerPos = Vector3.Lerp(lookat.position, follow.position, markScale);
			Gizmos.DrawLine(transform.position, centerPos);
        }
        else
        {
            // When the flag or either transform is missing, the blend starts again from its
            // defaults the next time it is shown.
            lastMark = 0.7f;
            angle1 = 0;
            angle2 = 0;
            mark = 1;
            markScale = 1;
            prevMarkScale = 1;
        }
    }

	/// <summary>
	/// Ignores the height difference to other and returns an unsigned angle of 0 to 180 degrees, so
	/// left and right read alike.
	/// </summary>
	public float GetAngle(Transform other)
	{
		Vector3 targetDir = other.position - transform.position;
		targetDir.y = 0;

		return Vector3.Angle(targetDir, transform.forward);
	}
}
