// The start program's scenes: the objects and prefabs that the engine's scene files would hold, for
// the stand-in of the Unity engine in stubs/. Layers: 8 walls, 9 waypoints, 10 characters, and 13,
// the scripts' own layer for a search target.
using UnityEngine;

/// <summary>
/// Each scene is a build action that Engine.Start or a level load runs. StartMenu puts its objects
/// straight into the scene. Labyrinth makes a builder and a set of prefabs, then takes the prefabs
/// out with Engine.Prefab, so they serve only as templates for copies.
/// </summary>
public static class Scenes {
	public const string Menu = "StartMenu";
	public const string Game = "Labyrinth";

	// The searches see characters only while they are lifted to layer 13.
	static readonly LayerMask searchMask = (1 << 8) | (1 << 9) | (1 << 13);
	/// <summary>
	/// Walls 8, waypoints 9 and characters 10 give 256 + 512 + 1024 = 1792.
	/// </summary>
	static readonly LayerMask characterMask = (1 << 8) | (1 << 9) | (1 << 10);

	public static void Register() {
		Engine.Register(Menu, StartMenu);
		Engine.Register(Game, Labyrinth);
	}

	/// <summary>
	/// The GameObject constructor already adds the object to the scene. Parenting comes afterwards
	/// and keeps the world position, so a child stays at the origin under a moved parent: a
	/// Highlight under a label at (0, 0, 10) gets the local position (0, 0, -10).
	/// </summary>
	static GameObject Make(string name, GameObject parent, string tag = "Untagged", int layer = 0) {
		var go = new GameObject(name) { tag = tag, layer = layer };
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		return go;
	}

	static BoxCollider Box(GameObject go, float size, bool trigger) {
		var box = go.AddComponent<BoxCollider>();
		box.size = Vector3.one * size;
		box.isTrigger = trigger;
		return box;
	}

	// The view at the origin facing +z: "Start" straight ahead, the difficulty 45 degrees right.
	static void StartMenu() {
		Make("GameOptions", null).AddComponent<MyGameOptions>();
		var view = Make("Camera", null);
		view.AddComponent<LookRotation_Mouse>();
		view.AddComponent<MenuCursor>();
		Label("Start", "Start", new Vector3(0, 0, 10)).AddComponent<MenuActionLoadScene>().sceneName = Game;
		Label("Difficulty", "Difficulty: 0", new Vector3(10, 0, 10)).AddComponent<MenuActionDifficulty>();
	}

	/// <summary>
	/// The label gets the MenuElement tag and a flat 4 by 1 by 0.2 box collider. Its Highlight
	/// child starts inactive, and Program marks the label as looked at only while that child is
	/// active.
	/// </summary>
	static GameObject Label(string name, string text, Vector3 position) {
		var label = Make(name, null, "MenuElement");
		label.transform.position = position;
		label.AddComponent<BoxCollider>().size = new Vector3(4, 1, 0.2f);
		label.AddComponent<TextMesh>().text = text;
		Make("Highlight", label).active = false;
		return label;
	}

	static void Labyrinth() {
		var builder = Make("LabyrinthBuilder", null);
		var build = builder.AddComponent<BuildLabyrinth>();
		build.labyrinthGen = builder.GetComponent<LabyrinthGenerator>();
		build.wayPointsParentObject = Make("WayPoints", builder);
		build.enviromentParentObject = Make("Environment", builder);

		// Layer 8 puts walls in both masks, and Program's top view draws this layer as #.
		build.wall = Make("Wall", null, layer: 8);
		Box(build.wall, 1, false);
		// The pillar reuses the wall object, so both fields hold one template.
		build.pillair = build.wall;
		build.ground = Make("Ground", null);
		// Program's top view marks the Pellet and PowerPellet tags with . and o.
		build.pellet = Make("Pellet", null, "Pellet");
		Box(build.pellet, 0.2f, true);
		build.pellet.AddComponent<Pellet>();
		build.powerPellet = Make("PowerPellet", null, "PowerPellet");
		Box(build.powerPellet, 0.3f, true);
		build.powerPellet.AddComponent<Pellet>().points = 500;
		build.powerPellet.AddComponent<PowerPellet>();
		build.wayPoint = Make("WayPoint", null, "WayPoint", 9);
		Box(build.wayPoint, 1, true);
		var links = build.wayPoint.AddComponent<Waypoint_SendMessage>();
		links.myLayerMask = searchMask;
		links.characterLayermask = characterMask;

		// An empty but non-null RuleSet still makes Character give the ghost rule-driven steering
		// rather than the mouse.
		build.ghost = Character("Ghost", "Ghost", new RuleSet());
		// Program finds this child by the name Collider and prints its Renderer's material name.
		// The renderer starts on the normal material.
		var body = Make("Collider", build.ghost);
		Box(body, 0.9f, true);
		var contact = body.AddComponent<GhostCollsisionWithPacman>();
		contact.normalColor = new Material("Ghost");
		contact.vulnerableColor = new Material("Vulnerable");
		body.AddComponent<Renderer>().material = contact.normalColor;

		// With no rule set, this Pacman gets the mouse camera and dive steering in Pacman below.
		build.pacman_player = Pacman("Pacman (playerControlled)", null);
		var rules = new RuleSet();
		rules.addRule(new RuleSet.Rule(3, new ConditionValues.Bool(ConditionValues.isPower, false)));
		build.pacman = Pacman("Pacman", rules);

		// Engine.Prefab takes each of these, with its children, out of the object and collider
		// lists, so they are not found, updated or hit. The wall also serves as the pillar, so it
		// is listed once.
		foreach (var prefab in new[] { build.wall, build.ground, build.pellet, build.powerPellet, build.wayPoint, build.ghost, build.pacman_player, build.pacman }) {
			Engine.Prefab(prefab);
		}
	}

	// Steered by its rule set along the waypoints when it has one, else by the mouse.
	static GameObject Character(string name, string tag, RuleSet rules) {
		var character = Make(name, null, tag, 10);
		character.AddComponent<CharacterController>().size = Vector3.one * 0.5f;
		var visual = Make("Visual", character);
		if (rules != null) {
			var ai = character.AddComponent<LookRotation_TowardsTarget>();
			ai.visual = visual;
			ai.myLayerMask = searchMask;
			ai.characterLayermask = characterMask;
			ai.ruleSet = rules;
		}
		character.AddComponent<MoveForward>().visual = visual;
		return character;
	}

	static GameObject Pacman(string name, RuleSet rules) {
		var pacman = Character(name, "Player", rules);
		pacman.AddComponent<PacmanState>();
		var orientation = Make("MinimapOrientation", pacman);
		var minimap = Make("Minimap", orientation);
		var points = Make("Points", minimap);
		points.AddComponent<TextMesh>().text = "Points:\t0";
		points.AddComponent<PointsDisplay>();
		var time = Make("Time", minimap);
		time.AddComponent<TextMesh>().text = "Time:\t5:00";
		time.AddComponent<TimeDisplay>();
		var visual = pacman.transform.FindChild("Visual").gameObject;
		if (rules == null) {
			// In a copy only the root gets the (Clone) suffix, so this child keeps the name Camera
			// and Program's Find("Camera") reaches it.
			var view = Make("Camera", pacman);
			view.AddComponent<LookRotation_Mouse>();
			var dive = pacman.AddComponent<LookRoatationToDive>();
			dive.diveCam = view;
			dive.visual = visual;
			orientation.AddComponent<SameYRotation>().copyYRotation = view;
		} else {
			// An AI Pacman has no camera, so its minimap follows the Y rotation of the Visual
			// child instead.
			orientation.AddComponent<LerpYRotation>().target = visual;
		}
		return pacman;
	}
}
