/*
 * Fills a border slot with a randomly chosen sprite variant, facing the camera, and returns a
 * random size for the slot.
 */
using System;
using UnityEngine;

public class ZoneBorderBillboard : ZoneBorderElement
{
	[SerializeField] private Variant[] Variants;

	public override float Init(Side _side)
	{
		var variant = Variants.GetRandom();
		
		// Without side randomization, odd sides (BackRight, FrontLeft) face forward and even sides
		// do not.
		var forward = variant.RandomizeSide ? Choose(true, false) : ((int)_side % 2 != 0
		? true
		: false);
		
		Trans.localScale = Vector3.one;
		// Jitters the position within the range -0.2 to 0.2 after the scale reset.
		Trans.Translate(Vector3.one.RandomXZ(-.2f, .2f));

		Renderer.sprite = variant.Sprite;

		Billboard.ApplyBillboardRotation(transform, Camera.main, forward, false, true);
		
		// Float range, so the result lies from SizeMin to SizeMax, for example 0.8 to 2 by
		// default.
		return UnityEngine.Random.Range(variant.SizeMin, variant.SizeMax);
	}

	[Serializable]
	class Variant
	{
		public Sprite Sprite;
		public bool RandomizeSide = true;
		public float SizeMin = 0.8f;
		public float SizeMax = 2f;
	}
}
