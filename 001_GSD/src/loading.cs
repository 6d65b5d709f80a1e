/*
 * Draws a loading screen laid out for 1280×800 and loads the MainMenu scene three seconds after
 * start.
 */
using UnityEngine;

public class loading : MonoBehaviour {

	public GUIStyle loadingA;
	public Rect rect_loading;
	public GUIStyle rect_back;
	public Rect back;

	float native_width = 1280;
	float native_height = 800;
	// Use this for initialization
	void Start () {
		// Invoke finds function by name.
		Invoke ("function",3);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnGUI() {
				// At 1920×1080, rx is 1.5 and ry is 1.35, so the boxes stretch unevenly.
				float rx = Screen.width / native_width;
				float ry = Screen.height / native_height;
				GUI.matrix = Matrix4x4.TRS (new Vector3 (0, 0, 0), Quaternion.identity, new Vector3 (rx, ry, 1));


				GUI.Box (back,string.Empty,rect_back);
				GUI.Box (rect_loading,"LOADING....",loadingA);
		}
		void function(){
		Application.LoadLevel ("MainMenu");
	}
}
