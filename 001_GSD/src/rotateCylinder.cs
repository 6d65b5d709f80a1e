using UnityEngine;

public class rotateCylinder : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Turns one degree per frame about Y, so spin speed follows frame rate, e.g. 60 degrees
		// per second at 60 fps.
		transform.Rotate (0, 1, 0);
	}
}
