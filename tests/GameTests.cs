using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs, played through the start program's scenes.
public class GameTests {
	/// <summary>
	/// A label counts as highlighted while its first child object is active.
	/// </summary>
	static bool Highlighted(string label) {
		return GameObject.Find(label).transform.GetChild(0).gameObject.active;
	}

	static TextMesh Label(string label) {
		return GameObject.Find(label).GetComponent<TextMesh>();
	}

	/// <summary>
	/// The material name on the ghost's child named Collider; the power tests expect Vulnerable
	/// during power and Ghost otherwise.
	/// </summary>
	static string Worn() {
		return Play.Ghost.transform.FindChild("Collider").GetComponent<Renderer>().material.name;
	}

	[Fact]
	public void GazeHighlightsALabelAndLookingAwayResetsIt() {
		Play.Scene(Scenes.Menu);
		// On the menu's first step the view already rests on Start.
		Assert.True(Highlighted("Start"));
		Play.Mouse(45, 0);
		Engine.Wait(1.5f);
		Assert.False(Highlighted("Start"));
		Assert.Equal(Color.white, Label("Start").color);
		Assert.True(Highlighted("Difficulty"));
		// Partway through a gaze the label is tinted, its red near half and its blue full.
		Assert.InRange(Label("Difficulty").color.r, 0.4f, 0.6f);
		Assert.Equal(1, Label("Difficulty").color.b);
		// One step of looking away clears both the highlight and the tint.
		Play.Mouse(-45, 0);
		Engine.Step();
		Assert.False(Highlighted("Difficulty"));
		Assert.Equal(Color.white, Label("Difficulty").color);
		Play.Mouse(45, 0);
		// Had looking away not reset the gaze, 1.5 + 2.5 = 4 seconds would pass the 3.1 by which
		// the next test sees an activation; the text still shows 0.
		Engine.Wait(2.5f);
		Assert.Equal("Difficulty: 0", Label("Difficulty").text);
	}

	[Fact]
	public void EachActivationCyclesTheDifficultyAndTheGhostPlaysItsRuleSet() {
		Play.Scene(Scenes.Menu);
		Play.Mouse(45, 0);
		var texts = new List<string>();
		// The first activation comes within 3.1 seconds of gaze and each further one 3 seconds
		// later, so the readings run 1, 2, 0, 1: the difficulty wraps after 2.
		Engine.Wait(3.1f);
		texts.Add(Label("Difficulty").text);
		for (int i = 0; i < 3; i++) {
			Engine.Wait(3);
			texts.Add(Label("Difficulty").text);
		}
		Assert.Equal(new[] { "Difficulty: 1", "Difficulty: 2", "Difficulty: 0", "Difficulty: 1" }, texts);
		Play.Mouse(-45, 0);
		// Resting on Start for 3.1 seconds loads the game with difficulty 1, the last reading,
		// whose rule set the ghost gets.
		Engine.Wait(3.1f);
		Assert.Equal(Scenes.Game, Engine.sceneName);
		var options = GameObject.Find("GameOptions").GetComponent<MyGameOptions>();
		Assert.Same(options.ruleSet_Experiment1, Play.Ghost.GetComponent<LookRotation_TowardsTarget>().ruleSet);
		var expected = new[] { options.ruleSet_Easy, options.ruleSet_Experiment1, options.ruleSet_Experiment2 };
		// Spawning under each difficulty maps 0, 1 and 2 to the Easy, Experiment1 and Experiment2
		// rule sets.
		for (options.difficulty = 0; options.difficulty < 3; options.difficulty++) {
			Play.Builder.spawnGhost();
			Assert.Same(expected[options.difficulty], Play.Builder.instantiatedGhost.GetComponent<LookRotation_TowardsTarget>().ruleSet);
		}
	}

	[Fact]
	public void LookingAtStartLoadsTheGameWithTheOptionsKept() {
		Play.Scene(Scenes.Menu);
		var options = GameObject.Find("GameOptions");
		options.GetComponent<MyGameOptions>().labyrinthSizeX = 11;
		options.GetComponent<MyGameOptions>().labyrinthSizeY = 13;
		Engine.Wait(3.1f);
		Assert.Equal(Scenes.Game, Engine.sceneName);
		// The options object set in the menu survives the scene change.
		Assert.Same(options, GameObject.Find("GameOptions"));
		// labyrinthSizeY sets the number of maze lines and labyrinthSizeX their length.
		Assert.Equal(13, Play.Maze().Length);
		Assert.All(Play.Maze(), line => Assert.Equal(11, line.Length));
		// A game started from the menu uses the player-controlled pacman.
		Assert.Equal("Pacman (playerControlled)(Clone)", Play.Pacman.name);
	}

	[Fact]
	public void EachGameBuildsANewMazeWithPelletsAndLinkedWaypoints() {
		Play.Scene(Scenes.Game);
		string[] maze = Play.Maze();
		BuildLabyrinth build = Play.Builder;
		// The maze is indexed as [x, line], and ways lists its open cells.
		char[,] grid = new char[maze[0].Length, maze.Length];
		var ways = new List<(int, int)>();
		for (int line = 0; line < maze.Length; line++) {
			for (int x = 0; x < maze[0].Length; x++) {
				grid[x, line] = maze[line][x];
				if (maze[line][x] == ' ') {
					ways.Add((x, line));
				}
			}
		}
		// There is one layer-8 object per non-open cell and one pellet counted per open cell.
		Assert.Equal(grid.Length - ways.Count, Engine.Objects().Count(g => g.layer == 8));
		Assert.Equal(ways.Count, Pellet.pelletCountThisGame);
		// The pacman has eaten the pellet that it started on.
		var pellets = GameObject.FindGameObjectsWithTag("Pellet").Select(g => Play.Cell(g.transform.position)).ToList();
		var powerPellets = GameObject.FindGameObjectsWithTag("PowerPellet").Select(g => Play.Cell(g.transform.position)).ToList();
		Assert.Equal(ways.Count - 1, pellets.Count + powerPellets.Count);
		// Power pellets lie exactly on the cells that powerPelletCheck accepts, plain pellets on
		// the rest.
		Assert.All(powerPellets, c => Assert.True(build.powerPelletCheck(c.x, c.line, grid)));
		Assert.All(pellets, c => Assert.False(build.powerPelletCheck(c.x, c.line, grid)));
		var wayPoints = GameObject.FindGameObjectsWithTag("WayPoint").ToDictionary(g => Play.Cell(g.transform.position), g => g.transform);
		// Waypoints stand exactly on the open cells that waypointCheck accepts.
		Assert.Equal(ways.Where(c => build.waypointCheck(c.Item1, c.Item2, grid)).OrderBy(c => c), wayPoints.Keys.OrderBy(c => c));
		foreach (var (cell, wayPoint) in wayPoints) {
			var links = wayPoint.GetComponent<Waypoint_SendMessage>();
			var found = new[] { links.WpNorth, links.WpEast, links.WpSouth, links.WpWest };
			// North is the line above, as line numbers grow southward.
			var steps = new[] { (0, -1), (1, 0), (0, 1), (-1, 0) };
			for (int direction = 0; direction < 4; direction++) {
				Transform expected = null;
				var (dx, dy) = steps[direction];
				// From the neighbour cell in each direction, the expected link is the first
				// waypoint met along open cells, or null when a wall comes first.
				for (int x = cell.x + dx, line = cell.line + dy; grid[x, line] == ' ' && expected == null; x += dx, line += dy) {
					wayPoints.TryGetValue((x, line), out expected);
				}
				Assert.Same(expected, found[direction]);
			}
		}
		Play.Scene(Scenes.Game);
		// Each load builds a different maze.
		Assert.NotEqual(maze, Play.Maze());
	}

	[Fact]
	public void GhostAndPacmanStartApartAndAnEatenGhostComesBack() {
		Play.Scene(Scenes.Game);
		// Both characters start inside waypoint bounds, at different waypoints.
		Transform ghostStart = LookRotation_TowardsTarget.isInsideWaypointBounds(Play.Ghost.transform.position);
		Transform pacmanStart = LookRotation_TowardsTarget.isInsideWaypointBounds(Play.Pacman.transform.position);
		Assert.NotNull(ghostStart);
		Assert.NotNull(pacmanStart);
		Assert.NotSame(ghostStart, pacmanStart);
		Play.Freeze(Play.Pacman);
		Object.Destroy(Play.Ghost);
		// The ghost is still gone 0.2 seconds before ghostRespawnTime and back 0.2 seconds after
		// it, away from the frozen pacman's waypoint.
		Engine.Wait(Play.Builder.ghostRespawnTime - 0.2f);
		Assert.Null(Play.Ghost);
		Engine.Wait(0.4f);
		Assert.NotNull(Play.Ghost);
		Assert.NotSame(pacmanStart, LookRotation_TowardsTarget.isInsideWaypointBounds(Play.Ghost.transform.position));
	}

	[Fact]
	public void TheMouseTurnsTheViewAndThePacmanWalksThatWayUntilAWall() {
		Play.Game();
		Play.NoGhost();
		GameObject pacman = Play.Pacman;
		var move = pacman.GetComponent<MoveForward>();
		// Equal speeds keep a power pellet eaten on the way from changing the pace.
		move.powerSpeed = move.moveSpeed = move.normSpeed;
		var (x, line) = Play.Cell(pacman.transform.position);
		string[] maze = Play.Maze();
		// The neighbours north, east, south and west; the walk goes toward the first open one.
		var open = new[] { maze[line - 1][x], maze[line][x + 1], maze[line + 1][x], maze[line][x - 1] };
		int direction = System.Array.IndexOf(open, ' ');
		// Heading north is +z, as Cell maps a line to -z.
		var heading = new[] { Vector3.forward, Vector3.right, Vector3.back, Vector3.left }[direction];
		Play.Mouse(90 * direction, 20);
		Vector3 start = pacman.transform.position;
		Engine.Wait(0.5f);
		Vector3 moved = pacman.transform.position - start;
		// In half a second it covers 0.4 to 0.5 units along the heading and none vertically.
		Assert.InRange(moved.x * heading.x + moved.z * heading.z, 0.4f, 0.5f);
		Assert.Equal(0, moved.y);
		Engine.Wait(16);
		Vector3 stopped = pacman.transform.position;
		Engine.Wait(0.2f);
		Assert.Equal(stopped, pacman.transform.position);
		Bounds body = pacman.GetComponent<CharacterController>().bounds;
		var walls = Engine.Objects().Where(g => g.layer == 8).Select(g => g.GetComponent<BoxCollider>().bounds).ToList();
		// It stops with a wall within 0.3 units ahead of its center but not within 0.2, as the
		// controller undoes any move that would overlap a solid collider.
		Assert.Contains(walls, wall => wall.Contains(body.center + heading * 0.3f));
		Assert.DoesNotContain(walls, wall => wall.Contains(body.center + heading * 0.2f));
		// LerpAngle with t of 1 brings the minimap yaw to within 180 degrees of the heading, so
		// the difference is the signed error, expected within one degree.
		Assert.InRange(Mathf.LerpAngle(90 * direction, pacman.transform.FindChild("MinimapOrientation").rotation.eulerAngles.y, 1) - 90 * direction, -1, 1);
	}

	[Fact]
	public void EatingPelletsScoresAndTheLastOneWins() {
		Play.Game();
		Play.NoGhost();
		Play.Freeze(Play.Pacman);
		int before = Play.Minimap("Points").GetComponent<PointsDisplay>().points;
		GameObject[] pellets = GameObject.FindGameObjectsWithTag("Pellet").Concat(GameObject.FindGameObjectsWithTag("PowerPellet")).ToArray();
		// Standing on a pellet for one step adds 100 points.
		Play.Pacman.transform.position = pellets[0].transform.position;
		Engine.Step();
		Assert.Equal("Points:\t" + (before + 100), Play.Minimap("Points").GetComponent<TextMesh>().text);
		// Besides the pellet just eaten, only pellets[1] is left; eating it sends the game back to
		// the menu.
		foreach (GameObject pellet in pellets.Skip(2)) {
			Object.Destroy(pellet);
		}
		Engine.Step();
		Play.Pacman.transform.position = pellets[1].transform.position;
		Engine.Step();
		Assert.Equal(Scenes.Menu, Engine.sceneName);
	}

	[Fact]
	public void APowerPelletGivesPowerAndPowerSpeedForItsTime() {
		Play.Game();
		Play.Freeze(Play.Ghost);
		var move = Play.Pacman.GetComponent<MoveForward>();
		// With the normal speed zero, moveSpeed shows whether power is on.
		move.normSpeed = move.moveSpeed = 0;
		move.powerSpeed = 0.01f;
		var state = Play.Pacman.GetComponent<PacmanState>();
		state.powerTime = 1;
		Vector3 ghost = Play.Ghost.transform.position;
		// The power pellet farthest from the ghost, so the pacman lands away from it.
		GameObject power = GameObject.FindGameObjectsWithTag("PowerPellet").OrderBy(p => Vector3.Distance(p.transform.position, ghost)).Last();
		Play.Pacman.transform.position = power.transform.position;
		Engine.Step();
		Assert.True(state.isPower());
		Assert.Equal(0.01f, move.moveSpeed);
		Assert.Equal("Vulnerable", Worn());
		// 1.1 seconds outlasts the one-second powerTime.
		Engine.Wait(1.1f);
		Assert.False(state.isPower());
		Assert.Equal(0, move.moveSpeed);
		Assert.Equal("Ghost", Worn());
	}

	[Fact]
	public void WithPowerContactEatsTheGhostWithoutItLosesTheGame() {
		Play.Game();
		Play.Freeze(Play.Ghost);
		Play.Freeze(Play.Pacman);
		var points = Play.Minimap("Points").GetComponent<PointsDisplay>();
		Play.Pacman.SendMessage("powerPellet");
		int before = points.points;
		// Placed 0.6 units apart, the two are in contact; with power the ghost is eaten for 1000
		// points.
		Play.Ghost.transform.position = Play.Pacman.transform.position + new Vector3(0.6f, 0, 0);
		Engine.Step();
		Assert.Null(Play.Ghost);
		Assert.Equal(before + 1000, points.points);
		// A respawn time of zero brings the ghost back on the next step.
		Play.Builder.ghostRespawnTimeLeft = 0;
		Engine.Step();
		Play.Freeze(Play.Ghost);
		// Without power the same contact ends the game in the menu.
		Play.Pacman.GetComponent<PacmanState>().powerTimeLeft = 0;
		Play.Ghost.transform.position = Play.Pacman.transform.position + new Vector3(0.6f, 0, 0);
		Engine.Step();
		Assert.Equal(Scenes.Menu, Engine.sceneName);
	}

	[Fact]
	public void TheTimeCountsDownAndItsEndEndsTheGame() {
		Play.Scene(Scenes.Game);
		Play.Freeze(Play.Ghost);
		Play.Freeze(Play.Pacman);
		// Just under a second in, the clock already reads 4:59.
		Engine.Wait(0.98f);
		Assert.Equal("Time:\t4:59", Play.Minimap("Time").GetComponent<TextMesh>().text);
		// Waiting 0.04 seconds outlasts the 0.03 left, so the clock runs out and the menu loads.
		Play.Minimap("Time").GetComponent<TimeDisplay>().timeLeft = 0.03f;
		Engine.Wait(0.04f);
		Assert.Equal(Scenes.Menu, Engine.sceneName);
	}

	[Fact]
	public void ConditionsReadTheLiveGame() {
		Play.Scene(Scenes.Game);
		Play.Freeze(Play.Ghost);
		Play.Freeze(Play.Pacman);
		// The pacman may have started on a power pellet and eaten it, so power is cleared first.
		Play.Pacman.GetComponent<PacmanState>().powerTimeLeft = 0;
		var powered = new ConditionValues.Bool(ConditionValues.isPower, true);
		var early = new ConditionValues.MinMax(ConditionValues.TimeLeftCond, 290, 300);
		Assert.False(powered.isMet());
		Assert.True(early.isMet());
		Play.Pacman.SendMessage("powerPellet");
		Play.Minimap("Time").GetComponent<TimeDisplay>().timeLeft = 100;
		Assert.True(powered.isMet());
		Assert.False(early.isMet());
		Play.NoGhost();
		// With no ghost, the distance condition is not met.
		Assert.False(new ConditionValues.Bool(ConditionValues.normalizedDistFromTarget, true).isMet());
	}

	[Fact]
	public void TheGhostWalksTheWaypointsByTheStrategyOfItsRuleSet() {
		Play.Scene(Scenes.Game);
		Play.Freeze(Play.Pacman);
		Play.Pacman.GetComponent<PacmanState>().powerTimeLeft = 0;
		var ai = Play.Ghost.GetComponent<LookRotation_TowardsTarget>();
		// Without power the ghost starts on strategy -1, with the pacman as its final target.
		Assert.Equal(-1, ai.strategy);
		Assert.Same(Play.Pacman, ai.finalTarget);
		// Within 0.2 seconds the waypoint distance to the pacman shrinks by 0.15 to 0.25.
		float before = ai.findWayToFirstDistance(Play.Pacman.transform);
		Engine.Wait(0.2f);
		Assert.InRange(ai.findWayToFirstDistance(Play.Pacman.transform), before - 0.25f, before - 0.15f);
		// Far away from the ghost and from power, the pacman stays out of its reach while it decides anew.
		Vector3 ghost = Play.Ghost.transform.position;
		var powerCells = GameObject.FindGameObjectsWithTag("PowerPellet").Select(p => Play.Cell(p.transform.position)).ToList();
		Play.Pacman.transform.position = GameObject.FindGameObjectsWithTag("WayPoint").Where(w => !powerCells.Contains(Play.Cell(w.transform.position)))
			.OrderBy(w => Vector3.Distance(w.transform.position, ghost)).Last().transform.position;
		// A one-rule set: strategy 1 while the pacman has no power.
		ai.ruleSet = new RuleSet();
		ai.ruleSet.addRule(new RuleSet.Rule(1, new ConditionValues.Bool(ConditionValues.isPower, false)));
		// The ghost gets up to 15 seconds to switch; strategy 1 aims at a waypoint.
		Play.Until(() => ai.strategy == 1, 15);
		Assert.Equal(1, ai.strategy);
		Assert.Equal("WayPoint", ai.finalTarget.tag);
		// Power breaks the rule, and the ghost goes back to the pacman.
		Play.Pacman.SendMessage("powerPellet");
		Play.Until(() => ai.strategy == -1, 15);
		Assert.Same(Play.Pacman, ai.finalTarget);
		// A random pick is one of the ghost's current links.
		ai.findRandomWP();
		Assert.Contains(ai.target.transform, new[] { ai.WpNorth, ai.WpEast, ai.WpSouth, ai.WpWest });
	}

	[Fact]
	public void TheGameSceneOnItsOwnIsPlayedByTheComputer() {
		// Loaded without the menu, the game has no options object, a 16 by 16 maze, a ghost rule
		// set without rules, and a pacman played by its own AI.
		Play.Scene(Scenes.Game);
		Assert.Null(GameObject.Find("GameOptions"));
		Assert.Equal("Pacman(Clone)", Play.Pacman.name);
		Assert.Equal(16, Play.Maze().Length);
		Assert.All(Play.Maze(), line => Assert.Equal(16, line.Length));
		Assert.Null(Play.Ghost.GetComponent<LookRotation_TowardsTarget>().ruleSet.rules);
		var ai = Play.Pacman.GetComponent<LookRotation_TowardsTarget>();
		// That AI is on strategy 3 unless the pacman has power, then -1.
		Assert.Equal(Play.Pacman.GetComponent<PacmanState>().isPower() ? -1 : 3, ai.strategy);
	}
}
