using System;
using UnityEngine;

namespace Mimenia.SDK.Tools
{
    /// <summary>
    /// Shows an int field read-only under the given label.
    /// </summary>
    public class ReadOnlyInt32Attribute : PropertyAttribute
    {
        public ReadOnlyInt32Attribute(string _label)
        {
        }
    }

    /// <summary>
    /// Hides the member in the inspector while the editor is not playing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInEditorAttribute : Attribute
    {
    }

    /// <summary>
    /// Hides the member in the inspector while playing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInPlayAttribute : Attribute
    {
    }
}
