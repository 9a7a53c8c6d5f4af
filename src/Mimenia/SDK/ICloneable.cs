/*
 * Generic contract whose Clone method returns a T rather than an object.
 */
namespace Mimenia.SDK
{
	public interface ICloneable<T>
	{
		T Clone();
	}
}
