using Mimenia.SDK.Entities;

/// <summary>
/// The girl who lost her cat (GirlSpawner). While she misses it (BROKEN) her request is the one of her generator (the
/// cat); once it is handed in she is happy again.
/// </summary>
public class EntityGirl : EntityCitizen
{
	protected override bool CanTakeQuest()
	{
		return CurrentEntityState == EntityState.BROKEN && base.CanTakeQuest();
	}

	protected override void CompleteQuest()
	{
		base.CompleteQuest();
		StateChange(EntityState.Normal);
	}
}
