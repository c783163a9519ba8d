/*
 * Spins the object about the up axis each frame, scaled by frame time; SpinLeft, SpinRight and
 * StopSpinning set the signed speed.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/Demo/tk2dDemoButtonController")]
/// <summary>
/// Simple button controller
/// </summary>
public class tk2dDemoButtonController : MonoBehaviour 
{
	// events
	void Update()
	{
		transform.RotateAround(Vector3.up, spinSpeed * Time.deltaTime);
	}
	
	void SpinLeft()
	{
		spinSpeed = 4.0f;
	}
	
	void SpinRight()
	{
		spinSpeed = -4.0f;
	}
	
	void StopSpinning()
	{
		spinSpeed = 0;
	}

	float spinSpeed = 0.0f;
}
