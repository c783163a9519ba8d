using UnityEngine;

/// <summary>
/// Turns its object steadily: rotationsPerSecond full turns a second about each axis (0.5 on z is
/// half a turn a second). RotationScript slows the z turn down and then disables it.
/// </summary>
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0f, 0.1f);

	private Transform mTrans;

	void Awake()
	{
		mTrans = transform;
	}

	void Update()
	{
		mTrans.Rotate(rotationsPerSecond * (Time.deltaTime * 360f));
	}
}
