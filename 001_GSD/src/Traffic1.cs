/*
 * The same waypoint follower extended to eleven targets. Every frame the object heads for the
 * first of direction1 through direction10 that is still non-null, and falls back to direction11
 * when all ten are null. Advancing depends on waypoint references turning null, for example when
 * those objects are destroyed; reaching a waypoint does not by itself move the target on. Movement
 * uses MoveTowards, so it never overshoots, and rotation eases toward the travel direction with
 * Slerp. The whole update is skipped while direction11 is unassigned, so that last field doubles
 * as the on switch.
 */
using UnityEngine;

public class Traffic1 : MonoBehaviour {

	/// <summary>
	/// Ordered waypoints; lower numbers take priority, and gaps left null in the inspector are
	/// simply skipped.
	/// </summary>
	public Transform  direction1 ;
	public Transform direction2 ;
	public Transform direction3 ;
	public Transform direction4 ;
	public Transform direction5 ;
	public Transform direction6 ;
	public Transform direction7 ;
	public Transform direction8;
	public Transform direction9 ;
	public Transform direction10 ;
	public Transform direction11 ;
	/// <summary>
	/// Working values recomputed each frame; nothing else reads them.
	/// </summary>
	Quaternion Rotation ;
	Vector3 Direction  ;
	/// <summary>
	/// Units per second, scaled by frame time below; a value of 0 freezes both movement and
	/// turning.
	/// </summary>
	public float step  ;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The local step hides the field; for example, 5 × 0.016 gives 0.08 units of travel and an
		// 8 percent Slerp blend this frame.
		float step = this.step * Time.deltaTime  ;
		if(this.direction11 != null){
		// Only this first block needs no null checks on earlier waypoints, since it comes first in
		// priority.
		if(this.direction1!= null){
		transform.position = Vector3.MoveTowards(transform.position,direction1.position,step);
		Direction = (direction1.position - transform.position).normalized;
		Rotation = Quaternion.LookRotation(Direction);
		transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
		// Each later block tests all earlier waypoints for null, which keeps the branches mutually
		// exclusive: with 1 and 2 null and 3 set, only the direction3 block matches.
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
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null && this.direction7 != null){
			transform.position = Vector3.MoveTowards(transform.position,direction7.position,step);
			Direction = (direction7.position - transform.position).normalized;
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null && this.direction7 == null && this.direction8 != null){
			transform.position = Vector3.MoveTowards(transform.position,direction8.position,step);
			Direction = (direction8.position - transform.position).normalized;
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
		// This stage writes "Not here" to the console on every frame spent heading to direction9.
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null && this.direction7 == null && this.direction8 == null && this.direction9 != null){
			Debug.Log("Not here");
			transform.position = Vector3.MoveTowards(transform.position,direction9.position,step);
			Direction = (direction9.position - transform.position).normalized;
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
		// direction10 is the last optional stop before the fallback.
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null && this.direction7 == null && this.direction8 == null && this.direction9 == null && this.direction10 != null){
			transform.position = Vector3.MoveTowards(transform.position,direction10.position,step);
			Direction = (direction10.position - transform.position).normalized;
			Rotation = Quaternion.LookRotation(Direction);
			transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
		}
		// With all ten earlier waypoints null, the object settles on direction11 and stays there
		// once MoveTowards reaches it.
		if(this.direction1 ==null && this.direction2 == null && this.direction3 == null && this.direction4 == null && this.direction5 == null && this.direction6 == null && this.direction7 == null && this.direction8 == null && this.direction9 == null && this.direction10 == null){
			transform.position = Vector3.MoveTowards(transform.position,direction11.position,step);
			Direction = (direction11.position - transform.position).normalized;
			// At the waypoint there is no direction left, so the car keeps its heading.
			if(Direction != Vector3.zero){
				Rotation = Quaternion.LookRotation(Direction);
				transform.rotation = Quaternion.Slerp(transform.rotation,Rotation,step);
			}
		}
		}

	}
}
