/*
 * Each frame while active, picks a random point level with this object within the sphere's radius
 * and spawns the prefab there if the main spawner accepts the terrain and the player is at least
 * their no-spawn radius away.
 */
using Game.Logic.Entities;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    [SerializeField]
    private GameObject cube;

    [SerializeField]
    private SphereCollider spawnRadius;

    public bool isSpawningActive;

    private void Update()
    {
        if (isSpawningActive)
        {
            // Scaled by the sphere bounds' x half-extent, so offsets stay within that radius.
            Vector3 directionRadius = UnityEngine.Random.insideUnitSphere * spawnRadius.bounds.extents.x;
            directionRadius.y = 0;

            Vector3 spawnPosition = (this.transform.position + directionRadius);

            bool canSpawn = GetMainSpawner().IsOnSpawnTerrain(spawnPosition);
            bool isPlayerInNoSpawnZone = this.IsInPlayerNoSpawnZone(spawnPosition);

            if (canSpawn && !isPlayerInNoSpawnZone)
            {
                Instantiate(cube, new Vector3(spawnPosition.x, spawnPosition.y, spawnPosition.z), this.transform.rotation);
            }
        }
    }

    private bool IsInPlayerNoSpawnZone(Vector3 spawnPosition)
    {
        Player player = this.GetMainSpawner().player;
        Vector3 playerPosition = player.transform.position;

        float distanceToPlayer = Vector3.Distance(spawnPosition, playerPosition);

        // Example: noSpawnRadius 5 rejects a point 4.9 away but accepts one 5.0 away.
        return distanceToPlayer < player.noSpawnRadius;
    }

    private MainSpawner GetMainSpawner()
    {
        return this.GetComponentInParent<MainSpawner>();
    }
}
