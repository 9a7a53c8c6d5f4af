using UnityEngine;

namespace Mimenia.Kit.UI
{
    /// <summary>
    /// Edits an enum field as a bit mask over sequential (not power-of-two) values: bit n stands for value n.
    /// </summary>
    public class EnumFlagsNon2Attribute : PropertyAttribute
    {
    }
}
