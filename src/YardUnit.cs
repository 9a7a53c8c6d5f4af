/// <summary>
/// A unit that walks about its own yard (map objects of type YardUnit); mascot copies in windows switch it off.
/// </summary>
public class YardUnit : Unit
{
}
