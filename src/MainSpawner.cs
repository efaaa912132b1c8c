/*
 * Holds scene references to the player, the spawners and the spawn terrain. It answers whether a
 * position lies in the spawn area and supplies the fixed name used for the player trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Logic.Entities;
using Game.Utils;

public class MainSpawner : MonoBehaviour {

	[SerializeField]
	public Player player;

	[SerializeField]
	List<Spawner> spawners;

	[SerializeField]
	SpawnTerrain spawnTerrain ;

	public static readonly string PLAYER_NAME = Player.InGameName;

	public bool IsOnSpawnTerrain( Vector3 position ) {
		return spawnTerrain.IsInSpawnArea(position);
	}

	public string GetPlayerTriggerName() {
		return PLAYER_NAME;
	}

}
