// A stand-in for the Unity engine's script libraries (Boo.Lang, UnityScript.Lang), written for this
// project: no registry serves them. Only the members that the game's scripts call.
using System.Collections.Generic;

namespace Boo.Lang {
	public static class Builtins {
		public static void print(object message) {
			UnityEngine.Debug.Log(message);
		}
	}
}

namespace UnityScript.Lang {
	// The script language's growable list of any values.
	public class Array {
		readonly List<object> items = new List<object>();

		public int length {
			get { return items.Count; }
		}

		public int Count {
			get { return items.Count; }
		}

		public object this[int index] {
			get { return items[index]; }
		}

		public void Push(object value) {
			items.Add(value);
		}

		public object Pop() {
			object last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return last;
		}

		public void RemoveAt(int index) {
			items.RemoveAt(index);
		}
	}
}
