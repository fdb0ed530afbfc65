/*
 * Casts a ray along this object's forward direction each physics step and treats a hit on a
 * MenuElement-tagged object as gazing at it. The gazed element's text tints from white toward
 * blue, and its first child, a highlight object, is shown. Looking away, or moving to another
 * element, resets the colour, the timer and the highlight. Holding the gaze long enough sends
 * menuAction to the element.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuCursor : MonoBehaviour {
	public GameObject currentlyHighlighted;
	public GameObject textHighlighting;
	
	public float timeExpired;
	public float timeToActivateAction = 3;
	
	public virtual void Start() {
	}
	
	public virtual void FixedUpdate() {
		bool hit;
		RaycastHit hitInfo = new RaycastHit();
		hit = Physics.Raycast(this.gameObject.transform.position, this.gameObject.transform.forward, out hitInfo);
		TextMesh textMesh = null;
		if( hit == true && hitInfo.collider.gameObject.tag == "MenuElement" ) {
			// Switching straight from one element to another resets the old one first, so the
			// timer restarts for the new target.
			if( hitInfo.collider.gameObject != currentlyHighlighted && currentlyHighlighted != null ) {
				textMesh = ((TextMesh)currentlyHighlighted.GetComponent(typeof(TextMesh)));
				textMesh.color = Color.white;
				timeExpired = 0;
				textHighlighting = textMesh.transform.GetChild(0).gameObject;
				textHighlighting.active = false;
			}
			currentlyHighlighted = hitInfo.collider.gameObject;
			textMesh = ((TextMesh)currentlyHighlighted.GetComponent(typeof(TextMesh)));
			textHighlighting = textMesh.transform.GetChild(0).gameObject;
			textHighlighting.active = true;
			textMesh.color = Color.Lerp(Color.white, Color.blue, timeExpired);
			timeExpired += Time.deltaTime / timeToActivateAction;
		} else {
			if( currentlyHighlighted != null ) {
				textMesh = ((TextMesh)currentlyHighlighted.GetComponent(typeof(TextMesh)));
				textMesh.color = Color.white;
				timeExpired = 0;
				textHighlighting.active = false;
			}
			currentlyHighlighted = null;
			textHighlighting = null;
		}
		// timeExpired is a fraction, so the action runs once it is full: after timeToActivateAction
		// seconds.
		if ( textMesh != null && timeExpired >= 1 ) {
			currentlyHighlighted.SendMessage("menuAction");
			timeExpired = 0;
		}
	}
	
}
