/// <summary>
/// A coin bubble that shows a shine effect while a festival multiplier above 1 is active. The shine
/// object is created on first use and only toggled after that. Festival start and end events switch
/// it on and off while the bubble is enabled, and enabling the bubble checks the current multiplier
/// so a festival already in progress is reflected.
/// </summary>
public class CoinsBubble : BubbleButton {
	private UnityEngine.Transform _shine;

	private void HideShine() {
		if(_shine != null) {
			_shine.gameObject.SetActive(false);
		}
	}

	public void ShowShine() {
		if(_shine == null) {
			this._shine = UnityEngine.Object.Instantiate<UnityEngine.Transform>(Bubbles.GetShine());
			this._shine.SetParent(base.transform);
			this._shine.localPosition = UnityEngine.Vector3.zero;
			this._shine.localScale = UnityEngine.Vector3.one;
			this._shine.rotation = new UnityEngine.Quaternion(0f, 0f, 0f, 0f);
		}
		else {
			this._shine.gameObject.SetActive(true);
		}
	}

	private void OnEnable() {
		CBQuestManager.OnFestivalStart += CBQuestManager_OnFestivalStart;
		CBQuestManager.OnFestivalEnd += CBQuestManager_OnFestivalEnd;
		if (CBQuestManager.currentFestivalMultiplier > 1f) {
			ShowShine();
		}
	}

	private void CBQuestManager_OnFestivalEnd() {
		HideShine();
	}

	private void CBQuestManager_OnFestivalStart() {
		ShowShine();
	}

	private void OnDisable() {
		CBQuestManager.OnFestivalStart -= CBQuestManager_OnFestivalStart;
		CBQuestManager.OnFestivalEnd -= CBQuestManager_OnFestivalEnd;
	}
}
