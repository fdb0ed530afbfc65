/*
 * Counts power pellets in static fields shared by all instances. When the player touches one, it
 * recounts them by tag, subtracts this one and sends powerPellet to the player object so its
 * components start power mode.
 */
using System;
using UnityEngine;

[Serializable]
public class PowerPellet : MonoBehaviour {
	[NonSerialized]
	public static int powerPelletCountThisGame;
	[NonSerialized]
	public static int powerPelletsLeft;

	public virtual void Start() {
		powerPelletsLeft++;
	}
	
	public virtual void Update() {
	}
	
	public static  void countPowerPellets() {
		powerPelletsLeft = GameObject.FindGameObjectsWithTag("PowerPellet").Length;
		if(powerPelletsLeft > powerPelletCountThisGame) {
			powerPelletCountThisGame = powerPelletsLeft;
		}
	}
	
	public virtual void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Player") {
			countPowerPellets();
			powerPelletsLeft--;
			other.gameObject.SendMessage("powerPellet");
		}
	}
	
}
