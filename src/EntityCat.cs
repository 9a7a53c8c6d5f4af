using System.Collections;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Tools;
using UnityEngine;

/// <summary>
/// The girl's lost cat (GirlSpawner). While it runs (RUN, until TimeToRun) it cannot be caught; sitting (BROKEN), a
/// tap catches it: the player gets the "cat" item, which the girl asks for, and the cat leaves the map.
/// </summary>
public class EntityCat : EntityCitizen
{
	[SerializeField]
	private int runTime = 30;

	/// <summary>
	/// The Clocks time when the cat stops running.
	/// </summary>
	public long TimeToRun { get; set; }

	public void StartRunTimer()
	{
		TimeToRun = Clocks.time + runTime;
		Player.StartCoroutine(Run());
	}

	private IEnumerator Run()
	{
		var second = new WaitForSeconds(1);
		while (Clocks.time < TimeToRun)
			yield return second;
		StateChange(EntityState.BROKEN);
	}

	protected override bool CanTakeQuest()
	{
		return false;
	}

	public override bool OnTap(bool _isMine)
	{
		if (!_isMine || CurrentEntityState != EntityState.BROKEN)
			return false;
		Player.Items.AddItem(Player.Items.GetItem("cat").id, 1);
		Destroy();
		return true;
	}
}
