using UnityEngine;

public class TrafficDirect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// Removes this object the first time a collider tagged Player enters its trigger.
	/// </summary>
	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "Player"){
			Destroy (gameObject);
		}
	}
}
