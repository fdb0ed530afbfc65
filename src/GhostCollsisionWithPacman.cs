/*
 * Handles the ghost touching the pacman: a powered pacman earns points and destroys the ghost's
 * parent object, and an unpowered one loses the game.
 */
using UnityEngine;

[System.Serializable]
public partial class GhostCollsisionWithPacman : MonoBehaviour {
	public int points = 1000;
	public Material normalColor;
	public Material vulnerableColor;
	public bool onceEaten=false;
	
	/// <summary>
	/// A ghost spawned while pacman is powered starts with the vulnerable material.
	/// </summary>
	void Start () {
		
		GameObject instantiatedPacman= ((BuildLabyrinth)GameObject.Find("LabyrinthBuilder").GetComponent("BuildLabyrinth")).instantiatedPacman;
		if(((PacmanState)instantiatedPacman.GetComponent("PacmanState")).isPower()){
			colorChangeOnPowerPellet(true);
		}
	}
	
	void Update () {
	
	}
	public void colorChangeOnPowerPellet(bool power){
		Renderer ghostRenderer=(Renderer)GetComponent(typeof(Renderer));
		if(power)ghostRenderer.material=vulnerableColor;
		else ghostRenderer.material=normalColor;
	}
	void OnTriggerStay(Collider other){
		if(other.gameObject.tag=="Player"){
			//if ghost hit pacman
			if(!((PacmanState)other.gameObject.GetComponent(typeof(PacmanState))).isPower()){
				// OnTriggerStay fires every physics step while they touch, so onceEaten lets loose
				// run only once.
				if(!onceEaten){
					onceEaten=true;
					BuildLabyrinth.loose();
				}
			}else{
				GameObject go=other.gameObject.transform.FindChild("MinimapOrientation").FindChild("Minimap").FindChild("Points").gameObject;
				go.SendMessage("addPoints",points);
				Destroy(transform.parent.gameObject);
			}
			
		}
	}
}
