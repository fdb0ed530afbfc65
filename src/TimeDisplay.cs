/*
 * Counts timeLeft down in physics steps, calls BuildLabyrinth.win once when it reaches zero, and
 * shows the time as minutes and zero-padded seconds. stdTime keeps the largest time seen and is
 * shared by all instances.
 */
using System;
using UnityEngine;

[Serializable]
public class TimeDisplay : MonoBehaviour {
	public TextMesh timeDisp;
	public float timeLeft = 300;
	public string timeText;

	public bool onceBelowZero;
	
	[NonSerialized]
	public static float stdTime=300;

	public virtual void Start() {
		timeDisp = ((TextMesh)(this.gameObject.GetComponent("TextMesh")));
	}
	
	public virtual void FixedUpdate() {
		if(timeLeft>stdTime) {
			stdTime = timeLeft;
		}
		timeLeft -=  Time.deltaTime;
		if( timeLeft <= 0 && !onceBelowZero ) {
			onceBelowZero = true;
			BuildLabyrinth.win();
		}
	}
	
	public virtual void Update() {
		// Example: 125.7 seconds shows Time: 2:05, with the seconds padded to two digits.
		timeText = "Time:\t" + Mathf.Floor(((float)timeLeft / 60)) + ":";
		if( (Mathf.Floor(((float)timeLeft % 60)) >= 10 )) {
			timeText = timeText + Mathf.Floor(((float)timeLeft % 60));
		} else {
			timeText = timeText + "0" + Mathf.Floor(((float)timeLeft % 60));
		}
		timeDisp.text = timeText;
	}
	
}
