/*
 * Byte-backed quest kinds, with None as the zero value.
 */
namespace Mimenia.SDK.Quests
{
    public enum QuestType:byte
    {
        None,
        Citizen,
        Board,
        Boat,
        Railway,
        BuildHouse,
        Decor,
        Bee,
        TAP_TO_CLICKER,
    }
}
