/*
 * Holds the shared map settings for one entity type: object type, area method, safety, storage,
 * footprint Size, entrance points, foundation and edit-mode icon. TentHeight replaces Size.y in
 * WorldSize only when IsUsedTentHeight is set. GetDragLogic supplies a node-availability rule for
 * Decoration entities and null for the rest.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Pathfinding;
using Object = UnityEngine.Object;

namespace Mimenia.SDK.Entities
{
    public class ComponentMapObjectSettings : ComponentSettingsBase
    {
        [SettingCategoryGlobal]
        public MapObject.Type ObjectType;
        [SettingCategoryGlobal]
        public MapObject.AreaType AreaMethod;
        [SettingCategoryGlobal]
        public bool UseSafety;
        [SettingCategoryGlobal]
        public bool Storeable;
        public Vector3 Size;
        [SerializeField]
        private float tentHeight;
        [SerializeField]
        private bool IsUsedTentHeight;

        /// <summary>
        /// For example, a Size of (2,1,3) with a tentHeight of 4 in use gives a WorldSize of
        /// (2,4,3).
        /// </summary>
        public Vector3 WorldSize => new Vector3(Size.x, TentHeight, Size.z);
        public float TentHeight => IsUsedTentHeight ? tentHeight : Size.y;

        [SettingCategoryGlobal]
        public bool SpecifyEntrance;

        public Vector3 EntrancePosition = Vector3.zero;
        public Vector3 PreEntrancePosition = Vector3.zero;

        [SettingCategoryGlobal]
        public GameObject Foundation;

        [SettingCategoryGlobal]
        public Sprite EditModeIcon;

        /// <summary>
        /// Data is cast to EntityData to read its category; returning null leaves the MapObject
        /// without a custom rule.
        /// </summary>
        public Func<MapObject, EntityData, GraphNode, bool> GetDragLogic()
        {
            switch (((EntityData)Data).Category)
            {
                case EntityCategory.Decoration:
                    return IgnoreSafety;
            }

            return null;
        }

        private static bool IgnoreSafety(MapObject _objectDragging, EntityData _entityDragging, GraphNode _nodeUnder)
        {
            // A node is available when it is free or is occupied by the object being dragged
            // itself.
            return _nodeUnder.mapObject == _objectDragging || _nodeUnder.mapObject == null;
        }
    }
}
