using UnityEngine;

public class TileGenerator : MonoBehaviour {

	public static TileGenerator Instance;
	public GameObject tile;
	public float tileLength;
	Vector3 next;

	void Awake () {
		Instance = this;
	}

	void Start () {
		// The first new tile goes where the generator stands once the scene has placed it.
		next = transform.position;
	}

	public void SpawnTile () {
		GameObject copy = Instantiate(tile, next, Quaternion.identity);
		copy.SetActive(true);
		next += Vector3.right * tileLength;
	}
}
