/*
 * Scene-wide singleton marking where things may spawn. On Start it collects the BoxColliders and
 * MeshRenderers in its children and hides the renderers. IsInSpawnArea then checks a position
 * against those boxes.
 */
using Game.Logic;
using UnityEngine;

public class SpawnTerrain : MonoBehaviour {
	static SpawnTerrain _singleton = null;
	public static SpawnTerrain singleton {
		get {
			return _singleton;
		}
	}

	private BoxCollider[] spawnAreas;
	private MeshRenderer[] meshRenderers;

	protected void DestroySingleton() {
		if(_singleton == this)
			_singleton = null;
	}
	
	protected void AwakeSingleton() {
		if(_singleton != null && _singleton != this) {
			GameObject.Destroy(gameObject);
			Debug.LogWarning("Beware, attempted to create second instance of singleton class");
		} else
			_singleton = this;
	}

	void Awake() {
		AwakeSingleton();
	}
	
	void OnDestroy() {
		DestroySingleton();
	}

	void Start() {
		spawnAreas = GetComponentsInChildren<BoxCollider>();
		meshRenderers = GetComponentsInChildren<MeshRenderer>();
		HideMeshRenderers();
	}

	public bool IsInSpawnArea(Vector3 position) {
		// Height is dropped from both the position and each box's footprint, so only x and z are
		// compared.
		Vector3 position2d = new Vector3(position.x, 0, position.z);

		foreach(BoxCollider box in spawnAreas) {
			float maxX = box.bounds.max.x;
			float minX = box.bounds.min.x;
			float maxZ = box.bounds.max.z;
			float minZ = box.bounds.min.z;
			Vector3 maxXZ = new Vector3(maxX, 0, maxZ);
			Vector3 minXZ = new Vector3(minX, 0, minZ);
			Bounds boundsXZ = new Bounds();
			boundsXZ.SetMinMax(minXZ, maxXZ);

			// Returns on the first box that contains the point; with no boxes, the result is
			// false.
			if(boundsXZ.Contains(position2d))
				return true;
		}
		return false;
	}

	private void HideMeshRenderers() {
		// hide renderers
		foreach(MeshRenderer mr in meshRenderers) {
			mr.enabled = false;
		}
	}
}
