// Stand-in for Candlelight's Property Backing Field asset (Candlelight.PropertyBackingFieldAttribute): in the Unity editor it
// routes inspector edits of a serialized field through the named property; here it keeps the property name.
namespace Candlelight
{
	public class PropertyBackingFieldAttribute : UnityEngine.PropertyAttribute
	{
		public string PropertyName { get; private set; }

		public PropertyBackingFieldAttribute(string propertyName) { PropertyName = propertyName; }
	}
}
