using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK
{
	/// <summary>
	/// The zone index of each point of the map, from the border boxes that the zones set; a zone set
	/// later lies over the earlier ones. -1 where no zone lies.
	/// </summary>
	public class MapSimple
	{
		public static readonly MapSimple Instance = new MapSimple();

		private readonly List<KeyValuePair<Bounds, int>> areas = new List<KeyValuePair<Bounds, int>>();

		public void AreaSet(Bounds _bounds, int _index)
		{
			areas.RemoveAll(a => a.Value == _index);
			areas.Add(new KeyValuePair<Bounds, int>(_bounds, _index));
		}

		public int AreaGet(Vector3 _position)
		{
			for (int i = areas.Count - 1; i >= 0; i--)
			{
				if (_position.IsInside(areas[i].Key))
					return areas[i].Value;
			}
			return -1;
		}
	}
}
