/*
 * Moves the CharacterController each physics step along the horizontal facing of the visual
 * object. It switches between a normal and a faster speed when power mode starts and ends, sending
 * a colour-change message to a ghost's Collider child.
 */
using System;
using UnityEngine;

[Serializable]
public class MoveForward : MonoBehaviour {
	public float powerSpeed = 2;
	public float normSpeed = 1;
	public float moveSpeed;
	
	public GameObject visual;
	
	public MoveForward() {
		moveSpeed = normSpeed;
	}
	
	public virtual void Start() {
	}
	
	public virtual void FixedUpdate() {
		CharacterController controller = null;
		controller = ((CharacterController)(this.GetComponent(typeof(CharacterController))));
		Vector3 vec = visual.transform.forward;
		// Dropping the vertical part keeps motion flat; the vector is not rescaled, so a pitched
		// visual moves slower.
		vec.y = 0;
		controller.Move(vec * moveSpeed * Time.deltaTime);
	}
	
	public virtual void powerPellet() {
		moveSpeed = ((float)powerSpeed);
		if( GameObject.Find("Ghost(Clone)") != null ) {
			GameObject.Find("Ghost(Clone)").transform.FindChild("Collider").SendMessage("colorChangeOnPowerPellet",true);
		}
	}
	
	public virtual void powerPelletEnd() {
		moveSpeed = ((float)normSpeed);
		if( GameObject.Find("Ghost(Clone)") != null ) {
			GameObject.Find("Ghost(Clone)").transform.FindChild("Collider").SendMessage("colorChangeOnPowerPellet",false);
		}
	}
	
}
