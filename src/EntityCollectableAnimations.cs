/*
 * Plays a per-item effect when a collectable is collected, by answering the static
 * EntityCollectable.OnCollectAnimation event with an enumerator. OnCollect picks the first
 * Animations entry whose Data matches the collectable's ItemRequired and that has a prefab. It
 * returns the Animation iterator for that entry, or null when nothing matches. Animation spawns
 * the prefab near the entity, pulses the entity's scale and blocks clicks on it while the effect
 * plays, then shrinks and destroys the spawned object.
 */
using System;
using System.Collections;
using Mimenia.SDK.Entities;
using UnityEngine;
using Mimenia.SDK;

public class EntityCollectableAnimations : MonoBehaviour
{
	public ItemAnimation[] Animations;

	private void Awake()
	{
		EntityCollectable.OnCollectAnimation += OnCollect;
	}

	private void OnDestroy()
	{
		// Removes the handler, so the static event stops calling into a destroyed component.
		EntityCollectable.OnCollectAnimation -= OnCollect;
	}

	/// <summary>
	/// Not an iterator itself, so it can return null, and nothing in Animation runs until the
	/// returned enumerator is iterated.
	/// </summary>
	private IEnumerator OnCollect( EntityCollectable _entityCollectable )
	{
		if (_entityCollectable == null)
		{
			return null;
		}

		foreach( var itemAnimation in Animations )
		{
			if( itemAnimation.Data != _entityCollectable.ItemRequired )
			{
				continue;
			}

			if( itemAnimation.Prefab == null )
			{
				continue;
			}

			return Animation( _entityCollectable, itemAnimation.Prefab );
		}

		return null;
	}

	private IEnumerator Animation( EntityBase _owner, GameObject _prefab )
	{
		var instance = Instantiate<GameObject>( _prefab ).transform;
		// Placed 0.25 units from the entity's view position toward the camera, and activated even
		// if the prefab is saved inactive.
		instance.position = _owner.ViewObjectWorldPosition - GameCamera.instance.transform.forward * 0.25f;
		instance.gameObject.SetActive( true );

		var map = _owner.GetData<ComponentMapObjectData>();
		if( map != null )
		{
			// Passes this as the key, and the later IsClickableReset call passes it as well.
			map.IsClickableSet( this, false );
		}

		var squeezedScale = Vector3.one * 0.95f;

		// Nine keyframes over 2 seconds alternate full and 0.95 scale, giving four squeezes.
		TweenScaleMulti.Begin( _owner.ViewGameObject, 2f, _owner.ViewObjectTransform.localScale, new Vector3[]
		{
			Vector3.one,
			squeezedScale,
			Vector3.one,
			squeezedScale,
			Vector3.one,
			squeezedScale,
			Vector3.one,
			squeezedScale,
			Vector3.one,
		} );

		var anim = instance.GetComponentInChildren<Animator>();
		if( anim == null )
		{
			yield return new WaitForSeconds( 5 );
		}
		else
		{
			// Waits one frame before reading the layer 0 state.
			yield return null;
			var state = anim.GetCurrentAnimatorStateInfo( 0 );
			// Waits for the remaining clip time, but never less than 3 seconds. A length of 4 at
			// time 0.25 gives 3, and a length of 2 at time 0 gives 2, which is raised to 3.
			yield return new WaitForSeconds( Mathf.Max( 3f, state.length * ( 1 - state.normalizedTime ) ) );
		}

		if( map != null )
		{
			map.IsClickableReset(this);
		}

		TweenScaleMulti.Begin( instance.gameObject, 0.4f, instance.localScale, new Vector3[]
		{
			Vector3.one,
			Vector3.zero
		} );

		// Destroyed 0.45 seconds later, just after the 0.4 second shrink ends.
		Destroy( instance.gameObject, 0.45f );

		yield break;
	}

	[Serializable]
	public class ItemAnimation
	{
		public ItemData Data;
		public GameObject Prefab;
	}
}
