/*
 * Handles ordinary pellets. When the player touches one, it is counted, its points go to the
 * player's points display, BuildLabyrinth.win is called if none remain, and the pellet is
 * destroyed. The counters are static and shared by every pellet.
 */
using System;
using UnityEngine;

[Serializable]
public class Pellet : MonoBehaviour {
	[NonSerialized]
	public static int pelletCountThisGame;
	[NonSerialized]
	public static int pelletsLeft;
	[NonSerialized]
	public static bool pelletesWhereOnceAboveZero=false;

	public int points = 100;
	
	public virtual void Start() {
		pelletesWhereOnceAboveZero = true;
	}
	
	public virtual void Update() {
	}
	
	public static  void countPellets() {
		pelletsLeft = GameObject.FindGameObjectsWithTag("Pellet").Length;
		pelletsLeft += GameObject.FindGameObjectsWithTag("PowerPellet").Length;
		if(pelletsLeft > pelletCountThisGame) {
			pelletCountThisGame = pelletsLeft;
		}
	}
	
	public virtual void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Player") {
			// The recount still includes this pellet, so the decrement removes it: three found
			// means two left.
			countPellets();
			pelletsLeft--;
			other.gameObject.transform.FindChild("MinimapOrientation").FindChild("Minimap").FindChild("Points").SendMessage("addPoints",points);
			
			if ( pelletsLeft <= 0 && pelletesWhereOnceAboveZero) {
				BuildLabyrinth.win();
			}
			Destroy(this.gameObject);	
		}
	}
	
}
