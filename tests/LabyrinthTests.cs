/*
 * Checks the maze generator, the cell tests that decide where waypoints and power pellets go, and
 * the waypoint links and path searches, on small hand-made grids and objects. Grid turns lines of
 * text into an [x, line] array of their characters, the layout that the builder's checks take.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LabyrinthTests {
	static char[,] Grid(params string[] lines) {
		var grid = new char[lines[0].Length, lines.Length];
		for (int line = 0; line < lines.Length; line++) {
			for (int x = 0; x < lines[0].Length; x++) {
				grid[x, line] = lines[line][x];
			}
		}
		return grid;
	}

	[Fact]
	public void TheGeneratedMazeIsOneTreeInsideItsWallBorder() {
		var generator = new GameObject("Generator").AddComponent<LabyrinthGenerator>();
		generator.run(15, 11);
		string[] lines = generator.labyrinth_string.Split('\n');
		// The string ends in a newline, so the split leaves an empty twelfth part.
		Assert.Equal("", lines[11]);
		char[,] grid = Grid(lines.Take(11).ToArray());
		Assert.Equal((15, 11), (grid.GetLength(0), grid.GetLength(1)));
		var ways = new HashSet<(int, int)>();
		for (int line = 0; line < 11; line++) {
			for (int x = 0; x < 15; x++) {
				// A two-cell border of wall surrounds the inside.
				if (x < 2 || x > 12 || line < 2 || line > 8) {
					Assert.Equal('#', grid[x, line]);
				} else if (grid[x, line] == ' ') {
					ways.Add((x, line));
				}
			}
		}
		// Counting only the right and lower neighbour counts each link once; n open cells with n -
		// 1 links, all connected as the search below shows, form one tree without loops.
		var links = ways.SelectMany(w => new[] { (w.Item1 + 1, w.Item2), (w.Item1, w.Item2 + 1) }).Count(ways.Contains);
		Assert.Equal(ways.Count - 1, links);
		var reached = new HashSet<(int, int)> { ways.First() };
		var open = new Queue<(int, int)>(reached);
		while (open.Count > 0) {
			var (x, line) = open.Dequeue();
			foreach (var next in new[] { (x + 1, line), (x - 1, line), (x, line + 1), (x, line - 1) }) {
				if (ways.Contains(next) && reached.Add(next)) {
					open.Enqueue(next);
				}
			}
		}
		Assert.Equal(ways.Count, reached.Count);
		string first = generator.labyrinth_string;
		generator.run(15, 11);
		Assert.NotEqual(first, generator.labyrinth_string);
	}

	[Fact]
	public void DeadEndsTakePowerPelletsAndStraightCorridorsNoWaypoint() {
		var build = new GameObject("Builder").AddComponent<BuildLabyrinth>();
		char[,] cross = Grid("#####", "## ##", "#   #", "## ##", "#####");
		// The crossing has four open sides, so it is a waypoint without a power pellet; the dead
		// end west of it gets both.
		Assert.True(build.waypointCheck(2, 2, cross));
		Assert.False(build.powerPelletCheck(2, 2, cross));
		Assert.True(build.waypointCheck(1, 2, cross));
		Assert.True(build.powerPelletCheck(1, 2, cross));
		Assert.False(build.waypointCheck(0, 0, cross));
		Assert.False(build.powerPelletCheck(0, 0, cross));
		char[,] corner = Grid("####", "#  #", "# ##", "####");
		// A corner open to the east and south is a waypoint without a power pellet.
		Assert.True(build.waypointCheck(1, 1, corner));
		Assert.False(build.powerPelletCheck(1, 1, corner));
		// The grid's edge counts as wall.
		char[,] across = Grid("   ");
		// The middle of a straight corridor gets neither; its end, open only to the east, counts
		// as a dead end.
		Assert.False(build.waypointCheck(1, 0, across));
		Assert.False(build.powerPelletCheck(1, 0, across));
		Assert.True(build.waypointCheck(0, 0, across));
		Assert.True(build.powerPelletCheck(0, 0, across));
		// Nor does the middle of a vertical corridor.
		Assert.False(build.waypointCheck(0, 1, Grid(" ", " ", " ")));
	}

	static Waypoint_SendMessage WayPoint(float x, float z) {
		// A trigger waypoint on layer 9 whose sight mask covers layers 8, 9 and 13 and whose
		// character mask is layer 9.
		var go = new GameObject("WayPoint") { tag = "WayPoint", layer = 9 };
		go.transform.position = new Vector3(x, 0, z);
		go.AddComponent<BoxCollider>().isTrigger = true;
		var links = go.AddComponent<Waypoint_SendMessage>();
		links.myLayerMask = (1 << 8) | (1 << 9) | (1 << 13);
		links.characterLayermask = 1 << 9;
		return links;
	}

	[Fact]
	public void AWaypointLinksTheWaypointsInSightButNotOneBehindAWall() {
		Play.Scene(Play.Empty);
		// The waypoint at z 2 sits behind the wall at z 1, so only the east one is linked.
		Waypoint_SendMessage here = WayPoint(0, 0), east = WayPoint(3, 0);
		WayPoint(0, 2);
		var wall = new GameObject("Wall") { layer = 8 };
		wall.AddComponent<BoxCollider>();
		wall.transform.position = new Vector3(0, 0, 1);
		here.addAllWPs(3);
		Assert.Same(east.transform, here.WpEast);
		Assert.Null(here.WpNorth);
		Assert.Null(here.WpSouth);
		Assert.Null(here.WpWest);
	}

	[Fact]
	public void TheWaypointSearchesLeaveALoopOfLinks() {
		Play.Scene(Play.Empty);
		var wayPoints = new GameObject("WayPoints").transform;
		wayPoints.parent = new GameObject("LabyrinthBuilder").transform;
		// A loop A B C D, and F south of A: every search goes round the loop before it looks south.
		Waypoint_SendMessage a = WayPoint(0, 0), b = WayPoint(3, 0), c = WayPoint(3, 3), d = WayPoint(0, 3), f = WayPoint(0, -3);
		foreach (var wayPoint in new[] { a, b, c, d, f }) {
			wayPoint.transform.parent = wayPoints;
			wayPoint.addAllWPs(5);
		}
		Transform nowhere = new GameObject("Nowhere").transform;
		nowhere.position = new Vector3(10, 0, 10);
		// From A the way to F is F itself, three units off; an object that is no waypoint gives
		// null and distance 0.
		Assert.Same(f.transform, a.findWayToFirst(f.transform));
		Assert.Null(a.findWayToFirst(nowhere));
		Assert.Equal(3, a.findWayToFirstDistance(f.transform));
		Assert.Equal(0, a.findWayToFirstDistance(nowhere));
		// The path to F meets neither the other object nor a character.
		Assert.True(a.findWayToFirstObjNotOnPath(f.transform, nowhere));
		Assert.True(a.findWayToFirstNoCharacterOnPath(f.transform));
	}
}
