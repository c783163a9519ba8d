/*
 * Slows a Spin component's z rotation until it stops. BeginRotation sets the starting speed and
 * its sign and enables both components, and each Update takes damping per second off the speed's
 * size. Once the speed reaches zero, it disables the Spin and itself.
 */
using UnityEngine;

public class RotationScript : MonoBehaviour {

    public Spin mIconSpin;

    public float damping = 1.0f;

    private float tempSpeed;

    private int dir = -1;

	// Use this for initialization
	void Start () {
	
	}

    void Update()
    {
        if (mIconSpin == null) return;

        // Speed -3 with damping 1 falls to 0 after about three seconds, keeping the negative sign
        // on the way.
        tempSpeed = Mathf.Abs(mIconSpin.rotationsPerSecond.z);
        tempSpeed -= Time.deltaTime * damping;
        if (tempSpeed < 0f) tempSpeed = 0f;

        mIconSpin.rotationsPerSecond.z = tempSpeed * dir;

        if (mIconSpin.rotationsPerSecond.z.Equals(0f))
        {
            mIconSpin.enabled = false;
            this.enabled = false;
            Debug.Log("OVER");
        }

    }

    public void BeginRotation(float speed)
    {
        if (mIconSpin == null) return;

        if (speed < 0) dir = -1;
        else dir = 1;

        mIconSpin.rotationsPerSecond.z = speed;
        mIconSpin.enabled = true;

        this.enabled = true;
    }


}
