// Plays the Unity engine's part for src/Gameplay.cs: builds the scene that the Unity scene would
// hold, sends Awake and Start to the truck, then reads events, one a line, from standard input:
// start, wait SECONDS, enter TAG, stay TAG STEPS, exit TAG.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// A first argument sets the "Level" preference before the Example constructor sends Awake and
// Start, and int.Parse throws if the argument is not a number.
if (args.Length > 0)
	PlayerPrefs.SetInt ("Level", int.Parse (args[0]));
Example example = new Example ();
// Input is read until it ends. Blank or whitespace-only lines are skipped because Event reads
// words[0], which would throw on them.
for (string line; (line = Console.ReadLine ()) != null;) {
	if (line.Trim () != "")
		example.Event (line);
}
// Prefs is a SortedDictionary, so the closing line lists the preferences in sorted key order.
Console.WriteLine ("prefs:" + string.Concat (Engine.Prefs.Select (pref => $" {pref.Key}={pref.Value}")));

public class Example {
	public readonly GameObject Truck;
	public readonly Gameplay Game;
	/// <summary>
	/// Zones created by enter or stay stay in this list even after they leave the scene. Inside
	/// ignores those zones, and only exit removes them.
	/// </summary>
	readonly List<GameObject> inside = new List<GameObject> ();
	/// <summary>
	/// This is the zone the current event created. Changes leaves it out, so a scene line shows
	/// only what the game itself added or removed.
	/// </summary>
	GameObject made;

	/// <summary>
	/// Builds the scene from empty, sends Awake and Start to the truck and prints what Start added
	/// to the scene and what the level looks like.
	/// </summary>
	public Example () {
		// Reset clears the scene and the coroutines, so a later Example starts empty. Preferences
		// such as Level are kept.
		Engine.Reset ();
		Truck = new GameObject ("Truck");
		Truck.AddComponent<Rigidbody> ();
		Truck.AddComponent<RCCCarControllerV2> ();
		Game = Truck.AddComponent<Gameplay> ();
		// Rain and Snow start inactive and are made children of the truck, so that Look can find
		// them with FindChild.
		Make ("Rain", false).transform.SetParent (Truck.transform);
		Make ("Snow", false).transform.SetParent (Truck.transform);
		Game.Truck = Truck;
		// The start points sit at x = 100, 200, 300 and 400. For example, StartPoint3 is at (400,
		// 0, 0).
		Game.StartPoints = new GameObject[4];
		Game.SittingSoldiers = new GameObject[4];
		for (int k = 0; k < 4; k++) {
			Game.StartPoints[k] = Make ("StartPoint" + k, true);
			Game.StartPoints[k].transform.position = new Vector3 (100 * (k + 1), 0, 0);
			Game.SittingSoldiers[k] = Make ("SittingSoldier" + k, false);
		}
		Game.TimeText = Make ("TimeText", true).AddComponent<Text> ();
		Game.ScoreText = Make ("ScoreText", true).AddComponent<Text> ();
		// Every other public GameObject, Material and Texture field of Gameplay gets an object
		// named after the field. Only RccCam and StartPanel start active. Fields of other types
		// are filled by the lines around this loop.
		foreach (FieldInfo field in typeof (Gameplay).GetFields (BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			if (field.FieldType == typeof (GameObject) && field.Name != "Truck")
				field.SetValue (Game, Make (field.Name, field.Name == "RccCam" || field.Name == "StartPanel"));
			else if (field.FieldType == typeof (Material))
				field.SetValue (Game, new Material { name = field.Name });
			else if (field.FieldType == typeof (Texture))
				field.SetValue (Game, new Texture { name = field.Name });
		}
		Game.DirLight = Make ("DirLight", true).AddComponent<Light> ();
		Game.DirLight.intensity = 1f;
		Game.trn = Make ("Terrain", true).AddComponent<Terrain> ();
		Game.trn.terrainData = new TerrainData ();
		Game.SnowTexture = new [] { new Texture2D { name = "SnowTexture0" }, new Texture2D { name = "SnowTexture1" } };
		// Gates are found by name in State, so each needs an Animator and a unique name in the
		// scene.
		foreach (string gate in Gates)
			Make (gate, true).AddComponent<Animator> ();

		// The snapshot is taken before Awake and Start, so the scene line lists exactly what those
		// two calls created or destroyed.
		List<GameObject> before = new List<GameObject> (Engine.Scene);
		Truck.SendMessage ("Awake");
		Truck.SendMessage ("Start");
		Console.WriteLine ("scene:" + Changes (before));
		Console.WriteLine (Look ());
	}

	static readonly string[] Gates = { "Gate", "Gate2", "Gate3", "Gate4" };

	static GameObject Make (string name, bool active) {
		GameObject obj = new GameObject (name);
		obj.SetActive (active);
		return obj;
	}

	/// <summary>
	/// Plays one event line and prints it, what the game wrote, the scene's changes and the state.
	/// </summary>
	public void Event (string line) {
		Console.WriteLine ("> " + line);
		List<GameObject> before = new List<GameObject> (Engine.Scene);
		// This is cleared first so that a zone made by an earlier event is not hidden from this
		// event's scene line.
		made = null;
		// A missing argument makes words[1] or words[2] throw. An unknown first word changes
		// nothing but still prints the state.
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		GameObject zone;
		switch (words[0]) {
		case "start":
			Game.OnStartBtnClick ();
			break;
		case "wait":
			// Invariant culture makes "1.98" parse with a dot in every locale.
			Engine.Pass (float.Parse (words[1], CultureInfo.InvariantCulture));
			break;
		case "enter":
			Enter (words[1]);
			break;
		case "stay":
			// A live zone with the tag is reused, otherwise a new one is entered. Each step sends
			// one stay and then passes one 0.02 s frame, so "stay GameOver 101" covers 2.02 s. The
			// loop stops early once the zone has left the scene.
			zone = Inside (words[1]) ?? Enter (words[1]);
			for (int step = 0; step < int.Parse (words[2]) && Engine.Scene.Contains (zone); step++) {
				Contact ("OnTriggerStay", zone);
				Engine.Pass (0.02f);
			}
			break;
		case "exit":
			// If there is no live zone with that tag, exit does nothing.
			zone = Inside (words[1]);
			if (zone != null) {
				Contact ("OnTriggerExit", zone);
				inside.Remove (zone);
			}
			break;
		}
		string changes = Changes (before);
		if (changes != "")
			Console.WriteLine ("scene:" + changes);
		Console.WriteLine (State ());
	}

	GameObject Enter (string tag) {
		// The zone is named and tagged after the event's tag. It carries a Collider because the
		// contact messages pass the collider.
		made = new GameObject (tag) { tag = tag };
		made.AddComponent<Collider> ();
		inside.Add (made);
		// If Time.timeScale is 0, no contact is sent, but the zone still stays in inside.
		Contact ("OnTriggerEnter", made);
		return made;
	}

	GameObject Inside (string tag) {
		return inside.Find (zone => zone.CompareTag (tag) && Engine.Scene.Contains (zone));
	}

	/// <summary>
	/// Physics contacts are not delivered while Time.timeScale is 0, as in Unity.
	/// </summary>
	void Contact (string message, GameObject zone) {
		if (Time.timeScale != 0f)
			Truck.SendMessage (message, zone.GetComponent<Collider> ());
	}

	string Changes (List<GameObject> before) {
		// Except compares by reference and drops duplicates. Added objects are listed before
		// removed ones, for example " +SoldiersBase2(Clone) -ParkingBase2".
		IEnumerable<string> added = Engine.Scene.Except (before).Where (obj => obj != made).Select (obj => " +" + obj.name);
		return string.Concat (added.Concat (before.Except (Engine.Scene).Select (obj => " -" + obj.name)));
	}

	public string Look () {
		Vector3 at = Truck.transform.position;
		string terrain = string.Join (",", Game.trn.terrainData.splatPrototypes.Select (splat => splat.texture.name));
		// A null skybox or a missing _MainTex texture prints as empty, as in "sky= road=".
		return FormattableString.Invariant ($"truck=({at.x}, {at.y}, {at.z}) sky={RenderSettings.skybox?.name} ambient={RenderSettings.ambientIntensity} light={Game.DirLight.intensity} road={MainTex (Game.Road)} trees={MainTex (Game.Trees)} trunk={MainTex (Game.TreeTrunk)} soldiers={MainTex (Game.SoldierMat)} terrain={terrain} rain={OnOff (Truck.transform.FindChild ("Rain").gameObject.activeSelf)} snow={OnOff (Truck.transform.FindChild ("Snow").gameObject.activeSelf)} heli={OnOff (Game.HeliLight.activeSelf)}");
	}

	public string State () {
		// Gates are listed in Gates order. A gate shows "open" if DoorOpenAnim is true, otherwise
		// "shut" if DoorCloseAnim is true, otherwise "-".
		string gates = string.Join (",", Gates.Select (name => GameObject.Find (name).GetComponent<Animator> ()).Select (gate => gate.GetBool ("DoorOpenAnim") ? "open" : gate.GetBool ("DoorCloseAnim") ? "shut" : "-"));
		// Time comes first, so tests can check it with StartsWith. Invariant formatting prints
		// timescale with a dot.
		return FormattableString.Invariant ($"time={Game.TimeText.text} score={Game.ScoreText.text} start={OnOff (Game.StartPanel.activeSelf)} stop={OnOff (Game.StopPanel.activeSelf)} turn={OnOff (Game.TurnText.activeSelf)} complete={OnOff (Game.LevelComplete.activeSelf)} fail={OnOff (Game.LevelFail.activeSelf)} cam={(Game.RccCam.activeSelf ? "rcc" : "truck")} drive={OnOff (Truck.GetComponent<RCCCarControllerV2> ().enabled)} frozen={Truck.GetComponent<Rigidbody> ().constraints} seated={Game.SittingSoldiers.Count (soldier => soldier.activeSelf)} gates={gates} timescale={Time.timeScale}");
	}

	static string MainTex (Material material) {
		return material.GetTexture ("_MainTex")?.name;
	}

	static string OnOff (bool on) {
		return on ? "on" : "off";
	}
}
