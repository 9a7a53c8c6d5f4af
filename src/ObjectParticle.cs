using UnityEngine;

/// <summary>
/// Flings its object as a loose particle: it flies with Speed under Gravity, turns by AngleSpeed
/// (degrees a second), bounces off the height where it started if UseBounce, and is destroyed after
/// Life seconds.
/// </summary>
public class ObjectParticle : MonoBehaviour
{
	public bool UseBounce;
	public float Life = 1;
	public Vector3 AngleSpeed;
	public Vector3 Speed;
	public Vector3 Gravity;

	private float ground;

	private void Start()
	{
		ground = transform.position.y;
	}

	private void Update()
	{
		float delta = Time.deltaTime;
		Speed += Gravity * delta;
		Vector3 position = transform.position + Speed * delta;
		if (UseBounce && position.y < ground && Speed.y < 0)
		{
			// Half the speed is kept on each bounce.
			position.y = ground;
			Speed = new Vector3(Speed.x, -Speed.y, Speed.z) * 0.5f;
		}
		transform.position = position;
		transform.Rotate(AngleSpeed * delta);
		Life -= delta;
		if (Life <= 0)
		{
			Destroy(gameObject);
		}
	}
}
