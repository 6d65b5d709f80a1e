/*
 * Steers an object along up to seven waypoint transforms. Each frame it targets the
 * lowest-numbered waypoint that is still non-null, moves toward it at a fixed speed and turns to
 * face it. A waypoint is passed only when its reference becomes null, for example after the
 * waypoint object is destroyed, so the chain advances through removal rather than arrival. Nothing
 * moves unless direction7 is assigned.
 */
using UnityEngine;

public class Traffic : MonoBehaviour {

	public Transform  direction1 ;
	public Transform direction2 ;
	public Transform direction3 ;
	public Transform direction4 ;
	public Transform direction5 ;
	public Transform direction6 ;
	public Transform direction7 ;
	/// <summary>
	/// Scratch values rewritten each frame before use; they carry no state between frames.
	/// </summary>
	Quaternion Rotation ;
	Vector3 Direction  ;
	/// <summary>
	/// Speed in units per second; it is also used as the per-frame turning fraction.
	/// </summary>
	public float step  ;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// With step 10 at 50 frames per second this is 0.2, so the car advances 0.2 units and
		// closes 20 percent of the remaining turn each frame.
		float step = this.step * Time.deltaTime  ;
	if(this.direction7 != null){
		if(this.direction1!= null){
		transform.position = Vector3.MoveTowards(transform.position,direction1.position,step);
		Direction = (direction1.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
			}
		// Each block requires every lower-numbered waypoint to be null and its own to be set, so
		// exactly one block runs per frame.
		if(this.direction1 ==null && this.direction2 != null){
		transform.position = Vector3.MoveTowards(transform.position,direction2.position,step);
			Direction = (direction2.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);	
		}
	
		if(this.direction1 ==null && this.direction2 == null && this.direction3 != null){
		transform.position = Vector3.MoveTowards(transform.position,direction3.position,step);
			Direction = (direction3.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
	
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null&& this.direction4 != null){
		transform.position = Vector3.MoveTowards(transform.position,direction4.position,step);
			Direction = (direction4.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
	if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 != null){
			transform.position = Vector3.MoveTowards(transform.position,direction5.position,step);
				Direction = (direction5.position - transform.position).normalized;
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
	}

	if(this.direction1 ==null && this.direction2 == null && this.direction3 == null&& this.direction4 == null&& this.direction5 == null && this.direction6 != null){
		transform.position = Vector3.MoveTowards(transform.position,direction6.position,step);
			Direction = (direction6.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
	}
	// direction7 is the final target; once the object reaches it, MoveTowards holds the position
	// there.
	if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null){
			Debug.Log("Not here");
			transform.position = Vector3.MoveTowards(transform.position,direction7.position,step);
				Direction = (direction7.position - transform.position).normalized;
			// At the waypoint there is no direction left, so the car keeps its heading.
			if(Direction != Vector3.zero){
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
			}
	}

		
	}	
		}
	}
