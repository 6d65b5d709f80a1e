/*
 * Drives which pickup points, drop points, passengers and cars exist in a level. Start hides fixed
 * slots of four inspector arrays, then every frame Update reads the integer "level" from
 * PlayerPrefs and turns on that level's objects. Within a level, later pickup or drop points wait
 * until earlier slots compare equal to null, which Unity reports for destroyed objects, so
 * clearing one stage reveals the next. Because activation repeats each frame, anything still
 * present is switched back on even if something else turned it off; a level outside 1 to 6
 * activates nothing.
 */
using UnityEngine;

public class SetActive : MonoBehaviour {

  
	public GameObject[] DropPositions;

	public GameObject[] PickupPositions;

	public GameObject[] Cars;

	public GameObject[] Passengers;

	 // Use this for initialization
	void Start () {
	// Start indexes fixed slots with no null checks, so every slot must be assigned and the arrays
	// need at least 10 drop positions, 12 pickup positions, 13 passengers and 7 cars, or Start
	// throws before hiding the rest.
	DropPositions[0].SetActive(false);
	DropPositions[1].SetActive(false);
	DropPositions[2].SetActive(false);
	DropPositions[3].SetActive(false);
	DropPositions[4].SetActive(false);
	DropPositions[5].SetActive(false);
	DropPositions[6].SetActive(false);
	DropPositions[7].SetActive(false);
	DropPositions[8].SetActive(false);
	DropPositions[9].SetActive (false);
	PickupPositions[0].SetActive(false);
	PickupPositions[1].SetActive(false);
	PickupPositions[2].SetActive(false);
	PickupPositions[3].SetActive(false);
	PickupPositions[4].SetActive(false);
	PickupPositions[5].SetActive(false);
	PickupPositions[6].SetActive(false);
	PickupPositions[7].SetActive(false);
	PickupPositions[8].SetActive(false);
	PickupPositions[9].SetActive(false);
	PickupPositions[11].SetActive(false);
	PickupPositions[10].SetActive(false);
    Passengers[0].SetActive(false);
	Passengers[1].SetActive(false);
	Passengers[2].SetActive(false);
	Passengers[3].SetActive(false);
	Passengers[4].SetActive(false);
	Passengers[5].SetActive(false);
	Passengers[6].SetActive(false);
	Passengers[7].SetActive(false);
	Passengers[8].SetActive(false);
	Passengers[9].SetActive(false);
	Passengers[10].SetActive(false);
	Passengers[11].SetActive(false);
	Passengers[12].SetActive(false);
	Cars [0].SetActive (false);
	Cars[1].SetActive(false);
	Cars[2].SetActive(false);
	Cars[3].SetActive(false);
	Cars[4].SetActive(false);
	Cars[5].SetActive(false);
	Cars[6].SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {


		// PlayerPrefs.GetInt returns 0 when "level" was never saved, so no branch matches and
		// everything stays hidden.
		if(PlayerPrefs.GetInt("level") == (1))
		{
			if(DropPositions[0]!=(null))
			{
				if(PickupPositions[0]!=null)
				{
					if(Passengers[0] != null)
					{
			DropPositions[0].SetActive(true);
			PickupPositions[0].SetActive(true);
			Passengers[0].SetActive(true);
				Cars[0].SetActive(true);
					}
				}

			}
		}
		if(PlayerPrefs.GetInt("level") == (2))
		{
			// Level 2 activates its six objects only while drop 1, pickup 1 and passengers 1 and 2
			// all exist; once any of them is gone, the rest stay as they were.
			if(DropPositions[1]!=(null))
			{

				if(PickupPositions[1]!=null)
				{
			if(Passengers[1] != null)
			{
			if(Passengers[2] != null)
			{
			DropPositions[1].SetActive(true);
			PickupPositions[1].SetActive(true);
			    Passengers[1].SetActive(true);
				Passengers[2].SetActive(true);
				Cars[1].SetActive(true);
				Cars[2].SetActive(true);
			}
			}
				}


			}
		}
		if(PlayerPrefs.GetInt("level") == (3))
		{
			if(PickupPositions[2] != null)
			{
			PickupPositions[2].SetActive(true);
			}
			if(Passengers[3] != null){
				Passengers[3].SetActive(true);
			}
			if(PickupPositions[3] != null){
				PickupPositions[3].SetActive(true);
			}
			if(Passengers[4] != null){
				Passengers[4].SetActive(true);
			}
				Cars[3].SetActive(true);
			// Drop point 3 appears only after both pickups 2 and 3 are null.
			if(PickupPositions[2] == null && PickupPositions[3] == null){
				if(DropPositions[3]!=null)
				{
				DropPositions[3].SetActive(true);
				}
			}

		}
		if(PlayerPrefs.GetInt("level") == (4))
		{	
			if(Passengers[5] != null){
				Passengers[5].SetActive(true);
			}
			if(Passengers[6] != null){
				Passengers[6].SetActive(true);
			}if(Passengers[7] != null){
				Passengers[7].SetActive(true);
			}if(PickupPositions[4] != null){
				PickupPositions[4].SetActive(true);
			}if(DropPositions[4] != null){
				DropPositions[4].SetActive(true);
			}
			// Level 4 runs in stages: drop 4 first, then pickups 5 and 11 once drop 4 is gone,
			// then drop 5 once both of those pickups are gone.
			if(DropPositions[4] == null)
			{if(PickupPositions[5] != null){
					PickupPositions[5].SetActive(true);
				}if(PickupPositions[11] != null){
					PickupPositions[11].SetActive(true);
				}
			}
			if(PickupPositions[5] == null && PickupPositions[11] == null){
				if(DropPositions[5]!=null)
				{
				DropPositions[5].SetActive(true);
				}
			}
		}
		if(PlayerPrefs.GetInt("level") == (5))
		{
			if(Passengers[8] != null){
				Passengers[8].SetActive(true);
			}if(Passengers[9] != null){
				Passengers[9].SetActive(true);
			}if(Cars[5] != null){
				Cars[5].SetActive(true);
			}if(PickupPositions[6] != null){
			PickupPositions[6].SetActive(true);
			}
			if(Cars[4] != null){
			Cars[4].SetActive(true);
			}
			// Level 5 is a strict chain of pickup 6, drop 6, pickup 7 and drop 7, each shown only
			// after the one before it has become null.
			if(PickupPositions[6] == null){
				if(DropPositions[6] != null){
					DropPositions[6].SetActive(true);
				}
			}
			if(DropPositions[6] == null){
				if(PickupPositions[7] != null){
					PickupPositions[7].SetActive(true);
				}
			}
			if(PickupPositions[7] == null){
				if(DropPositions[7] != null){
					DropPositions[7].SetActive(true);
				}

			}
			
		}
		if(PlayerPrefs.GetInt("level") == (6))
		{
			if(Passengers[10] != null){
				Passengers[10].SetActive(true);
			}
			if (Passengers[11] != null){
				Passengers[11].SetActive(true);
			}
			if(Passengers[12] != null){
				Passengers[12].SetActive(true);
			}
			if(Cars[6] != null){
			Cars[6].SetActive(true);
			}
			if(PickupPositions[8] != null){
				PickupPositions[8].SetActive(true);
			}
			// Level 6 chains pickup 8, then drop 8, then pickups 9 and 10 together, then drop 9
			// after both of those are null.
			if(PickupPositions[8] == null)
			{
				if(DropPositions[8] != null){
					DropPositions[8].SetActive(true);
				}
			}
			if(DropPositions[8] == null){
					if(PickupPositions[9] != null){
						PickupPositions[9].SetActive(true);
					}if(PickupPositions[10] != null){
						PickupPositions[10].SetActive(true);
					}
			}

			if(PickupPositions[9] == null && PickupPositions[10] == null){
			if(DropPositions[9] != null){
			DropPositions[9].SetActive(true);
		}


		}
		

	}

	}
  
}
