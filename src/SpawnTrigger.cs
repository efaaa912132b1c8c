/*
 * Turns its spawner on while the player is inside this sphere trigger, and off on exit.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class SpawnTrigger : MonoBehaviour
{
    [SerializeField]
    private Spawner spawnerParent;

    private void OnTriggerEnter(Collider other)
    {
        // Matching is by object name: the one Player gives the ship's object.
        if (other.transform.name == MainSpawner.PLAYER_NAME)
        {
            spawnerParent.isSpawningActive = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform.name == MainSpawner.PLAYER_NAME)
        {
            spawnerParent.isSpawningActive = false;
        }
    }
}
