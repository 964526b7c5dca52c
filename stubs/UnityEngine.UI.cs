// Stand-in for Unity's UI package: only the text that src/Gameplay.cs writes.
namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
	}
}
