/*
 * Serializable stat entry holding a stat identifier, a modifier kind and an integer amount.
 * GetCopy returns an independent instance.
 */
using System;
using UnityEngine;

[Serializable]
public class Stat
{
	public enum Identifier
	{
		None,
		Health,
		Damage,
		Range,
		DamageReduction,
		DamageMultiplier,
	}

	public enum Modifier
	{
		Add,
		Add_Percent
	}

	public Identifier identifier;
	public Modifier modifier;

	public int amount;

	public Stat(Stat.Identifier identifier, Stat.Modifier modifier, int amount)
	{
		this.identifier = identifier;
		this.modifier = modifier;
		this.amount = amount;
	}

	public Stat GetCopy ()
	{
		// A field copy is enough because all three fields are value types.
		return new Stat(identifier, modifier, amount);
	}
}
