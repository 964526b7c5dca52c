// Stand-in for the Unity engine, which is not rebuilt here: only the members that src/Gameplay.cs
// and the example that plays the engine's part call. Engine, at the end, holds what the engine does
// for its host: the scene, the preferences, the coroutines and the passing of play time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;

		/// <summary>
		/// Puts a copy of a prefab into the scene, named "name(Clone)". Prefabs are blank
		/// placeholders, so the copy takes only the name and the tag.
		/// </summary>
		public static Object Instantiate (Object original) {
			GameObject prefab = (GameObject) original;
			return new GameObject (prefab.name + "(Clone)") { tag = prefab.tag };
		}

		public static void Destroy (Object obj) {
			Engine.Scene.Remove ((GameObject) obj);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public readonly Transform transform;
		public bool activeSelf { get; private set; } = true;
		readonly List<Component> components = new List<Component> ();

		/// <summary>
		/// A new object goes into the scene, as in Unity.
		/// </summary>
		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.Scene.Add (this);
		}

		public static GameObject Find (string name) {
			return Engine.Scene.Find (obj => obj.name == name);
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}

		public bool CompareTag (string tag) {
			return this.tag == tag;
		}

		public T GetComponent<T> () where T : Component {
			return (T) components.Find (component => component is T);
		}

		public T AddComponent<T> () where T : Component, new () {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		/// <summary>
		/// Calls the method of that name, public or not, on every MonoBehaviour of this object,
		/// passing value when the method takes a parameter.
		/// </summary>
		public void SendMessage (string methodName, object value = null) {
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ()) {
				MethodInfo method = script.GetType ().GetMethod (methodName, Engine.Members);
				if (method != null)
					method.Invoke (script, method.GetParameters ().Length == 0 ? null : new [] { value });
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () where T : Component {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Runs this script's IEnumerator method of that name up to its first yield.
		/// </summary>
		public void StartCoroutine (string methodName) {
			Engine.Resume ((IEnumerator) GetType ().GetMethod (methodName, Engine.Members).Invoke (this, null));
		}
	}

	/// <summary>
	/// Holds no parent offset: local and world values are the same.
	/// </summary>
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition {
			get { return position; }
			set { position = value; }
		}

		public Quaternion localRotation {
			get { return rotation; }
			set { rotation = value; }
		}

		public void SetParent (Transform parent) {
			parent.children.Add (this);
		}

		public Transform FindChild (string name) {
			return children.Find (child => child.gameObject.name == name);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Quaternion {
		public float x, y, z, w;
	}

	public class Collider : Component {
	}

	[Flags]
	public enum RigidbodyConstraints {
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8
	}

	public class Rigidbody : Component {
		public RigidbodyConstraints constraints;
	}

	public class Animator : Behaviour {
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool> ();

		public void SetBool (string name, bool value) {
			bools[name] = value;
		}

		public bool GetBool (string name) {
			return bools.TryGetValue (name, out bool value) && value;
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
	}

	public class Material : Object {
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture> ();

		public void SetTexture (string name, Texture value) {
			textures[name] = value;
		}

		public Texture GetTexture (string name) {
			return textures.GetValueOrDefault (name);
		}
	}

	public class Light : Behaviour {
		public float intensity;
	}

	public class Terrain : Behaviour {
		public TerrainData terrainData;
	}

	public class TerrainData : Object {
		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
	}

	public class SplatPrototype {
		public Texture2D texture;
	}

	public static class RenderSettings {
		public static Material skybox;
		public static float ambientIntensity = 1f;
	}

	public static class PlayerPrefs {
		public static int GetInt (string key) {
			return Engine.Prefs.TryGetValue (key, out object value) && value is int number ? number : 0;
		}

		public static void SetInt (string key, int value) {
			Engine.Prefs[key] = value;
		}

		public static void SetString (string key, string value) {
			Engine.Prefs[key] = value;
		}
	}

	public static class Resources {
		/// <summary>
		/// Prefabs are scene art, which is not written: each load gives a blank placeholder named
		/// after its path, not itself in the scene.
		/// </summary>
		public static Object Load (string path) {
			GameObject prefab = new GameObject (path);
			Engine.Scene.Remove (prefab);
			return prefab;
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	public static class Time {
		public static float timeScale = 1f;
	}

	public class WaitForSeconds {
		internal readonly decimal seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = (decimal) seconds;
		}
	}

	/// <summary>
	/// What the engine does for its host. Play time is counted in decimal seconds, so that frames of
	/// 0.02 s add up exactly.
	/// </summary>
	public static class Engine {
		internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		public static readonly List<GameObject> Scene = new List<GameObject> ();
		public static readonly SortedDictionary<string, object> Prefs = new SortedDictionary<string, object> ();
		static readonly Dictionary<IEnumerator, decimal> waiting = new Dictionary<IEnumerator, decimal> ();
		static decimal now;

		internal static void Resume (IEnumerator routine) {
			if (routine.MoveNext ())
				waiting[routine] = now + ((WaitForSeconds) routine.Current).seconds;
			else
				waiting.Remove (routine);
		}

		/// <summary>
		/// Lets seconds of play pass in frames of 0.02 s, each scaled by Time.timeScale, and resumes
		/// every coroutine whose wait is over.
		/// </summary>
		public static void Pass (float seconds) {
			decimal frames = Math.Round ((decimal) seconds / 0.02m);
			for (int frame = 0; frame < frames; frame++) {
				now += 0.02m * (decimal) Time.timeScale;
				foreach (IEnumerator routine in waiting.Where (wait => wait.Value <= now).Select (wait => wait.Key).ToList ())
					Resume (routine);
			}
		}

		/// <summary>
		/// Starts again from an empty scene, with Time.timeScale 1 and no coroutine running.
		/// Preferences stay, as in Unity.
		/// </summary>
		public static void Reset () {
			Scene.Clear ();
			waiting.Clear ();
			Time.timeScale = 1f;
			RenderSettings.skybox = null;
			RenderSettings.ambientIntensity = 1f;
		}
	}
}
