using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts the match, keeps the scores, puts dead players back on their spawn points and ends the round
/// at the winning score.
/// </summary>
public class GameManager : MonoBehaviour {

///// references /////
	public GameObject playerPrefab;
	/// <summary>
	/// One spawn point per player, indexed by player number.
	/// </summary>
	public Vector3[] spawnPoints;
	public int winningScore = 3;
	/// <summary>
	/// A player below this height has fallen off the board.
	/// </summary>
	public float fallHeight = -1f;
	public int[] scores;

	private PlayerMovement[] players;

///// scripts /////
	void Start () {
		players = new PlayerMovement[Properties.playerNumber];
		scores = new int[Properties.playerNumber];
		for(int p = 0; p < Properties.playerNumber; p++) {
			players[p] = Instantiate(playerPrefab, spawnPoints[p], Quaternion.identity).GetComponent<PlayerMovement>();
			players[p].AfterCreation(p);
		}
		Properties.playTime = true;
	}

	void Update () {
		foreach(PlayerMovement player in players) {
			if(!player.isDead && player.transform.position.y < fallHeight) {
				player.DieByFall();
			}
		}
	}

	public void UpdateScore(int killer, int victim) {
		scores[killer]++;
		// Reaching the winning score stops play and shows every player.
		if(scores[killer] >= winningScore) {
			Properties.playTime = false;
			foreach(PlayerMovement player in players) {
				player.ShowModel();
			}
		}
	}

	public void LosePoint(int player) {
		scores[player]--;
	}

	public void ResetPlayer(int player) {
		players[player].transform.position = spawnPoints[player];
		players[player].rb.velocity = Vector3.zero;
	}
}
