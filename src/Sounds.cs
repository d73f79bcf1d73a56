/*
 * Plays one of four assigned audio sources per method, reached through Instance, which each Awake
 * overwrites with the newest Sounds.
 */
using UnityEngine;

public class Sounds : MonoBehaviour {

	public static Sounds Instance;
	public AudioSource life, block, ring, coin;

	void Awake () {
		Instance = this;
	}

	public void Life () {
		life.Play();
	}

	public void Block () {
		block.Play();
	}

	public void RingSound () {
		ring.Play();
	}

	public void CoinSound () {
		coin.Play();
	}
}
