using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the start program's scenes on the engine stand-in, as the start program does.
static class Play {
	public const string Empty = "Empty";

	static Play() {
		Scenes.Register();
		Engine.Register(Empty, () => { });
	}

	// The scene's first step: its objects have started.
	public static void Scene(string name) {
		Engine.Start(name);
		Engine.Step();
	}

	// The game as the start menu starts it: the view rests on "Start" for its time.
	public static void Game() {
		Scene(Scenes.Menu);
		Engine.Wait(3.1f);
		Assert.Equal(Scenes.Game, Engine.sceneName);
	}

	public static GameObject Ghost {
		get { return GameObject.Find("Ghost(Clone)"); }
	}

	public static GameObject Pacman {
		get { return GameObject.FindGameObjectWithTag("Player"); }
	}

	public static BuildLabyrinth Builder {
		get { return GameObject.Find("LabyrinthBuilder").GetComponent<BuildLabyrinth>(); }
	}

	public static GameObject Minimap(string name) {
		return Pacman.transform.FindChild("MinimapOrientation").FindChild("Minimap").FindChild(name).gameObject;
	}

	public static void Freeze(GameObject character) {
		var move = character.GetComponent<MoveForward>();
		move.normSpeed = move.powerSpeed = move.moveSpeed = 0;
	}

	// Eats the ghost for the rest of the test.
	public static void NoGhost() {
		Builder.ghostRespawnTimeLeft = 1e6f;
		UnityEngine.Object.Destroy(Ghost);
		Engine.Step();
	}

	public static void Mouse(float dx, float dy) {
		Engine.SetAxis("Mouse X", dx);
		Engine.SetAxis("Mouse Y", dy);
		Engine.Step();
	}

	// Steps until the condition holds, for at most the given seconds.
	public static void Until(Func<bool> condition, float seconds) {
		for (int i = 0; i < seconds / Engine.StepSeconds && !condition(); i++) {
			Engine.Step();
		}
	}

	public static string[] Maze() {
		return Builder.labyrinthString.Trim('\n').Split('\n');
	}

	// The maze cell (x, line) of a position; the maze starts at the origin with unit cells.
	public static (int x, int line) Cell(Vector3 position) {
		return (Mathf.RoundToInt(position.x), Mathf.RoundToInt(-position.z));
	}
}

// Runs a test in a new empty current folder, as the evolution library works in the current folder.
sealed class TempFolder : IDisposable {
	readonly string before = Directory.GetCurrentDirectory();
	readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

	public TempFolder() {
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
	}

	public void Dispose() {
		Directory.SetCurrentDirectory(before);
		Directory.Delete(folder, true);
	}
}
