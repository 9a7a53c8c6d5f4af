/// <summary>
/// A clickable map object with its puff of smoke (ClickerObjectBase); mascot copies in windows switch it off.
/// </summary>
public class ClickerObject : ClickerObjectBase
{
}
