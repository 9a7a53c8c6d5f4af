/// <summary>
/// A bubble that can be tapped on the map: the tap runs onClick.
/// </summary>
public class BubbleButton : Bubble, IClickable {
	public System.Action onClick;

	public virtual void OnTap() {
		onClick.Execute();
	}
}
