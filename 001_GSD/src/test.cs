using UnityEngine;

public class test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Touching any object tagged Bus ends play by loading the GameOver scene.
	/// </summary>
	void OnCollisionEnter(Collision col){
		if(col.gameObject.tag == "Bus")
		{
			Application.LoadLevel("GameOver");
		}
	}
}
