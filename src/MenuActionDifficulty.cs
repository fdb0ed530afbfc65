/*
 * Cycles the shared difficulty setting on the persistent GameOptions object through 0, 1 and 2
 * when the menu cursor triggers this element, and shows the new value on this element's text.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuActionDifficulty : MonoBehaviour {
	public virtual void Start() {
	}
	
	public virtual void Update() {
	}
	
	public virtual void menuAction() {
		GameObject gameOptions = GameObject.Find("GameOptions");
		((MyGameOptions)gameOptions.GetComponent("MyGameOptions") as MyGameOptions).difficulty = ((((MyGameOptions)gameOptions.GetComponent("MyGameOptions") as MyGameOptions).difficulty + 1) % 3);
		((TextMesh)this.gameObject.GetComponent("TextMesh") as TextMesh).text = "Difficulty: " + ((MyGameOptions)gameOptions.GetComponent("MyGameOptions") as MyGameOptions).difficulty;
	}
	
}
