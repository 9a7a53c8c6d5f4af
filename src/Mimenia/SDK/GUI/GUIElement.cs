using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.GUI
{
	/// <summary>
	/// Base of the GUI's scene elements of one kind (T): keeps every element that woke up and the
	/// ones that are open now, in the order they opened.
	/// </summary>
	public abstract class GUIElement<T> : MonoBehaviour where T : GUIElement<T>
	{
		public static readonly List<T> Opened = new List<T>();
		private static readonly List<T> elements = new List<T>();

		/// <summary>
		/// The registered element of type E (null when the scene holds none).
		/// </summary>
		public static E GetElement<E>() where E : T
		{
			elements.RemoveAll(e => e == null);
			Opened.RemoveAll(e => e == null);
			// The element of exactly that type first, then one derived from it.
			foreach (var element in elements)
			{
				if (element.GetType() == typeof(E))
					return (E)element;
			}
			foreach (var element in elements)
			{
				if (element is E found)
					return found;
			}
			return null;
		}

		public static void Register(T _element)
		{
			if (!elements.Contains(_element))
				elements.Add(_element);
		}

		protected virtual void OnDestroy()
		{
			elements.Remove((T)this);
			Opened.Remove((T)this);
		}
	}
}
