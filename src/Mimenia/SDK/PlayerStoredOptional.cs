/*
 * Abstract subclass of PlayerStored that adds no members of its own.
 */
namespace Mimenia.SDK
{
    public abstract class PlayerStoredOptional : PlayerStored
    {
    }
}
