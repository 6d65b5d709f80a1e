using UnityEngine;

public class secondarycamera : MonoBehaviour {
	public GameObject Firstcam;
	public GameObject Secondcam;
	public GameObject Thirdcam;
	// Use this for initialization
	void Start () {
		// All three cameras start hidden. Nothing in this class turns them on again.
		Firstcam.SetActive (false);
		Secondcam.SetActive (false);
		Thirdcam.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
