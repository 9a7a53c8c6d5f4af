/*
 * Serializable fence record: house id, fence id and its tiles, with the tiles hidden from the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Mimenia.SDK.Fences {
    [System.Serializable]
    public class HouseFence {
        public ushort HouseId;
        public int FenceID;
        [HideInInspector]
        public List<FenceTile> FenceTiles = new List<FenceTile>();
    }
}
