/*
 * Tracks the power-up timer: powerPellet restarts it at powerTime seconds, and FixedUpdate counts
 * it down and sends powerPelletEnd to this object's components once it drops below zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PacmanState : MonoBehaviour {
	public float powerTimeLeft;
	public float powerTime = 10;
	
	public virtual void Start() {
	}
	
	public virtual void FixedUpdate() {
		if(powerTimeLeft > 0) {
			powerTimeLeft -= Time.deltaTime;
			if(powerTimeLeft < 0) {
				this.gameObject.SendMessage("powerPelletEnd");
			}
		}
	}
	
	public virtual void powerPellet() {
		powerTimeLeft = ((float)powerTime);
	}
	
	public virtual bool isPower() {
		return ((powerTimeLeft>0)?1:0) != 0;
	}
	
}
