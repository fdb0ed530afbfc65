/*
 * Loads the scene named by sceneName when the menu cursor sends menuAction to this element.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuActionLoadScene : MonoBehaviour {
	public string sceneName;
	
	public virtual void Start() {
	}
	
	public virtual void Update() {
	}
	
	public virtual void menuAction() {
		Application.LoadLevel(sceneName);
	}
	
}
