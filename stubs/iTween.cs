// Replacement of the iTween tweening library: the calls the scripts make, each tween a component advanced by the engine's frames.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour {
	string kind;
	Vector3 from, to;
	float time, delay, elapsed;
	bool expo, pingPong;

	public static Hashtable Hash (params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveBy (GameObject target, Hashtable args) => Tween(target, args, "move", v => v + Axes(args, new Vector3()));
	public static void RotateBy (GameObject target, Hashtable args) => Tween(target, args, "rotate", v => v + Axes(args, new Vector3()) * 360);
	public static void RotateTo (GameObject target, Hashtable args) => Tween(target, args, "rotate", v => Axes(args, v));
	public static void ScaleTo (GameObject target, Hashtable args) => Tween(target, args, "scale", v => Axes(args, v));

	static float Number (Hashtable args, string key, float absent) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : absent;

	static Vector3 Axes (Hashtable args, Vector3 keep) => new Vector3(Number(args, "x", keep.x), Number(args, "y", keep.y), Number(args, "z", keep.z));

	static void Tween (GameObject target, Hashtable args, string kind, Func<Vector3, Vector3> end) {
		// A new tween of the same kind takes the place of the one running on the target.
		iTween tween = target.components.OfType<iTween>().FirstOrDefault(t => t.kind == kind) ?? target.AddComponent<iTween>();
		tween.kind = kind;
		tween.from = tween.Value;
		tween.to = end(tween.from);
		tween.time = Number(args, "time", 1);
		tween.delay = Number(args, "delay", 0);
		tween.elapsed = 0;
		tween.expo = Equals(args["easeType"], "easeInOutExpo");
		tween.pingPong = Equals(args["loopType"], "pingPong");
	}

	Vector3 Value {
		get => kind == "move" ? transform.position : kind == "rotate" ? transform.eulerAngles : transform.localScale;
		set {
			if (kind == "move") transform.position = value;
			else if (kind == "rotate") transform.eulerAngles = value;
			else transform.localScale = value;
		}
	}

	void Update () {
		elapsed += Time.deltaTime;
		float p = (elapsed - delay) / time;
		if (p < 0) return;
		if (p >= 1 && !pingPong) {
			Value = to;
			Destroy(this);
			return;
		}
		// pingPong runs the even legs forward and the odd legs back.
		float f = p % 2 > 1 ? 2 - p % 2 : p % 2;
		if (expo) f = f < .5f ? MathF.Pow(2, 20 * f - 10) / 2 : 1 - MathF.Pow(2, 10 - 20 * f) / 2;
		Value = from + (to - from) * f;
	}
}
