/*
 * Eases this object's yaw toward copyYRotation's each frame while keeping its own pitch and roll;
 * LerpAngle takes the short way round, so turning from 350 toward 10 degrees passes through 0.
 */
using System;
using UnityEngine;

[Serializable]
public class SameYRotation : MonoBehaviour {
	public GameObject copyYRotation;
	
	public virtual void Start() {
	}
	
	public virtual void Update() {
		float yRotation = Mathf.LerpAngle(this.gameObject.transform.rotation.eulerAngles.y, copyYRotation.transform.rotation.eulerAngles.y, Time.deltaTime * 10);
		Quaternion tempQuat = this.gameObject.transform.rotation;
		Vector3 tempEulerAngle = tempQuat.eulerAngles;
		tempEulerAngle.y = yRotation;
		tempQuat.eulerAngles = tempEulerAngle;
		this.gameObject.transform.rotation = tempQuat;
	}
	
}
