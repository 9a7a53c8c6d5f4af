// Stand-in for the Odin Inspector attributes (Sirenix.OdinInspector) that src puts on fields, properties and methods.
// They only change how the Unity editor draws a member, so each one keeps the arguments it was given and nothing more.
using System;

namespace Sirenix.OdinInspector
{
	public enum ObjectFieldAlignment { Left, Center, Right }

	public enum InfoMessageType { None, Info, Warning, Error }

	public enum ButtonSizes { Small, Medium, Large, Gigantic }

	public class ShowInInspectorAttribute : Attribute { }

	public class DisplayAsStringAttribute : Attribute { }

	public class HideInEditorModeAttribute : Attribute { }

	public class HideReferenceObjectPickerAttribute : Attribute { }

	public class PreviewFieldAttribute : Attribute
	{
		public float Height;
		public ObjectFieldAlignment Alignment;

		public PreviewFieldAttribute(float height, ObjectFieldAlignment alignment) { Height = height; Alignment = alignment; }
	}

	public class ValidateInputAttribute : Attribute
	{
		public string Condition;
		public string DefaultMessage;
		public InfoMessageType MessageType;

		public ValidateInputAttribute(string condition, string defaultMessage = null, InfoMessageType messageType = InfoMessageType.Error)
		{
			Condition = condition;
			DefaultMessage = defaultMessage;
			MessageType = messageType;
		}
	}

	public class ListDrawerSettingsAttribute : Attribute
	{
		public bool IsReadOnly;
		public string OnTitleBarGUI;
	}

	public class LabelWidthAttribute : Attribute
	{
		public float Width;

		public LabelWidthAttribute(float width) { Width = width; }
	}

	public class HorizontalGroupAttribute : Attribute
	{
		public string GroupID;
		public float Width;

		public HorizontalGroupAttribute(string group, float width = 0f) { GroupID = group; Width = width; }
	}

	public class ButtonAttribute : Attribute
	{
		public string Name;
		public ButtonSizes Size;

		public ButtonAttribute(string name) { Name = name; }
		public ButtonAttribute(ButtonSizes size) { Size = size; }
	}

	public class TitleAttribute : Attribute
	{
		public string Title;

		public TitleAttribute(string title) { Title = title; }
	}

	public class TitleGroupAttribute : Attribute
	{
		public string GroupID;

		public TitleGroupAttribute(string title) { GroupID = title; }
	}
}
