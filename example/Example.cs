// The host's part, played here in place of Unity: builds the board scene in code, then runs its frames
// on typed input.
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the board scene from Map and then drives it from the console; the tests build the same
/// board through BuildBoard.
/// </summary>
public static class Example {

	/// <summary>
	/// The board seen from above, the row of highest z first; every cell is a floor tile at y 0.
	/// </summary>
	public static readonly string[] Map = {
		"....P..",
		"g.....#",
		"0..O..1",
		"w......",
	};

	const string Legend = "x to the right, z up; 0 and 1 spawn points, g grass, w water, O gong, # wall, "
		+ "P pig (route: one tile -x, then one -z); every edge is open";

	/// <summary>
	/// Builds what the scene would hold; the players come from the prefab once the first frame starts the
	/// GameManager.
	/// </summary>
	public static GameManager BuildBoard() {
		// GameManager.Start indexes this by player number, so it needs an entry for each of
		// Properties.playerNumber players; only '0' and '1' fill it.
		var spawnPoints = new Vector3[2];
		for(int row = 0; row < Map.Length; row++) {
			for(int x = 0; x < Map[row].Length; x++) {
				// Row 0 is the highest z: with four rows, row 0 gives z 3 and row 2 gives z 1, so
				// '0' in column 0 of row 2 spawns at (0, 1, 1).
				int z = Map.Length - 1 - row;
				// Every cell gets a solid floor box at y 0, the special cells included. A body at
				// y 1 is held up because the physics looks one unit below it.
				GameObject tile = Place(new GameObject("Tile"), x, 0, z);
				tile.AddComponent<BoxCollider>();
				switch(Map[row][x]) {
					case '0': case '1':
						// The char arithmetic gives the index: '1' - '0' is 1. A spawn sits at y
						// 1, one unit above its tile.
						spawnPoints[Map[row][x] - '0'] = new Vector3(x, 1, z);
						break;
					case '#':
						// A wall stands at y 1, the height players move at, so a player moving
						// into it overlaps its box.
						Place(new GameObject("Wall") { tag = "Wall" }, x, 1, z).AddComponent<BoxCollider>();
						break;
					case 'g':
						// Special turns the tile itself into grass. The Blades child carries the
						// renderer whose material the tests read, and it is the renderer
						// WaveManager picks up when it wakes.
						Special(tile, "Grass", "rustle").AddComponent<Animator>();
						Child(tile, "Blades").AddComponent<Renderer>();
						break;
					case 'w':
						Special(tile, "Water", "splash");
						Child(tile, "Splash").AddComponent<ParticleSystem>();
						break;
					case 'O':
						Gong(Special(tile, "Gong", "gong"));
						break;
					case 'P':
						Pig(Place(new GameObject("Pig") { tag = "Pig" }, x, 1, z));
						break;
				}
			}
		}
		// WaveManager takes the renderers there are when it wakes, so it comes after the tiles.
		GameObject sceneManager = new GameObject("SceneManager") { tag = "SceneManager" };
		sceneManager.AddComponent<AudioSource>();
		sceneManager.AddComponent<WaveManager>();
		// GameManager goes on last and only gets Start on the first Engine.Step. The players exist
		// only after that frame.
		GameManager manager = sceneManager.AddComponent<GameManager>();
		manager.playerPrefab = PlayerPrefab();
		manager.spawnPoints = spawnPoints;
		manager.winningScore = 2;
		// Players stand at y 1, so a player who leaves the board is caught two units below
		// standing height.
		manager.fallHeight = -1;
		return manager;
	}

	static GameObject Special(GameObject tile, string tag, string clip) {
		// The chained assignment sets the name and the tag together. FindGameObjectWithTag finds
		// the tile by this tag.
		tile.name = tile.tag = tag;
		// This is a second box, next to the solid floor one. It is a trigger raised by 1 to cover
		// the tile's standing space at y 1, so a player on the tile overlaps it while the floor
		// box still holds them up.
		BoxCollider trigger = tile.AddComponent<BoxCollider>();
		trigger.center = new Vector3(0, 1, 0);
		trigger.isTrigger = true;
		tile.AddComponent<AudioSource>().clip = Clip(clip);
		return tile;
	}

	static void Gong(GameObject tile) {
		GongTile gong = tile.AddComponent<GongTile>();
		GameObject wave = Child(tile, "Wave");
		wave.tag = "Wave";
		gong.waveCollider = wave.AddComponent<SphereCollider>();
		gong.waveCollider.center = new Vector3(0, 1, 0);
		gong.waveCollider.isTrigger = true;
		// The wave child is switched off once its collider is set up. TriggerWave switches it on
		// for the length of a wave.
		wave.SetActive(false);
		gong.waveConfig = new WaveConfig {
			MinDistance = 0.5f, MaxDistance = 2.5f, MinWaveSpeed = 4, MaxWaveSpeed = 2,
			MinWaveSize = 0.5f, MaxWaveSize = 1, MinWaveStrength = 1, MaxWaveStrength = 0.2f, WaveSound = Clip("wave"),
		};
	}

	static void Pig(GameObject pig) {
		// From (4, 3) the route goes to (3, 3) and then to (3, 2).
		pig.AddComponent<PigBehaviour>().AtoB = new[] { Vector3.left, Vector3.back };
		pig.AddComponent<Rigidbody>();
		// The 0.8 body fits one tile: two such boxes one tile apart are 1 apart, against the 0.8
		// they would need to overlap.
		pig.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1, 0.8f);
		BoxCollider near = pig.AddComponent<BoxCollider>();
		// The 2.6 trigger reaches 1.3 + 0.4 = 1.7 from the pig to a player's edge. A player on any
		// of the eight neighbouring tiles, which is at most 1 away on each axis, overlaps it; a
		// player two tiles away does not.
		near.size = new Vector3(2.6f, 1, 2.6f);
		near.isTrigger = true;
	}

	/// <summary>
	/// Kept inactive, out of play; GameManager copies it for each player.
	/// </summary>
	static GameObject PlayerPrefab() {
		GameObject player = new GameObject("Player") { tag = "Character" };
		// Because the prefab is inactive, its scripts get no Awake, Start or Update, and Players()
		// never finds it. Instantiate makes each copy active.
		player.SetActive(false);
		player.AddComponent<Rigidbody>();
		player.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1, 0.8f);
		player.AddComponent<AudioSource>();
		PlayerMovement movement = player.AddComponent<PlayerMovement>();
		// These fields point into the prefab. Instantiate redirects every such reference to the
		// matching child of the copy.
		movement.Model = Child(player, "Model");
		movement.Model.AddComponent<Animator>();
		movement.body = Child(movement.Model, "Body");
		movement.body.AddComponent<Renderer>();
		movement.head = Child(movement.Model, "Head");
		movement.head.AddComponent<Renderer>().materials = new[] { new Material(), new Material() };
		movement.smoke = Child(player, "Smoke").AddComponent<ParticleSystem>();
		movement.mark = Child(player, "Mark").AddComponent<ParticleSystem>();
		movement.material0 = new Material();
		movement.material1 = new Material();
		movement.material2 = new Material();
		movement.material3 = new Material();
		movement.colors = new[] { new Color(0, 0, 1), new Color(1, 0, 0), new Color(1, 1, 0), new Color(1, 0, 1) };
		movement.steps = new[] { Clip("step0"), Clip("step1") };
		movement.smokeClip = Clip("smoke");
		return player;
	}

	static GameObject Place(GameObject o, int x, int y, int z) {
		o.transform.position = new Vector3(x, y, z);
		return o;
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		// Positions are world positions and a child does not follow its parent. The child takes
		// the parent's position at creation, so the parent must already be placed.
		child.transform.position = parent.transform.position;
		child.transform.parent = parent.transform;
		return child;
	}

	static AudioClip Clip(string name) {
		// The clip is only a name, which AudioSource prints when it is played.
		return new AudioClip { name = name };
	}

	public static PlayerMovement[] Players() {
		// Sorting by Player makes each index equal to the player number. Only active objects are
		// searched, so the prefab is left out.
		return Object.FindObjectsOfType<PlayerMovement>().OrderBy(p => p.Player).ToArray();
	}

	static string Tile(Transform t) {
		// Rounding prints whole tile coordinates even while a player is part-way through a move.
		return $"({(int)Mathf.Round(t.position.x)}, {(int)Mathf.Round(t.position.z)})";
	}

	static void Print(GameManager manager) {
		foreach(PlayerMovement p in Players()) {
			System.Console.WriteLine($"player {p.Player}: tile {Tile(p.transform)}, {(p.Model.activeSelf ? "shown" : "hidden")}, "
				+ $"{(p.isDead ? "dead" : "alive")}, score {manager.scores[p.Player]}");
		}
		System.Console.WriteLine($"pig: tile {Tile(GameObject.FindGameObjectWithTag("Pig").transform)}; "
			+ (Properties.playTime ? "play goes on" : "round over"));
	}

	/// <summary>
	/// Each word of a line is a button pressed for one frame (keyboardRight0) or an axis held until changed
	/// (dPadVertical1=1); each line runs half a second.
	/// </summary>
	static void Main() {
		GameManager manager = BuildBoard();
		foreach(string row in Map) {
			System.Console.WriteLine(row);
		}
		System.Console.WriteLine(Legend);
		// This first frame runs GameManager.Start, so the players exist before the first print.
		Engine.Step();
		Print(manager);
		string line;
		while((line = System.Console.ReadLine()) != null) {
			// A word with exactly one '=' sets an axis; any other word, including one with two
			// '=', counts as a button name.
			foreach(string word in line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)) {
				string[] axis = word.Split('=');
				if(axis.Length == 2) {
					// The invariant culture reads "0.5" with a point whatever the machine's
					// locale; text that is not a number throws here.
					Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
				}else {
					Input.PressButton(word);
				}
			}
			// Half a second is 25 frames of 0.02 s. A pressed button is cleared after the first of
			// them, while axes keep their value.
			Engine.Run(0.5f);
			Print(manager);
		}
	}
}
