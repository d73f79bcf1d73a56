/*
 * Turns this object a quarter turn about z and back, endlessly.
 */
using UnityEngine;

public class RotateSample : MonoBehaviour {

	void Start () {
		iTween.RotateBy(gameObject, iTween.Hash("z", .25, "easeType", "linear", "loopType", "pingPong" , "delay", .4));	
	}
}
