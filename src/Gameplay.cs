/*
 * Sets up and runs one level of a truck-driving mission that is picked by the saved "Level" value.
 * Start spawns that level's prefabs from Resources, moves the truck to a start point, sets the
 * countdown and applies a rain, night or snow look. Trigger callbacks then drive the mission.
 * Holding still in a parking zone stops the truck and spawns soldiers, and boarding four of them
 * releases the truck and lets gates open. Reaching the end point scores the remaining time and
 * unlocks the next level, while the countdown (started from the start button) or lingering in a
 * GameOver zone fails the level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Lives on the truck itself: it needs a Rigidbody, an RCCCarControllerV2, a trigger-capable
/// collider and children named "Rain" and "Snow", which the methods below look up or toggle.
/// </summary>
public class Gameplay : MonoBehaviour {

	/// <summary>
	/// Each gate is found by name at the end of Start, after the level prefabs exist; a level whose
	/// prefabs hold no such gate leaves the field null.
	/// </summary>
	private GameObject Door;
	private GameObject Door2;
	private GameObject Door3;
	private GameObject Door4;

	/// <summary>
	/// Indices 0 to 3 are read by Start, so this needs at least four entries; level 1 uses none and
	/// keeps the truck's scene placement.
	/// </summary>
	public GameObject[] StartPoints;
	/// <summary>
	/// Soldier models already placed in the truck bed, switched on one per boarding soldier in
	/// index order; at least four entries are needed.
	/// </summary>
	public GameObject[] SittingSoldiers;
	/// <summary>
	/// Count of OnTriggerStay calls shared by every parking zone and the GameOver zone;
	/// OnTriggerEnter sets it back to 0 on any trigger it touches.
	/// </summary>
	private int stayCount;
	public Text TimeText, ScoreText;
	public GameObject RccCam, TruckCam, LevelComplete, LevelFail, TurnText, HeliLight, StopPanel, StartPanel, Truck;

	/// <summary>
	/// Stays false until the fourth soldier boards, so gates ignore the truck while it is on its
	/// way to pick soldiers up.
	/// </summary>
	bool DoorCanBeOpen;
	/// <summary>
	/// Seconds left on the countdown, set per level in Start; it also becomes the score on
	/// completion.
	/// </summary>
	private int time;
	/// <summary>
	/// Starts at -1 so the first boarding soldier, after the increment, lights SittingSoldiers[0].
	/// </summary>
	int soldierIndex=-1;

	/// <summary>
	/// These are shared material assets, so SetTexture on them changes every renderer that uses
	/// them, not only this truck.
	/// </summary>
	public Material SnowSky, RainySky, NightSky, SoldierMat, Road,Trees,TreeTrunk;
	public Texture SoldierBrownTex, DirtRoadTex, NightRoadTex,SnowRoadTex,SnowTreeTex,TreeTrunkTex;
	public Light DirLight;

	/// <summary>
	/// Terrain whose texture layers SnowSeen replaces with SnowTexture for snow levels.
	/// </summary>
	public Terrain trn;
	public Texture2D[] SnowTexture;

	void Awake(){
	}
	// Use this for initialization
	void Start () {
		// Trees are spawned for every level; each branch below then loads its own bases, parking
		// zone, end point, turn sign and turn colliders, sets the time limit and picks a weather
		// look.
		Instantiate (Resources.Load ("Trees"));
		// If "Level" was never saved, PlayerPrefs.GetInt returns 0, no branch matches, the truck
		// stays where the scene put it and time stays 0.
		if (PlayerPrefs.GetInt ("Level") == 1) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			Instantiate (Resources.Load ("Level1Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			// Level 1 skips the StartPoints move, so the truck starts at its scene position;
			// levels 1 to 5 use the default look with 200 seconds.
			time = 200;
		} else if (PlayerPrefs.GetInt ("Level") == 2) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			// Position and rotation are copied from the chosen start point; levels share four
			// start points, matched to the parking zone they spawn.
			transform.localPosition = StartPoints [1].transform.position;
			transform.localRotation = StartPoints [1].transform.rotation;
			Instantiate (Resources.Load ("Level1Resources"));
			Instantiate (Resources.Load ("ParkingBaseTwo"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			time = 200;
		} else if(PlayerPrefs.GetInt ("Level") == 3){
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			transform.localPosition = StartPoints [2].transform.position;
			transform.localRotation = StartPoints [2].transform.rotation;
			Instantiate (Resources.Load ("ParkingBaseThree"));
			Instantiate (Resources.Load ("Level3Resources"));
			Instantiate (Resources.Load ("EndPointBase4"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			time = 200;
		} else if(PlayerPrefs.GetInt ("Level") == 4){
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			transform.localPosition = StartPoints [3].transform.position;
			transform.localRotation = StartPoints [3].transform.rotation;
			Instantiate (Resources.Load ("Level3Resources"));
			Instantiate (Resources.Load ("ParkingBaseFour"));
			Instantiate (Resources.Load ("EndPointBase3"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			time = 200;
		} else if(PlayerPrefs.GetInt ("Level") == 5){
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level5Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase4"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			time = 200;
		} else if(PlayerPrefs.GetInt ("Level") == 6){
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			transform.localPosition = StartPoints [3].transform.position;
			transform.localRotation = StartPoints [3].transform.rotation;
			Instantiate (Resources.Load ("Level5Resources"));
			Instantiate (Resources.Load ("ParkingBaseFour"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("MiltaryCheckPost"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			// Levels 6 to 10 use the rain look with 180 seconds and the dirt road texture.
			RainSeen ();
			time = 180;
			// The road texture is swapped after the weather call; both only touch shared assets
			// and render settings, so their order does not matter.
			Road.SetTexture ("_MainTex", DirtRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 7) {
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [3].transform.position;
			transform.localRotation = StartPoints [3].transform.rotation;
			Instantiate (Resources.Load ("Level7Resources"));
			Instantiate (Resources.Load ("ParkingBaseFour"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			RainSeen ();
			time = 180;
			Road.SetTexture ("_MainTex", DirtRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 8) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level8Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase3"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			RainSeen ();
			time = 180;
			Road.SetTexture ("_MainTex", DirtRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 9) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("Base2WarSeen"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level1Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			RainSeen ();
			time = 180;
			Road.SetTexture ("_MainTex", DirtRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 10) {
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("Base4WarSeen"));
			transform.localPosition = StartPoints [1].transform.position;
			transform.localRotation = StartPoints [1].transform.rotation;
			Instantiate (Resources.Load ("Level7Resources"));
			Instantiate (Resources.Load ("ParkingBaseTwo"));
			Instantiate (Resources.Load ("EndPointBase4"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			RainSeen ();
			time = 180;
			Road.SetTexture ("_MainTex", DirtRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 11) {
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MiltaryCheckPost"));
			transform.localPosition = StartPoints [2].transform.position;
			transform.localRotation = StartPoints [2].transform.rotation;
			Instantiate (Resources.Load ("Level11Resources"));
			Instantiate (Resources.Load ("ParkingBaseThree"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			// Levels 11 to 15 turn on the helicopter light and use the night look with 180
			// seconds.
			HeliLight.SetActive (true);
			time = 180;
			NightSeen ();
			Road.SetTexture ("_MainTex", NightRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 12) {
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MiltaryCheckPost"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level11Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase3"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			HeliLight.SetActive (true);
			time = 180;
			NightSeen ();
			Road.SetTexture ("_MainTex", NightRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 13) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level1Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			HeliLight.SetActive (true);
			time = 180;
			NightSeen ();
			Road.SetTexture ("_MainTex", NightRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 14) {
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			transform.localPosition = StartPoints [1].transform.position;
			transform.localRotation = StartPoints [1].transform.rotation;
			Instantiate (Resources.Load ("Level1Resources"));
			Instantiate (Resources.Load ("ParkingBaseTwo"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			HeliLight.SetActive (true);
			time = 180;
			NightSeen ();
			Road.SetTexture ("_MainTex", NightRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 15) {
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [3].transform.position;
			transform.localRotation = StartPoints [3].transform.rotation;
			Instantiate (Resources.Load ("Level7Resources"));
			Instantiate (Resources.Load ("ParkingBaseFour"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			HeliLight.SetActive (true);
			time = 180;
			NightSeen ();
			Road.SetTexture ("_MainTex", NightRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 16) {
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [1].transform.position;
			transform.localRotation = StartPoints [1].transform.rotation;
			Instantiate (Resources.Load ("Level7Resources"));
			Instantiate (Resources.Load ("ParkingBaseTwo"));
			Instantiate (Resources.Load ("EndPointBase4"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			time = 180;
			// Levels 16 to 20 retexture the trees and road for snow; level 16 keeps 180 seconds,
			// while 17 to 20 get 160.
			Trees.SetTexture ("_MainTex", SnowTreeTex);
			TreeTrunk.SetTexture ("_MainTex", TreeTrunkTex);
			SnowSeen ();
			Road.SetTexture ("_MainTex", SnowRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 17) {
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			transform.localPosition = StartPoints [1].transform.position;
			transform.localRotation = StartPoints [1].transform.rotation;
			Instantiate (Resources.Load ("Level17Resources"));
			Instantiate (Resources.Load ("ParkingBaseTwo"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("MiltaryCheckPost"));
			Instantiate (Resources.Load ("TurnSign"));
			Instantiate (Resources.Load ("RoadTurnColliders"));
			Trees.SetTexture ("_MainTex", SnowTreeTex);
			TreeTrunk.SetTexture ("_MainTex", TreeTrunkTex);
			time = 160;
			SnowSeen ();
			Road.SetTexture ("_MainTex", SnowRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 18) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("Base2WarSeenSnow"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level17Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase2"));
			Instantiate (Resources.Load ("MiltaryCheckPost"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			Trees.SetTexture ("_MainTex", SnowTreeTex);
			TreeTrunk.SetTexture ("_MainTex", TreeTrunkTex);
			time = 160;
			SnowSeen ();
			Road.SetTexture ("_MainTex", SnowRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 19) {
			Instantiate (Resources.Load ("MilitaryBaseFour"));
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [3].transform.position;
			transform.localRotation = StartPoints [3].transform.rotation;
			Instantiate (Resources.Load ("Level19Resources"));
			Instantiate (Resources.Load ("ParkingBaseFour"));
			Instantiate (Resources.Load ("EndPointBase1"));
			Instantiate (Resources.Load ("TurnSign2"));
			Instantiate (Resources.Load ("RoadTurnColliders2"));
			Trees.SetTexture ("_MainTex", SnowTreeTex);
			TreeTrunk.SetTexture ("_MainTex", TreeTrunkTex);
			time = 160;
			SnowSeen ();
			Road.SetTexture ("_MainTex", SnowRoadTex);
		} else if (PlayerPrefs.GetInt ("Level") == 20) {
			Instantiate (Resources.Load ("MilitaryBaseOne"));
			Instantiate (Resources.Load ("Base4WarSeen"));
			Instantiate (Resources.Load ("MilitaryBaseThree"));
			Instantiate (Resources.Load ("MilitaryBaseTwo"));
			transform.localPosition = StartPoints [0].transform.position;
			transform.localRotation = StartPoints [0].transform.rotation;
			Instantiate (Resources.Load ("Level19Resources"));
			Instantiate (Resources.Load ("ParkingBaseOne"));
			Instantiate (Resources.Load ("EndPointBase4"));
			Instantiate (Resources.Load ("TurnSign"));
			Trees.SetTexture ("_MainTex", SnowTreeTex);
			TreeTrunk.SetTexture ("_MainTex", TreeTrunkTex);
			Instantiate (Resources.Load ("RoadTurnColliders"));
			time = 160;
			SnowSeen ();
			Road.SetTexture ("_MainTex", SnowRoadTex);
		}

		// These lookups must follow the Instantiate calls above, because the gates come from the
		// level's prefabs and GameObject.Find only sees objects that already exist and are active.
		Door = GameObject.Find ("Gate");
		Door2 = GameObject.Find ("Gate2");
		Door3 = GameObject.Find ("Gate3");
		Door4 = GameObject.Find ("Gate4");


	}

	/// <summary>
	/// Handles each trigger the truck touches: boarding soldiers, gates, the end point and turn
	/// markers. Parking and GameOver zones are handled in OnTriggerStay instead.
	/// </summary>
	void OnTriggerEnter(Collider other){
		// Any trigger entry restarts the stay count, so the truck must hold still for the full
		// count after its latest entry into any trigger.
		stayCount = 0;
		if (other.gameObject.CompareTag ("Soldier")) {
			Debug.Log ("Soldier");
			Destroy (other.gameObject);
			// Incremented before use: the first soldier gives index 0, the second 1, and so on.
			soldierIndex++;
			SittingSoldiers [soldierIndex].SetActive (true);
			// The fourth soldier (index 3) undoes the position freeze from OnTriggerStay,
			// re-enables driving, swaps back to the driving camera and allows gates to open.
			if (soldierIndex == 3) {
				GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.None;
				GetComponent<RCCCarControllerV2> ().enabled = true;
				StopPanel.SetActive (false);
				TruckCam.SetActive (false);
				RccCam.SetActive (true);
				DoorCanBeOpen = true;
			}
		} else if (other.gameObject.CompareTag ("Door")) {
			// Before the fourth soldier boards, entering a gate trigger does nothing; the two
			// animator flags are always set as an opposite pair.
			if (DoorCanBeOpen) {
				Door.GetComponent<Animator> ().SetBool ("DoorCloseAnim", false);
				Door.GetComponent<Animator> ().SetBool ("DoorOpenAnim", true);
			}

		} else if (other.gameObject.CompareTag ("Door2")) {
			if (DoorCanBeOpen) {
				Door2.GetComponent<Animator> ().SetBool ("DoorCloseAnim", false);
				Door2.GetComponent<Animator> ().SetBool ("DoorOpenAnim", true);
			}
		} else if (other.gameObject.CompareTag ("Door3")) {
			if (DoorCanBeOpen) {
				Door3.GetComponent<Animator> ().SetBool ("DoorCloseAnim", false);
				Door3.GetComponent<Animator> ().SetBool ("DoorOpenAnim", true);
			}
		} else if (other.gameObject.CompareTag ("Door4")) {
			if (DoorCanBeOpen) {
				Door4.GetComponent<Animator> ().SetBool ("DoorCloseAnim", false);
				Door4.GetComponent<Animator> ().SetBool ("DoorOpenAnim", true);
			}

		} else if(other.gameObject.CompareTag("EndPoint")){
			// A time scale of 0 freezes physics and scaled-time coroutines, which stops both the
			// countdown and the lightning loop.
			Time.timeScale = 0f;
			// Score is twice the seconds left; for example, finishing level 1 with 143 of its 200
			// seconds left shows 286.
			ScoreText.text = (time*2).ToString ();
			LevelComplete.SetActive (true);
			AdsManager.Instance.ShowUnityAdd();
			// Advances the saved level, so the next time Start runs it builds the following level.
			UnlockLevels ();
		}else if(other.gameObject.CompareTag("TurnCollider")){
			// The turn marker is destroyed on first contact, so each marker shows the turn hint
			// only once.
			Destroy (other.gameObject);
			StartCoroutine ("ShowTurnText");
		}
	}

	/// <summary>
	/// Leaving a gate trigger always closes that gate, whatever DoorCanBeOpen says, by flipping the
	/// animator flags opposite to OnTriggerEnter.
	/// </summary>
	void OnTriggerExit(Collider other){

		if (other.gameObject.CompareTag ("Door")) {
			Debug.Log ("Exit");
			Door.GetComponent<Animator> ().SetBool ("DoorOpenAnim", false);
			Door.GetComponent<Animator> ().SetBool ("DoorCloseAnim", true);
		} else if (other.gameObject.CompareTag ("Door2")) {
			Debug.Log ("Exit");
			Door2.GetComponent<Animator> ().SetBool ("DoorOpenAnim", false);
			Door2.GetComponent<Animator> ().SetBool ("DoorCloseAnim", true);
		} else if (other.gameObject.CompareTag ("Door3")) {
			Debug.Log ("Exit");
			Door3.GetComponent<Animator> ().SetBool ("DoorOpenAnim", false);
			Door3.GetComponent<Animator> ().SetBool ("DoorCloseAnim", true);
		} else if (other.gameObject.CompareTag ("Door4")) {
			Debug.Log ("Exit");
			Door4.GetComponent<Animator> ().SetBool ("DoorOpenAnim", false);
			Door4.GetComponent<Animator> ().SetBool ("DoorCloseAnim", true);
		}
	}

	/// <summary>
	/// Called every physics step while the truck overlaps a trigger; the tag decides whether this
	/// is a parking zone for one of four bases or a failure zone.
	/// </summary>
	void OnTriggerStay(Collider other){
		if (other.gameObject.CompareTag ("ParkingBase1")) {
			// OnTriggerStay runs once per physics step, so the action waits until more than 100
			// stays have been counted. At Unity's default fixed step of 0.02 s, that is about 2
			// seconds of holding still in the zone. The same counter serves all four parking tags
			// and GameOver, and starts again from 0 whenever the truck enters a trigger.
			if (stayCount > 100) {
				// Freezing all three position axes and disabling the car controller keeps the
				// truck parked while soldiers board; OnTriggerEnter undoes both after the fourth
				// soldier.
				GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ ;
				GetComponent<RCCCarControllerV2> ().enabled = false;
				// Destroying the zone ends further stay callbacks for it, so the soldiers for that
				// base spawn only once.
				Destroy (other.gameObject);
				Instantiate (Resources.Load ("SoldiersBase1"));
				RccCam.SetActive (false);
				TruckCam.SetActive (true);
				StopPanel.SetActive (true);
			}
			stayCount++;
		} else if (other.gameObject.CompareTag ("ParkingBase2")) {
			if (stayCount > 100) {
				GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ ;
				GetComponent<RCCCarControllerV2> ().enabled = false;
				Destroy (other.gameObject);
				Instantiate (Resources.Load ("SoldiersBase2"));
				RccCam.SetActive (false);
				TruckCam.SetActive (true);
				StopPanel.SetActive (true);
			}
			stayCount++;
		} else if (other.gameObject.CompareTag ("ParkingBase3")) {
			if (stayCount > 100) {
				GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ ;
				GetComponent<RCCCarControllerV2> ().enabled = false;
				Destroy (other.gameObject);
				Instantiate (Resources.Load ("SoldiersBase3"));
				RccCam.SetActive (false);
				TruckCam.SetActive (true);
				StopPanel.SetActive (true);
			}
			stayCount++;
		} else if (other.gameObject.CompareTag ("ParkingBase4")) {
			if (stayCount > 100) {
				GetComponent<Rigidbody> ().constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ ;
				GetComponent<RCCCarControllerV2> ().enabled = false;
				Destroy (other.gameObject);
				Instantiate (Resources.Load ("SoldiersBase4"));
				RccCam.SetActive (false);
				TruckCam.SetActive (true);
				StopPanel.SetActive (true);
			}
			stayCount++;
		}else if(other.gameObject.CompareTag ("GameOver")){
			// Lingering in a GameOver zone past the same 100-stay count ends the level as a
			// failure, just like the countdown reaching zero.
			if (stayCount > 100) {
				Time.timeScale = 0f;
				AdsManager.Instance.ShowHeyzappadd();
				LevelFail.SetActive (true);
			}
			stayCount++;
		}

	}

	/// <summary>
	/// Runs from the start button until the object is disabled or destroyed, taking one second off
	/// per tick and showing it. For example, a 180-second level reads 0 after 180 ticks.
	/// </summary>
	IEnumerator TimeLeft(){
		while (true) {
			// WaitForSeconds uses scaled time, so while Time.timeScale is 0 this wait never
			// finishes and the countdown stays paused.
			yield return new WaitForSeconds (1f);
			time = time - 1;
			TimeText.text = time.ToString ();
			// At exactly zero the level fails; the time scale of 0 then holds the loop inside the
			// next wait.
			if (time == 0) {
				Time.timeScale = 0f;
				AdsManager.Instance.ShowHeyzappadd();
				LevelFail.SetActive (true);

			}
		}
	}

	/// <summary>
	/// Uses the night skybox and dims the ambient light, and turns the sun light fully off so the
	/// helicopter light stands out.
	/// </summary>
	void NightSeen(){
		RenderSettings.skybox = NightSky;
		RenderSettings.ambientIntensity = 0.3f;
		DirLight.intensity = 0.0f;
	}

	/// <summary>
	/// Starts the lightning loop, sets the rainy skybox with medium ambient light and gives the
	/// soldiers the brown texture.
	/// </summary>
	void RainSeen(){
		StartCoroutine ("SkyLightEffect");
		RenderSettings.skybox = RainySky;
		RenderSettings.ambientIntensity = 0.5f;
		// Turns on the truck's "Rain" child, so the rain moves along with the truck.
		transform.FindChild ("Rain").gameObject.SetActive (true);
		SoldierMat.SetTexture ("_MainTex", SoldierBrownTex);
	}

	/// <summary>
	/// Builds one SplatPrototype per SnowTexture entry in array order, so SnowTexture[i] becomes
	/// terrain layer i. It then sets a bright snow skybox and sun and shows the truck's "Snow"
	/// child.
	/// </summary>
	void SnowSeen(){
		SplatPrototype[] tex = new SplatPrototype[SnowTexture.Length];
		for (int i = 0;i<SnowTexture.Length;i++){
			tex[i] = new SplatPrototype();
			tex[i].texture = SnowTexture[i];
		}				      
		// The whole prototype array is assigned at once; assigning it is what makes the terrain
		// pick up the new layers.
		trn.terrainData.splatPrototypes = tex;
		RenderSettings.skybox = SnowSky;
		RenderSettings.ambientIntensity = 1.0f;
		DirLight.intensity = 1.5f;
		transform.FindChild ("Snow").gameObject.SetActive (true);

	}

	/// <summary>
	/// Lightning flash for rain levels: the sun goes to 2.5 and then 2.0 for 0.3 seconds each, then
	/// rests at 1.5 for 10 seconds, for a 10.6-second cycle that repeats until the object stops.
	/// </summary>
	IEnumerator SkyLightEffect(){
		while (true) {
			DirLight.intensity = 2.5f;
			yield return new WaitForSeconds (0.3f);
			DirLight.intensity = 2.0f;	
			yield return new WaitForSeconds (0.3f);	
			DirLight.intensity = 1.5f;		
			yield return new WaitForSeconds (10f);	
		}
	}

	/// <summary>
	/// Shows the turn hint for two seconds; each marker starts its own run, so with overlapping
	/// runs the earlier one hides the text early.
	/// </summary>
	IEnumerator ShowTurnText(){
		TurnText.SetActive (true);
		yield return new WaitForSeconds (2f);
		TurnText.SetActive (false);
	}

	/// <summary>
	/// Moves the saved "Level" one step forward and stores "T" under the next level's unlock key;
	/// each branch checks the value before any change, so only one branch runs.
	/// </summary>
	void UnlockLevels(){
		if(PlayerPrefs.GetInt("Level")==1){
			// Because "Level" is overwritten here, any later read in the same session sees the
			// next level, not the one just finished.
			PlayerPrefs.SetInt ("Level", 2);
			PlayerPrefs.SetString ("LevelTwoUnlock", "T");
			Debug.Log ("unlock2");
		}else if(PlayerPrefs.GetInt("Level")==2){
			PlayerPrefs.SetInt ("Level", 3);
			PlayerPrefs.SetString ("LevelThreeUnlock", "T");
			Debug.Log ("unlock3");
		}else if(PlayerPrefs.GetInt("Level")==3){
			PlayerPrefs.SetInt ("Level", 4);
			PlayerPrefs.SetString ("LevelFourUnlock", "T");
			Debug.Log ("unlock4");
		}else if(PlayerPrefs.GetInt("Level")==4){
			PlayerPrefs.SetInt ("Level", 5);
			PlayerPrefs.SetString ("LevelFiveUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==5){
			PlayerPrefs.SetInt ("Level", 6);
			PlayerPrefs.SetString ("LevelSixUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==6){
			PlayerPrefs.SetInt ("Level", 7);
			PlayerPrefs.SetString ("LevelSevenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==7){
			PlayerPrefs.SetInt ("Level", 8);
			PlayerPrefs.SetString ("LevelEightUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==8){
			PlayerPrefs.SetInt ("Level", 9);
			PlayerPrefs.SetString ("LevelNineUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==9){
			PlayerPrefs.SetInt ("Level", 10);
			PlayerPrefs.SetString ("LevelTenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==10){
			PlayerPrefs.SetInt ("Level", 11);
			PlayerPrefs.SetString ("LevelElevenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==11){
			PlayerPrefs.SetInt ("Level", 12);
			PlayerPrefs.SetString ("LevelTwelveUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==12){
			PlayerPrefs.SetInt ("Level", 13);
			PlayerPrefs.SetString ("LevelThirteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==13){
			PlayerPrefs.SetInt ("Level", 14);
			PlayerPrefs.SetString ("LevelFourteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==14){
			PlayerPrefs.SetInt ("Level", 15);
			PlayerPrefs.SetString ("LevelFifteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==15){
			PlayerPrefs.SetInt ("Level", 16);
			PlayerPrefs.SetString ("LevelSixteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==16){
			PlayerPrefs.SetInt ("Level", 17);
			PlayerPrefs.SetString ("LevelSeventeenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==17){
			PlayerPrefs.SetInt ("Level", 18);
			PlayerPrefs.SetString ("LevelEighteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==18){
			PlayerPrefs.SetInt ("Level", 19);
			PlayerPrefs.SetString ("LevelNineteenUnlock", "T");
		}else if(PlayerPrefs.GetInt("Level")==19){
			// For level 20 no branch matches, so neither "Level" nor any unlock key changes.
			PlayerPrefs.SetInt ("Level", 20);
			PlayerPrefs.SetString ("LevelTwentyUnlock", "T");
		}
	}

	/// <summary>
	/// Hides the start panel and starts the countdown; the time limit set in Start does not tick
	/// until this runs.
	/// </summary>
	public void OnStartBtnClick(){
		StartPanel.SetActive (false);
		StartCoroutine ("TimeLeft");
	}
}
