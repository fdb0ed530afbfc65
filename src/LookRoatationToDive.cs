using UnityEngine;

[System.Serializable]
public class LookRoatationToDive : MonoBehaviour {
	
	public GameObject diveCam;
	public GameObject visual;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copies the full rotation every frame, so the visual never lags the camera.
		visual.transform.rotation = diveCam.transform.rotation;
	}
}
