/*
 * Each test rebuilds the example board on a cleared engine and runs one frame so that GameManager
 * creates the players. It then presses buttons or sets axes, runs frames and checks positions,
 * visibility, scores, sounds and the state of the gong, wave and pig. The helpers press buttons
 * for half-second spans: a button counts for one frame only, and an axis stays set until it is
 * changed. Tile coordinates in the assertions follow the map in Example, with the top row at z 3.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's board as the players would: press, run the frames, read the state.
/// </summary>
public class GameTests {
	readonly GameManager manager;
	readonly PlayerMovement[] players;

	public GameTests() {
		// Clearing removes the previous test's objects, coroutines, ignored pairs and held axes,
		// and sets the frame count back to zero so coroutine wake times start fresh.
		Engine.Clear();
		manager = Example.BuildBoard();
		// Without this frame GameManager.Start has not run, so no players exist and Players()
		// returns an empty array.
		Engine.Step();
		players = Example.Players();
	}

	/// <summary>
	/// The height at which players and the pig stand on a tile.
	/// </summary>
	static Vector3 Tile(float x, float z) => new Vector3(x, 1, z);

	static T Tagged<T>(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<T>();

	static void Press(params string[] buttons) {
		foreach(string button in buttons) {
			Input.PressButton(button);
		}
		// 0.5 s is 25 frames; the buttons count only during the first of them.
		Engine.Run(0.5f);
	}

	/// <summary>
	/// A player walks from their spawn onto the gong, three tiles away, the others pressed along with the
	/// first two steps.
	/// </summary>
	static void StrikeTheGong(string step, params string[] alongside) {
		// Player 0 walks from (0, 1) towards the gong at (3, 1). Player 1, pressing left
		// alongside, goes from (6, 1) to (4, 1) and stops beside the gong.
		Press(alongside.Append(step).ToArray());
		Press(alongside.Append(step).ToArray());
		Input.PressButton(step);
		// Only 0.2 s are run after the third step, so the asserts see the wave while it is still
		// running.
		Engine.Run(0.2f);
	}

	[Fact]
	public void StartCreatesNumberedPlayersInTheirColoursWhoVanishInSmoke() {
		Assert.True(Properties.playTime);
		Assert.Equal(new[] { 0, 1 }, players.Select(p => p.Player));
		// These are the spawns of '0' and '1' in Map's third row.
		Assert.Equal(new[] { Tile(0, 1), Tile(6, 1) }, players.Select(p => p.transform.position));
		PlayerMovement second = players[1];
		Assert.Same(players[0].material0, players[0].body.GetComponent<Renderer>().material);
		Assert.Same(second.material1, second.body.GetComponent<Renderer>().material);
		Assert.Same(second.material1, second.head.GetComponent<Renderer>().materials[1]);
		Assert.Equal(second.colors[1], second.mark.startColor);
		Assert.True(second.Model.activeSelf);
		// Half a second after the start, the player's model is hidden and smoke plays.
		Engine.Run(0.5f);
		Assert.False(second.Model.activeSelf);
		Assert.True(second.smoke.isPlaying);
	}

	[Fact]
	public void ButtonsAndAxesMoveAPlayerOneTileFacingTheMoveOnlyDuringPlay() {
		Input.PressButton("keyboardRight0");
		Engine.Step();
		Assert.Contains(players[0].GetComponent<AudioSource>().clip, players[0].steps);
		Engine.Run(0.5f);
		Assert.Equal(Tile(1, 1), players[0].transform.position);
		Assert.Equal(Quaternion.Euler(0, 180, 0), players[0].transform.rotation);
		// The axis stays at -1 until it is set back, so it is reset to 0 after 0.2 s. Player 1
		// ends one tile down, at (6, 0).
		Input.SetAxis("dPadVertical1", -1);
		Engine.Run(0.2f);
		Input.SetAxis("dPadVertical1", 0);
		Engine.Run(0.3f);
		Assert.Equal(Tile(6, 0), players[1].transform.position);
		// Once play is over, a press no longer moves player 0 from (1, 1).
		Properties.playTime = false;
		Press("keyboardLeft0");
		Assert.Equal(Tile(1, 1), players[0].transform.position);
	}

	[Fact]
	public void AWallSendsAPlayerBackToTheTileTheyLeft() {
		// The wall in Map's second row, column 6, stands at (6, 2), straight above player 1's
		// spawn.
		Press("keyboardUp1");
		Assert.Equal(Tile(6, 1), players[1].transform.position);
		Assert.False(players[1].hitWall);
	}

	[Fact]
	public void ShowingRevealsAHiddenPlayerForAWhile() {
		// This waits until the start-up hiding has happened, so the show is seen changing
		// something.
		Engine.Run(0.5f);
		Input.PressButton("JoystickShow0");
		Engine.Step();
		Assert.True(players[0].Model.activeSelf);
		Assert.True(players[0].mark.isPlaying);
		Engine.Run(1f);
		Assert.False(players[0].Model.activeSelf);
	}

	[Fact]
	public void AShowIsIgnoredWhileShownAndKeptWhenPlayHasEnded() {
		Engine.Run(0.5f);
		Press("JoystickShow0");
		Press("JoystickShow0");
		// Two shows 0.5 s apart leave the model hidden 0.6 s after the second, so a show lasts
		// under 0.6 s.
		Engine.Run(0.1f);
		Assert.False(players[0].Model.activeSelf);
		// A timer from the ignored show would hide this one early.
		Press("JoystickShow0");
		Assert.True(players[0].Model.activeSelf);
		Properties.playTime = false;
		Engine.Run(1f);
		Assert.True(players[0].Model.activeSelf);
	}

	[Fact]
	public void GrassRustlesAndTurnsGreenWhenLeftAndWaterSplashes() {
		GameObject grass = GameObject.FindGameObjectWithTag("Grass");
		// Up takes player 0 from (0, 1) onto the grass at (0, 2).
		Input.PressButton("keyboardUp0");
		Engine.Run(0.1f);
		Assert.True(grass.GetComponent<Animator>().GetBool("Moving"));
		Assert.True(grass.GetComponent<AudioSource>().isPlaying);
		Engine.Run(0.6f);
		Assert.False(grass.GetComponent<Animator>().GetBool("Moving"));
		Press("keyboardDown0");
		Assert.Equal(Color.green, grass.GetComponentInChildren<Renderer>().material.color);
		// The second step down goes from (0, 1) to the water at (0, 0).
		Press("keyboardDown0");
		Assert.True(GameObject.FindGameObjectWithTag("Water").GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(Tagged<AudioSource>("Water").isPlaying);
	}

	[Fact]
	public void SteppingOnTheGongStrikesItAndItsWaveSpreadsThenEnds() {
		// The material is taken before the wave starts, because WaveManager writes the wave's
		// distance, centre and strength into it.
		Material grass = GameObject.FindGameObjectWithTag("Grass").GetComponentInChildren<Renderer>().material;
		GongTile gong = Tagged<GongTile>("Gong");
		StrikeTheGong("keyboardRight0");
		Assert.True(players[0].Model.activeSelf);
		Assert.True(gong.GetComponent<AudioSource>().isPlaying);
		Assert.True(gong.waveCollider.gameObject.activeSelf);
		float reached = grass.GetFloat("_WaveDistance0");
		Engine.Run(0.2f);
		Assert.True(grass.GetFloat("_WaveDistance0") > reached);
		Assert.Equal(gong.transform.position, grass.GetVector("_WaveCenter0"));
		Engine.Run(1f);
		Assert.False(gong.waveCollider.gameObject.activeSelf);
		Assert.Equal(0, grass.GetFloat("_WaveStrength0"));
	}

	[Fact]
	public void AWaveKillsAnotherPlayerWhoComesBackHiddenAtTheirSpawn() {
		// Player 1 stops at (4, 1), next to the gong, while player 0 strikes it.
		StrikeTheGong("keyboardRight0", "keyboardLeft1");
		Assert.True(players[1].isDead);
		Assert.True(players[1].Model.activeSelf);
		// The scores are indexed by player number: player 0 scored the kill.
		Assert.Equal(new[] { 1, 0 }, manager.scores);
		Engine.Run(1f);
		Assert.False(players[1].isDead);
		Assert.False(players[1].Model.activeSelf);
		Assert.Equal(Tile(6, 1), players[1].transform.position);
	}

	[Fact]
	public void AGongRefusesAStrikeWhileItsWaveRunsAndTheWaveSparesTheStriker() {
		GongTile gong = Tagged<GongTile>("Gong");
		// Player 1 strikes the gong from (6, 1) by going left three times, to (3, 1).
		StrikeTheGong("keyboardLeft1");
		// The strike is refused while the wave runs, and the recorded striker stays 1.
		Assert.False(gong.TriggerWave(0));
		Assert.Equal(1, gong.startedByPlayer);
		Engine.Run(1f);
		Assert.False(players[1].isDead);
		Assert.True(gong.TriggerWave(0));
	}

	[Fact]
	public void APlayerWhoWalksOffTheBoardFallsLosesAPointAndComesBack() {
		// (-1, 1) has no tile, so player 0 falls until they pass fallHeight. The score goes below
		// zero.
		Press("keyboardLeft0");
		Engine.Run(0.5f);
		Assert.True(players[0].isDead);
		Assert.Equal(-1, manager.scores[0]);
		Engine.Run(1f);
		Assert.False(players[0].isDead);
		Assert.Equal(Tile(0, 1), players[0].transform.position);
	}

	[Fact]
	public void APlayerNearThePigSetsItWalkingItsRouteAndItsBodyStopsThem() {
		PigBehaviour pig = Tagged<PigBehaviour>("Pig");
		// At (5, 2) player 1 is one tile from the pig at (4, 3) on both axes, inside its 2.6
		// trigger.
		Press("keyboardLeft1");
		Press("keyboardUp1");
		Assert.Equal(Tile(3, 2), pig.transform.position);
		Assert.Equal(Quaternion.Euler(0, -90, 0), pig.transform.rotation);
		Press("keyboardLeft1");
		// Player 1 at (4, 2) tries to go left onto (3, 2), where the pig's body now stands.
		Input.PressButton("keyboardLeft1");
		Engine.Run(0.1f);
		Assert.True(players[1].hitPig);
	}

	[Fact]
	public void ThePigIgnoresTriggersWhileItWalksOrRestsAndWalksBackFromB() {
		PigBehaviour pig = Tagged<PigBehaviour>("Pig");
		Press("keyboardLeft1");
		Input.PressButton("keyboardUp1");
		Engine.Run(0.2f);
		// This trigger comes while the pig walks, and it must not change where the pig ends up.
		pig.TriggerPig();
		Engine.Run(0.3f);
		Assert.Equal(Tile(3, 2), pig.transform.position);
		Press("keyboardLeft1");
		Assert.Equal(Tile(3, 2), pig.transform.position);
		Press("keyboardRight1");
		Engine.Run(4f);
		Press("keyboardLeft1");
		// Triggered at B after its rest, the pig walks its route back to (4, 3).
		Assert.Equal(Tile(4, 3), pig.transform.position);
		Assert.True(pig.inA);
	}

	[Fact]
	public void TheRoundEndsAtTheWinningScoreWithEveryPlayerShown() {
		Engine.Run(0.5f);
		// Lowering the winning score lets a single kill end the round.
		manager.winningScore = 1;
		players[1].DieByPlayer(0);
		Assert.False(Properties.playTime);
		Assert.True(players[0].Model.activeSelf);
	}

	[Fact]
	public void SpawnWaveStartsAWaveThatRunsToItsEndAndSoundsIt() {
		WaveConfig config = Tagged<GongTile>("Gong").waveConfig;
		WaveRuntimeConfig started = null;
		WaveManager.Instance.OnWaveStart += (c, runtime) => started = runtime;
		WaveRuntimeConfig wave = WaveManager.Instance.SpawnWave(config);
		Assert.Same(wave, started);
		Assert.Equal(config.MinDistance, wave.CurrentDistance);
		Assert.True(Tagged<AudioSource>("SceneManager").isPlaying);
		// The wave must still reach its end with one of the renderers WaveManager took at wake
		// destroyed; reading that renderer's material throws.
		Object.Destroy(GameObject.FindGameObjectWithTag("Grass").GetComponentInChildren<Renderer>());
		Engine.Run(1.5f);
		Assert.True(wave.IsDone);
	}

	[Fact]
	public void TenWavesUseEverySlotAndASecondWaveManagerThrows() {
		for(int i = 0; i < 10; i++) {
			// Each call takes a slot; the eleventh finds none free.
			Assert.NotNull(WaveManager.Instance.SpawnWave(new WaveConfig()));
		}
		Assert.Null(WaveManager.Instance.SpawnWave(new WaveConfig()));
		Assert.False(Tagged<GongTile>("Gong").TriggerWave(0));
		WaveManager first = WaveManager.Instance;
		GameObject second = new GameObject("Second");
		// AddComponent adds the component before its Awake runs. For the Assert.Null below to
		// pass, the second WaveManager must also be removed from its object, not only throw.
		Assert.Throws<UnityException>(() => second.AddComponent<WaveManager>());
		Assert.Same(first, WaveManager.Instance);
		Assert.Null(second.GetComponent<WaveManager>());
	}

	[Fact]
	public void RumbleAndUnrumbleEachReplaceTheClip() {
		GameObject rumbler = new GameObject("Rumbler");
		AudioSource source = rumbler.AddComponent<AudioSource>();
		RumbleClipManager clips = rumbler.AddComponent<RumbleClipManager>();
		clips.rumble = new AudioClip { name = "rumble" };
		clips.unrumble = new AudioClip { name = "unrumble" };
		// This frame gives the new RumbleClipManager its Start before it is used.
		Engine.Step();
		clips.PlayRumble();
		Assert.Same(clips.rumble, source.clip);
		Assert.True(source.isPlaying);
		clips.PlayUnrumble();
		Assert.Same(clips.unrumble, source.clip);
	}
}
