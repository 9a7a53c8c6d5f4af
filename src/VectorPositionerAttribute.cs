using UnityEngine;

/// <summary>
/// Marks a Vector3 field as a world position that can be placed in the scene view.
/// </summary>
public class VectorPositionerAttribute : PropertyAttribute
{
}
