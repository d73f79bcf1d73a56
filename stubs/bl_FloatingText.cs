// Replacement of the floating text asset: a text that floats away from where it starts and is then destroyed.
using UnityEngine;
using UnityEngine.UI;

public class bl_FloatingText : MonoBehaviour {
	public class Info {
		public Vector3 FloatDirection, InitPosition;
		public float Delay, Speed;
		public string Text;
	}

	Info info;

	public void Instance (Info info) {
		this.info = info;
		GetComponent<Text>().text = info.Text;
		transform.position = info.InitPosition;
		Destroy(gameObject, info.Delay);
	}

	void Update () {
		if (info != null) transform.position += info.FloatDirection * (info.Speed * Time.deltaTime);
	}
}
