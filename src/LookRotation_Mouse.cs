/*
 * Turns the object by mouse movement each frame, with pitch from vertical and yaw from horizontal
 * motion, then sets roll back to zero.
 */
using UnityEngine;

[System.Serializable]
public class LookRotation_Mouse : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Vector3 rot = new Vector3(0.0f, 0.0f, 0.0f);
        rot.x = -Input.GetAxis("Mouse Y");
        rot.y = Input.GetAxis("Mouse X");
		
        gameObject.transform.Rotate(rot);
        // Local pitch and yaw together build up roll, and this clears it.
        float rollAngle = 0.0f;
		Quaternion rotation = gameObject.transform.rotation;
		Vector3 euler = rotation.eulerAngles;
		euler.z = rollAngle;
		rotation.eulerAngles = euler;
        gameObject.transform.rotation = rotation;
	}
}
