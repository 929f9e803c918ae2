using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A gong tile: striking it starts a wave from the tile, and its "Wave" child, a trigger that grows with
/// the wave, kills every player it reaches but the one who struck it.
/// </summary>
public class GongTile : MonoBehaviour {

///// references /////
	public WaveConfig waveConfig;
	/// <summary>
	/// The trigger of the child tagged "Wave"; its object is inactive while no wave runs.
	/// </summary>
	public SphereCollider waveCollider;
	public int startedByPlayer;

	private WaveRuntimeConfig wave;

///// scripts /////
	/// <summary>
	/// Starts a wave struck by player; false while this gong's wave still runs or when no wave slot is
	/// free.
	/// </summary>
	public bool TriggerWave(int player) {
		if(wave != null && !wave.IsDone) {
			return false;
		}
		waveConfig.Position = transform.position;
		WaveRuntimeConfig spawned = WaveManager.Instance.SpawnWave(waveConfig);
		if(spawned == null) {
			return false;
		}
		wave = spawned;
		startedByPlayer = player;
		waveCollider.radius = wave.CurrentDistance;
		waveCollider.gameObject.SetActive(true);
		return true;
	}

	void Update () {
		if(wave == null) {
			return;
		}
		waveCollider.radius = wave.CurrentDistance;
		if(wave.IsDone) {
			waveCollider.gameObject.SetActive(false);
			wave = null;
		}
	}
}
