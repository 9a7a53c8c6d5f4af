/*
 * Holds the map state of one entity (size, flip, clickability, dragging and selection) and mirrors
 * it onto the MapObject on the same GameObject. OnInit copies the category settings from
 * ComponentMapObjectSettings and, for default entities, the original flip. OnViewEnable binds the
 * MapObject, gives it this data and a node-availability rule, calls Init, and then pushes the
 * draggable, clickable and flip state. Later changes made through the setters reach the MapObject
 * through the same update methods whenever one is bound. Serialize writes only a size override and
 * a flip that differs from the default, and Deserialize reads them back.
 */
using System;
using System.Collections.Generic;
using Candlelight;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Mimenia.SDK.Entities
{
    [RequireComponent(typeof(MapObject))]
    public class ComponentMapObjectData : ComponentDataBase<ComponentMapObject, ComponentMapObjectSettings>
    {
        public MapObject mapObject { get; private set; }

        public bool UseSafety;
        public bool Storeable;
        public MapObject.Type ObjectType;
        public MapObject.AreaType AreaMethod;

        /// <summary>
        /// Null means the settings size applies; it is normally written through the MapSize setter.
        /// </summary>
        public Vector3? CustomMapSize;

        public Vector3 MapSize {
            get {
                var size = CustomMapSize ?? Settings.Size;

                // Flipping swaps x and z. For example, a size of (2,1,3) reads as (3,1,2) while
                // flipped.
                return IsFlipped ? new Vector3(size.z, size.y, size.x) : size;
            }
            set
            {
                // A value read while flipped is swapped back first. A value equal to the settings
                // size clears the override, so Serialize writes no size for it.
                if (IsFlipped)
                    value = new Vector3(value.z, value.y, value.x);
                // Unity's Vector3 equality is approximate, so a size within a tiny tolerance of
                // the settings size also clears the override.
                if (Settings.Size == value)
                    CustomMapSize = null;
                else
                    CustomMapSize = value;
            }
        }
        /// <summary>
        /// Each handler receives whether the entity belongs to the current player; OnObjectSelect
        /// combines their results to decide whether OnSelectSecond runs.
        /// </summary>
        public event Func<bool, bool> OnSelectFirst;
        public event Action<bool> OnSelectSecond;

        private Func<MapObject, EntityData, Pathfinding.GraphNode, bool> isNodeAvailable;
        public Func<MapObject, EntityData, Pathfinding.GraphNode, bool> IsNodeAvailable
        {
            get
            {
                return isNodeAvailable;
            }

            // Can be set before OnViewEnable, because it looks up the MapObject itself;
            // OnViewEnable uses this value in preference to the settings rule.
            set
            {
                isNodeAvailable = value;

                mapObject = GetComponent<MapObject>();

                if (mapObject != null)
                    mapObject.NodeIsAvailable = value;
            }
        }

        public bool IsClickable { get; private set; }

        public bool IsDynamic = false;

        private bool isFlipped;
        public bool AllowOtherPlayerClicks = false;
        public bool FocusOnTap = true;

        /// <summary>
        /// One blocker's vote on clickability; among several votes, the highest Priority decides.
        /// </summary>
        class ClickableInfo
        {
            public readonly bool IsClickable;
            public readonly byte Priority;

            public ClickableInfo(bool _isClickable, byte _priority)
            {
                IsClickable = _isClickable;
                Priority = _priority;
            }
        }

        /// <summary>
        /// Null when there are no blockers, which means the object is clickable.
        /// </summary>
        Dictionary<Object, ClickableInfo> clickableMap = null;
        private bool isFlippedDefault;

        /// <summary>
        /// The vote with the highest priority wins. For example, {A: false at 5, B: true at 7}
        /// makes the object clickable. Because the comparison is &gt;=, among equal top priorities
        /// the one enumerated last wins.
        /// </summary>
        private void IsClickableUpdate()
        {
            if (clickableMap == null)
            {
                IsClickable = true;
            }
            else
            {
                IsClickable = true;

                byte maxPriority = 0;

                foreach (var info in clickableMap.Values)
                {
                    if (info.Priority >= maxPriority)
                    {
                        maxPriority = info.Priority;

                        IsClickable = info.IsClickable;
                    }
                }
            }

            if (mapObject != null)
                mapObject.IsClickable = IsClickable;
        }
        
        public bool IsFlipped
        {
            get { return isFlipped; }
            set
            {
                isFlipped = value;

                IsFlippedUpdate();
            }
        }

        /// <summary>
        /// Unlike the IsFlipped setter, this passes _applyToMap on to the MapObject.
        /// </summary>
        public void SetFlipped(bool _isFlipped, bool _applyToMap = true)
        {
            isFlipped = _isFlipped;

            if (mapObject != null)
                mapObject.SetFlipped(_isFlipped, _applyToMap);
        }

        private void IsFlippedUpdate()
        {
            if (mapObject != null)
                mapObject.IsFlipped = isFlipped;
        }

        /// <summary>
        /// Each blocker object is one key, and the default priority is 5.
        /// </summary>
        public void IsClickableSet(Object _blocker, bool _isClickable, byte _priority = 5)
        {
            if (clickableMap == null)
                clickableMap = new Dictionary<Object, ClickableInfo>();

            clickableMap.Replace(_blocker, new ClickableInfo(_isClickable, _priority));

            IsClickableUpdate();
        }

        public void IsClickableReset(Object _blocker)
        {
            if (clickableMap == null)
                return;

            clickableMap.Remove(_blocker);

            // Removing the last blocker sets the map back to null, which makes the object
            // clickable again.
            if (clickableMap.Count == 0)
                clickableMap = null;

            IsClickableUpdate();
        }

        private void IsDraggableUpdate()
        {
            if (mapObject != null)
                mapObject.Draggable = IsDraggable;
        }

        public bool GotEntrance
        {
            get
            {
                return Settings.SpecifyEntrance;
            }
        }

        public static Vector3 EntrancePosition(Vector3 _position, Vector3 _entrancePosition, bool _isFlipped)
        {
            // A flipped entrance offset has x and z swapped. For example, (1,0,2) becomes (2,0,1)
            // before it is added to the position.
            return _position + (_isFlipped ? new Vector3(_entrancePosition.z, _entrancePosition.y, _entrancePosition.x) : _entrancePosition);
        }

        public Vector3 EntrancePosition()
        {
            return EntrancePosition(Entity.ViewObjectPosition, Settings.EntrancePosition, IsFlipped);
        }

        public Vector3 PreEntrancePosition()
        {
            return EntrancePosition(Entity.ViewObjectPosition, Settings.PreEntrancePosition, IsFlipped);
        }

        protected override void OnInit()
        {
            base.OnInit();

            IsClickable = true;

            ObjectType = Settings.ObjectType;
            AreaMethod = Settings.AreaMethod;
            UseSafety = Settings.UseSafety;
            Storeable = Settings.Storeable;

            // Only default entities take their original flip from EntitiesController; for others,
            // isFlippedDefault stays false, and Serialize compares against it.
            if (Entity.IsDefault)
            {
                isFlippedDefault = EntitiesController.GetOriginalFlipped(Entity.ID);
                isFlipped = isFlippedDefault;
            }
        }

        public override void OnViewEnable(EntityView _viewObject)
        {
            base.OnViewEnable(_viewObject);

            // RequireComponent keeps a MapObject on this GameObject, so it is used here without a
            // null check.
            mapObject = GetComponent<MapObject>();

            mapObject.data = this;

            // NodeIsAvailable sets before Init
            mapObject.NodeIsAvailable = IsNodeAvailable ?? Settings.GetDragLogic();
            
            mapObject.Init();

            // Pushed after Init, so the state set before the view existed reaches the MapObject.
            IsDraggableUpdate();
            IsClickableUpdate();
            IsFlippedUpdate();
        }

        private bool isDraggable = true;
        public bool IsDraggable
        {
            get { return isDraggable; }
            set
            {
                isDraggable = value;

                IsDraggableUpdate();
            }
        }

        public void OnObjectSelect()
        {
            if (FocusOnTap)
            {
                if (!IsDynamic)
                    GameCamera.instance.Show(mapObject);
                else
                    GameCamera.instance.Follow(mapObject.transform);
            }

            Pump();

            // The ?. gives null when nothing is subscribed, and == true then fails, so
            // highlighting and the select events are skipped.
            if (MapObject.onMapObjectSelect?.Invoke(mapObject) == true)
            {
                if (FocusOnTap)
                    SelectionHighlight.instance.ShowHighlight(mapObject, IsDynamic);

                var isMine = Entity.Player.IsCurrent();

                // Other players' objects go no further unless AllowOtherPlayerClicks is set.
                if (!isMine && !AllowOtherPlayerClicks)
                    return;

                var firstResult = false;

                if (OnSelectFirst != null)
                {
                    // Each handler is called separately so that all of them run and their results
                    // are ORed; invoking a multicast Func directly returns only the last handler's
                    // result.
                    var invocationList = OnSelectFirst.GetInvocationList();

                    for (var i = 0; i < invocationList.Length; i++)
                    {
                        firstResult |= (bool)invocationList[i].DynamicInvoke(isMine);
                    }
                }

                // OnSelectSecond runs only when no OnSelectFirst handler returned true.
                if (!firstResult)
                    OnSelectSecond?.Invoke(isMine);
            }
        }

        public void Pump()
        {
            // Unity's bool conversion is false for a missing or destroyed MapObject.
            if(mapObject)
                mapObject.Pump();
        }

        public void StartDisney(GameObject obj)
        {
            if (mapObject)
                mapObject.StartDisney(obj);
        }

        public void StopDisney(GameObject obj)
        {
            if (mapObject)
                mapObject.StopDisney(obj);
        }

        public void StartDisney()
        {
            if (mapObject)
                mapObject.StartDisney();
        }

        public void StopDisney()
        {
            if (mapObject)
                mapObject.StopDisney();
        }

        public override JsonObject Serialize()
        {
            // Null means there is nothing to store, because the size and flip both match their
            // defaults.
            if (CustomMapSize == null && IsFlipped == isFlippedDefault)
                return null;

            var json = new JsonObject();

            if (CustomMapSize != null)
            {
                json["x"] = CustomMapSize.Value.x;
                json["y"] = CustomMapSize.Value.y;
                json["z"] = CustomMapSize.Value.z;
            }

            if (IsFlipped != isFlippedDefault)
            {
                json["f"] = IsFlipped;
            }

            return json;
        }

        public override void Deserialize(JsonObject _data)
        {
            if (_data == null)
                return;

            // A size is restored only when "x" is present; a missing "y" or "z" then reads as 0.
            if(_data.ContainsKey("x"))
                CustomMapSize = new Vector3(
                JSONHelper.Get(_data, "x", 0f),
                JSONHelper.Get(_data, "y", 0f),
                JSONHelper.Get(_data, "z", 0f));

            // Going through the IsFlipped setter pushes the value to the MapObject; a missing "f"
            // restores the default flip.
            IsFlipped = JSONHelper.Get(_data, "f", isFlippedDefault);
        }
    }
}
