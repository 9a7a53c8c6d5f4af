/// <summary>
/// Tutorial step that sets the tourist spawner's enabled flag from IsEnabled, then completes
/// immediately.
/// </summary>
public class CitizenSpawnerTutHandle : Mimenia.SDK.Tutorial.TutorialAction
{
	public const string Name = "CB/CitizenSpawnerStatus";
	
	public bool IsEnabled = true;
	
	protected override void Begin()
	{
		TouristSpawner.Instance.IsEnabled = IsEnabled;
		Complete();
	}
}
