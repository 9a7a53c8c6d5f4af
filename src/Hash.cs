/*
 * Hashes Animator parameter or state names once into static readonly ints, so callers pass ints
 * instead of hashing strings on each call. It also holds string constants for a pool name and two
 * audio categories.
 */
using UnityEngine;

public static class Hash
{
	public static readonly int idMove = Animator.StringToHash("Move");
	public static readonly int idDead = Animator.StringToHash("Dead");
	public static readonly int idAttack = Animator.StringToHash("Attack");
	public static readonly int idIdle = Animator.StringToHash("Idle");
	
	/// <summary>
	/// Each field is computed once, the first time the class is used.
	/// </summary>
	public static readonly int idHello = Animator.StringToHash("Hello");
	public static readonly int idIdle1 = Animator.StringToHash("Idle1");
	public static readonly int idIdle2 = Animator.StringToHash("Idle2");
	public static readonly int idIdle3 = Animator.StringToHash("Idle3");
	public static readonly int idSpeed = Animator.StringToHash("Speed");

	public static readonly int stay_hello = Animator.StringToHash("stay_hello");
	public static readonly int stay_wait = Animator.StringToHash("stay_wait");
	/// <summary>
	/// A plain string, not a hash like the fields around it.
	/// </summary>
	public const string poolParticles = "particles";

	public static readonly int stay_2 = Animator.StringToHash("stay_2");
	public static readonly int stay_3 = Animator.StringToHash("stay_3");
	public static readonly int stay_joy = Animator.StringToHash("stay_joy");
	public static readonly int walk = Animator.StringToHash("walk");
	/// <summary>
	/// Hashes the same string as idHello, so the two fields hold equal values.
	/// </summary>
	public static readonly int Hello = Animator.StringToHash("Hello");

	public const string sfxCategory = "SFX";
	public const string musicCategory = "Music";

}
