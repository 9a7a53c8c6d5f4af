/*
 * A citizen that buys a set number of items, then walks back to the wharf and is removed. Init
 * draws that count once, since the -1 set in Awake means unset, and each completed quest lowers it
 * by one. After each sale the tourist heads for the wharf if the count is zero or the wharf is
 * already its target; otherwise it takes a new quest five seconds later.
 */
using System;
using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using UnityEngine;

public class EntityTourist : EntityCitizen
{
	public Action OnBack;
	
	[SerializeField]
	private int itemCounterMin = 3;
	
	[SerializeField]
	private int itemCounterMax = 5;

	public int ItemCounter { get; set; }

	private void Awake()
	{
		ItemCounter = -1;
	}

	protected override void Init()
	{
		if (ItemCounter == 0)
			return;
		
		base.Init();
		if (ItemCounter == -1)
			ItemCounter = UnityEngine.Random.Range(itemCounterMin, itemCounterMax + 1);
		OnSold += (citizen, info) =>
		{
			if (this.ItemCounter == 0 || Target == Wharf.Instance.EntityWharf)
			{
				StartMoving(Wharf.Instance.EntityWharf);
			}
			else
			{
				ViewObject.StartCoroutine(this.WaitAndTakeQuest());
			}
		};
	}

	/// <summary>
	/// Возвращает в корабль горожанина, если тот где-то завис (ручное управление)
	/// </summary>
	public void BackToShip()
	{
		MoveStop();
		StartMoving(Wharf.Instance.EntityWharf);
	}
	
	protected override void OnStop(Unit _unit)
	{
		if (unit == null || unit.IsMoving)
			return;
		
		if (Wharf.Instance == null || Wharf.Instance.EntityWharf == null)
		{
			ViewObjectDestroy();
			return;
		}
		
		// Reaching the wharf ends the visit: the view is removed and OnBack fires.
		if (Target == Wharf.Instance.EntityWharf)
		{
			ViewObjectDestroy();
			OnBack.Execute();
		}
		else
		{
			Target = null;
			PlayHello(unit.appearance.IdleAnimationStates.GetRandom());
		}
	}

	public IEnumerator WaitAndTakeQuest()
	{
		yield return new WaitForSeconds(5f);
		this.TakeQuest();
	}

	protected override void CompleteQuest()
	{
		base.CompleteQuest();
		PlayJoy();
		ItemCounter -= 1;
	}

	protected override bool CanTakeQuest()
	{
		if (CurrentEntityState == EntityState.IDLE)
			return false;
		if (Quest != null || !Player.IsCurrent())
			return false;
		return true;
	}
}
