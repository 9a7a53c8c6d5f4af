// Stand-in for iTween (global namespace), in the locally modified copy that src uses: MoveTo along a path given by a Hashtable
// of arguments, Stop, Hash, and the spline helpers PreparePath/Interp made public. MoveTo adds an iTween component that moves
// the object along a Catmull-Rom curve through the path over "time" seconds with the named "easetype", then sends "oncomplete".
using System.Collections;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3[] path;
	float time;
	float elapsed;
	Easing.EaseFunction ease;
	string onComplete;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2)
			table.Add(args[i], args[i + 1]);
		return table;
	}

	// Starts from the object's current position, then runs through the path's points.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3[] points = ToPoints(args["path"]);
		Vector3[] full = new Vector3[points.Length + 1];
		full[0] = target.transform.position;
		points.CopyTo(full, 1);

		iTween tween = target.AddComponent<iTween>();
		tween.path = PreparePath(full);
		tween.time = args.Contains("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.ease = EaseByName(args.Contains("easetype") ? args["easetype"].ToString() : "easeOutExpo");
		tween.onComplete = args.Contains("oncomplete") ? (string)args["oncomplete"] : null;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			Destroy(tween);
	}

	static Vector3[] ToPoints(object path)
	{
		if (path is Vector3[] vectors) return vectors;
		Transform[] transforms = (Transform[])path;
		Vector3[] points = new Vector3[transforms.Length];
		for (int i = 0; i < transforms.Length; i++) points[i] = transforms[i].position;
		return points;
	}

	// Unknown ease names fall back to linear.
	static Easing.EaseFunction EaseByName(string name)
	{
		MethodInfo method = typeof(Easing).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
		return method != null ? (Easing.EaseFunction)method.CreateDelegate(typeof(Easing.EaseFunction)) : Easing.linear;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float percentage = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		transform.position = Interp(path, ease(0f, 1f, percentage));
		if (percentage < 1f) return;

		Destroy(this);
		if (!string.IsNullOrEmpty(onComplete))
			gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}

	public static Vector3[] PreparePath(Transform[] path)
	{
		return PreparePath(ToPoints(path));
	}

	// Adds one control point before the start and one after the end, mirrored from the neighbouring point, so the curve
	// passes through every point of the path.
	public static Vector3[] PreparePath(Vector3[] path)
	{
		Vector3[] result = new Vector3[path.Length + 2];
		System.Array.Copy(path, 0, result, 1, path.Length);
		result[0] = result[1] + (result[1] - result[2]);
		result[result.Length - 1] = result[result.Length - 2] + (result[result.Length - 2] - result[result.Length - 3]);
		// A closed path (same first and last point) continues around the loop instead.
		if (result[1] == result[result.Length - 2])
		{
			result[0] = result[result.Length - 3];
			result[result.Length - 1] = result[2];
		}
		return result;
	}

	// Point at t (0..1) on the Catmull-Rom curve through a prepared path.
	public static Vector3 Interp(Vector3[] pts, float t)
	{
		int numSections = pts.Length - 3;
		int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
		float u = t * numSections - currPt;

		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];

		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u)
			+ (-a + c) * u
			+ 2f * b);
	}
}
