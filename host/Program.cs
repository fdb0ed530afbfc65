// The start program: it does the Unity engine's part for the game's scripts, with the engine's
// stand-in in stubs/. It builds the scenes (Scenes.cs), runs the frame loop on commands typed one a
// line (mouse DX DY, wait S, quit) and after each prints what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program {
	public static void Main(string[] args) {
		Scenes.Register();
		Engine.Start(args.Length > 0 ? args[0] : Scenes.Menu);
		Engine.Step();
		Console.WriteLine(Screen());
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			float dx = 0, dy = 0, seconds = 0;
			if (words.Length == 3 && words[0] == "mouse" && Number(words[1], out dx) && Number(words[2], out dy)) {
				Engine.SetAxis("Mouse X", dx);
				Engine.SetAxis("Mouse Y", dy);
				Engine.Step();
			} else if (words.Length == 2 && words[0] == "wait" && Number(words[1], out seconds)) {
				Engine.Wait(seconds);
			} else {
				Console.WriteLine("Commands: mouse DX DY (one step with these mouse moves), wait S (seconds), quit");
				continue;
			}
			Console.WriteLine(Screen());
		}
	}

	static bool Number(string word, out float value) {
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static string Screen() {
		var screen = new StringBuilder("=== " + Engine.sceneName + " ===\n");
		GameObject view = GameObject.Find("Camera");
		if (view != null) {
			screen.Append("Facing: " + Mathf.RoundToInt(view.transform.rotation.eulerAngles.y) % 360 + " degrees (0 north, 90 east)\n");
		}
		foreach (GameObject go in Engine.Objects()) {
			var text = go.GetComponent<TextMesh>();
			if (text == null) {
				continue;
			}
			screen.Append(text.text);
			Transform highlight = go.transform.FindChild("Highlight");
			if (highlight != null && highlight.gameObject.active) {
				screen.Append("   <- looked at, " + Mathf.RoundToInt((1 - text.color.r) * 100) + "% blue");
			}
			screen.Append('\n');
		}
		GameObject builder = GameObject.Find("LabyrinthBuilder");
		if (builder != null) {
			Maze(builder.GetComponent<BuildLabyrinth>(), screen);
			GameObject ghost = GameObject.Find("Ghost(Clone)");
			screen.Append("Ghost: " + (ghost == null ? "eaten, coming back" : ghost.transform.FindChild("Collider").GetComponent<Renderer>().material.name) + "\n");
		}
		return screen.ToString();
	}

	// The top view, north up: # wall, . pellet, o power pellet, C pacman, G ghost.
	static void Maze(BuildLabyrinth build, StringBuilder screen) {
		const string marks = " #.oCG";
		char[][] rows = build.labyrinthString.Trim('\n').Split('\n').Select(l => new string(' ', l.Length).ToCharArray()).ToArray();
		float cell = build.wall.transform.localScale.x;
		foreach (GameObject go in Engine.Objects()) {
			int mark = go.layer == 8 ? 1 : go.tag == "Pellet" ? 2 : go.tag == "PowerPellet" ? 3 : go.tag == "Player" ? 4 : go.tag == "Ghost" ? 5 : 0;
			int x = Mathf.RoundToInt((go.transform.position.x - build.labyrinthOffset.x) / cell);
			int z = Mathf.RoundToInt((build.labyrinthOffset.z - go.transform.position.z) / cell);
			if (mark > 0 && z >= 0 && z < rows.Length && x >= 0 && x < rows[z].Length && marks.IndexOf(rows[z][x]) < mark) {
				rows[z][x] = marks[mark];
			}
		}
		foreach (char[] row in rows) {
			screen.Append(row).Append('\n');
		}
	}
}
