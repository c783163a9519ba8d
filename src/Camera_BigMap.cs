/*
 * Shakes the camera's transform. Shake records the current position and restarts a timer, and each
 * Update then offsets x and y from that origin until duration_Shake seconds have passed.
 */
using UnityEngine;

public class Camera_BigMap : MonoBehaviour
{
	public static Camera_BigMap self;
	public float duration_Shake = 1;
	// 抖动相关
	private Transform camera_BigMapTrans;
	private bool isShake;
	private float curTime_Shake;
    private float x;
	private float y;
	private Vector3 originPos;
	private float randomX;
	private float randomY;
	
	private void Awake ()
	{
		self = this;
		camera_BigMapTrans = transform;
		if(camera_BigMapTrans == null)
		{
			UnityEngine.Debug.LogWarning("Line 23 ---< "+gameObject.name+" >--- | Warning : camera_BigMapTrans == null !");
			return;
		}
	}
	private void Update ()
	{
		if(isShake)
		{
			curTime_Shake += Time.deltaTime;
			randomX = Random.Range(0.1f,-0.1f);
			randomY = Random.Range(0.1f,-0.1f);
			// Each axis gets a random amplitude within ±0.1 scaled by sin(t·π). With duration 1
			// the envelope rises from 0, peaks at 0.5 s and returns to 0 at 1 s.
			x = Mathf.Sin(curTime_Shake * 3.1415926f) * randomX;
			y = Mathf.Sin(curTime_Shake * 3.1415926f) * randomY;
			camera_BigMapTrans.position = originPos + new Vector3(x,y,0);
			if(curTime_Shake >= duration_Shake)
			{
				isShake = false;
			}
		}
	}
	public void Shake ()
	{
		originPos = camera_BigMapTrans.position;
		isShake = true;
		curTime_Shake = 0;
	}
}
