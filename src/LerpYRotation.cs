/*
 * Each frame turns this object's yaw toward the target's by the shorter way round, keeping its
 * pitch and roll.
 */
using UnityEngine;

[System.Serializable]
public class LerpYRotation : MonoBehaviour {
	
	public GameObject target;
	
	
	
	void Start () {
	
	}
	
	void Update () {
		// LerpAngle handles the wrap past 360.
		float angle = Mathf.LerpAngle(gameObject.transform.rotation.eulerAngles.y, target.transform.rotation.eulerAngles.y, Time.deltaTime * 10);
		Quaternion rot = gameObject.transform.rotation;
		Vector3 euler = rot.eulerAngles;
		euler.y = angle;
		rot.eulerAngles = euler;
		gameObject.transform.rotation = rot;
	}
}
