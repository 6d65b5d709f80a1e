using UnityEngine;

public class TrafficDirect1 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Removes this object when a collider tagged Traffic enters. A Traffic or Traffic1 mover
	/// aiming at it then goes on to its next waypoint.
	/// </summary>
	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "Traffic"){
			Destroy (gameObject);
		}
	}
}
