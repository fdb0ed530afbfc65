/*
 * Keeps a running score and rewrites the attached TextMesh as "Points:" plus the total on each
 * addPoints message, such as Pellet's.
 */
using System;
using UnityEngine;

[Serializable]
public class PointsDisplay : MonoBehaviour {
	public int points;
	public TextMesh pointDisp;

	public virtual void Start() {
		pointDisp = ((TextMesh)(this.gameObject.GetComponent("TextMesh")));
	}
	
	public virtual void Update() {
	}
	
	public virtual void addPoints(int pointsToAdd) {
		points += pointsToAdd;
		updatePointDisplay();
	}
	
	public virtual void updatePointDisplay() {
		pointDisp.text = "Points:\t" + points;
	}
	
}
