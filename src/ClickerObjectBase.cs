using UnityEngine;

/// <summary>
/// Base of the map's clickable objects: the puff of smoke played where an object appears or goes.
/// </summary>
public abstract class ClickerObjectBase : MonoBehaviour
{
	/// <summary>
	/// A one-shot particle burst named _effect (the puff of smoke by default) at _position, removed once it has played.
	/// </summary>
	public static void PlayPuff(Vector3 _position, string _effect = "Puff")
	{
		var puff = new GameObject(_effect).AddComponent<ParticleSystem>();
		puff.transform.position = _position;
		puff.loop = false;
		puff.Play();
		Destroy(puff.gameObject, puff.duration);
	}
}
