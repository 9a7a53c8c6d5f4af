using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    /// <summary>
    /// Scriptable object holding one map entity's ID, state, component data and optional view;
    /// created through Create and disposed through Destroy, never through the constructor.
    /// </summary>
    public abstract class EntityBase : ScriptableObject, ISerializable<JsonObject>
    {
        private ushort _ID;
        protected EntityType entityType;
        private EntityData entityData;

        private EntityState currentEntityState;

        /// <summary>
        /// Cached local position; it is the only position source while no view object exists, and
        /// it is reapplied when a view is created.
        /// </summary>
        private Vector3 viewObjectPosition;

        [NonSerialized]
        public EntitiesController Controller;

        public static event Action<EntityBase> OnEntityCreate;
        public static event Action<EntityBase, bool> OnEntityDestroy;
        
        public static event Action<EntityView, bool> OnEntityVisibility;
       
        public event Action<bool> OnThisEntityDestroy;
        public event Action<EntityView, bool> OnThisEntityVisibility;

        /// <summary>
        /// Entity name.
        /// </summary>
        public new string name
        {
            get { return EntityData.name; }
            set { base.name = value; }
        }

        public override string ToString()
        {
            return EntityData.name + " - " + ID;
        }

        // Идентификатор объекта (object ID)
        // Разделен на две части: первая показывает, объект на карте по умолчанию или игрок его туда поставил
        // Вторая - id внутри либо defaults, либо игрока, размер хранилища: 1 бит для defaults + 15 бит для ID
        // Если в id по умолчанию, старший бит устанавливается в 1 и означает, что объект по умолчанию
        // Игрок - 0 | #####################, где # - любое значение от 0 до 7fff, ID объекта
        // Default Entity - 1 | #####################, где # - любое значение от 0 до 7fff, ID объекта


        public ushort ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        // Если объект  по умолчанию, то старший бит взведен = 1
        public bool IsDefault
        {
            get { return EntityID.GetDefault(ID); }
        }

        // Ид объекта без указателя, дефолтный он или нет: либо 0, либо 1
        public ushort IDLocal
        {
            get { return EntityID.GetID(ID); }
        }

        // Геймобъект, не сохраняется и не удаляется при очистке этой сущности
        public bool IsTemporary { get; protected set; }

        /// <summary>
        /// The view object.
        /// </summary>
        [CanBeNull]
        public EntityView ViewObject { get; protected set; }

        /// <summary>
        /// The view gameobject. Is null if View Object doesn't exist.
        /// </summary>
        [CanBeNull]
        public GameObject ViewGameObject => ViewObject != null ? ViewObject.gameObject : null;

        /// <summary>
        /// Local position relative to the controller transform. While a view exists, the transform
        /// is authoritative and the cache is updated on set.
        /// </summary>
        public Vector3 ViewObjectPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.localPosition;
                }

                return viewObjectPosition;
            }
            set
            {
                viewObjectPosition = value;       

                if (ViewObject != null)
                {
                    ViewObject.Transform.localPosition = value;
                }                
            }
        }

        /// <summary>
        /// While no view exists, the getter returns the cached local position and the setter is
        /// ignored. Once a view exists, setting the world position also refreshes the local cache.
        /// </summary>
        public Vector3 ViewObjectWorldPosition
        {
            get
            {
                if (ViewObject != null)
                {
                    return ViewObject.Transform.position;
                }
                return viewObjectPosition;
            }
            set
            {
                if (ViewObject != null)
                {
                    ViewObject.Transform.position = value;
                    viewObjectPosition = ViewObject.Transform.localPosition;
                }
            }
        }

        public Transform ViewObjectTransform => ViewObject != null ? ViewObject.Transform : null;

        public Transform BubbleNode => ViewObject != null ? ViewObject.BubbleNode : null;
        
        /// <summary>
        /// Throws if Controller is still unset, which is the case inside Create until the
        /// controller is assigned.
        /// </summary>
        public Player Player => Controller.Player;
        private EntityBase parent;

        /// <summary>
        /// Setting the parent reattaches the existing view at once; without a view, attachment
        /// waits until the view is created.
        /// </summary>
        public EntityBase Parent
        {
            get { return parent; }
            set
            {
                parent = value;
                ViewObjectUpdateParent();
            }
        }

        public JsonObject JSONData { get; set; }
        public EntitiesController.EntityDefault Defaults { get; set; }

        /// List of components
        private List<ScriptableObject> components;
        private List<iComponentData> componentData; //data

        /// <summary>
        /// Virtual so subclasses can substitute data, while EntityDataActual always returns the
        /// data passed to Create.
        /// </summary>
        public virtual EntityData EntityData => entityData;        

        public EntityData EntityDataActual => entityData;

        /// <summary>
        /// Entity state to elect the main behaviour: hidden in server, gift, whatever else
        /// </summary>
        public EntityState CurrentEntityState
        {
            get { return currentEntityState; }
            set { StateChange(value); }
        }

        public event Action<EntityBase, EntityState> OnStateChangedEvent;

        /// <summary>
        /// The override may rewrite the requested state. Components are told the final value before
        /// the field is stored, so during their callback CurrentEntityState still holds the old
        /// state.
        /// </summary>
        public void StateChange(EntityState _newState)
        {
            _newState = OnStateChanged(_newState);
            foreach (var data in componentData)
            {
                data.OnStateChanged((byte) _newState);
            }

            currentEntityState = _newState;
            OnAfterStateChanged(_newState);
            OnStateChangedEvent.Execute(this, currentEntityState);
        }

        /// StateChange from iComponentData
        public void StateChange(iComponentData _sender, EntityState _newState)
        {
            // The sender is not used; this routes through the property, which means through the
            // full StateChange pipeline.
            CurrentEntityState = _newState;
        }

        /// StateReset from iComponentData
        public void StateReset(iComponentData _sender)
        {
            StateChange(_sender, EntityState.Normal);
        }

        /// <summary>
        /// Entity state setter, launch only from CurrentEntityState
        /// </summary>
        /// <param name="_state"></param>
        protected virtual EntityState OnStateChanged(EntityState _newState)
        {
            return _newState;
        }

        /// <summary>
        /// Entity state setter, launch only from CurrentEntityState
        /// </summary>
        /// <param name="_state"></param>
        protected virtual void OnAfterStateChanged(EntityState _newState)
        {

        }

        protected virtual void OnLevelChanged(EntityLevelData _levelData)
        {

        }

        protected virtual void Init()
        {
        }

        public virtual void Start()
        {
        }

        protected bool IsInitializing { get; private set; }

        public virtual void OnBuilt()
        {
        }

        /// <summary>
        /// Returns null for null data; the entity behaves as _behaviour when given, else as its data says.
        /// The position is converted into the controller's local space,
        /// components get per-entity data, and the entity is registered before any editor JSON is
        /// applied. A missing ID becomes 0.
        /// </summary>
        public static EntityBase Create(EntityData _data, Vector3 _position, [CanBeNull] ushort? _id = null, [CanBeNull] EntitiesController _controller = null, [CanBeNull] Type _behaviour = null)
        {
            if (_data == null)
            {
                return null;
            }

            EntityBase entity = (EntityBase) CreateInstance(_behaviour ?? _data.GetBehaviour());
            entity.entityData = _data;

            entity.ID = _id ?? 0;
            
            if (_controller == null)
            {
                // Falls back to the active player's controller when none is given.
                _controller = Player.Active.Entities;
            }
            // координаты координаты переводим
            _position = _controller.Transform.worldToLocalMatrix.MultiplyVector(_position);
            entity.ViewObjectPosition = _position;

            List<ScriptableObject> componentList = _data.ComponentList();
            entity.components = componentList;
            entity.componentData = new List<iComponentData>(componentList.Count);
            foreach (iComponent component in componentList)
            {
                entity.componentData.Add(component.MakeData(entity));
            }

            entity.Controller = _controller; 
            
            // Registered before EditorDeserialize and Init so that lookups by ID already find this
            // entity during those steps.
            _controller.AddEntity(entity);

            // Editor-stored JSON overwrites fields through JsonUtility and may change the ID or
            // data that were just set.
            string entitySerialized = EntitiesController.GetSerializedJSON(entity.ID);
            if (!string.IsNullOrEmpty(entitySerialized))
            {
                entity.EditorDeserialize(entitySerialized);
            }

            entity.Init();
            _controller.RegisterStart(entity);
            
            OnEntityCreate?.Invoke(entity);

            return entity;
        }

        /// <summary>
        /// Reuses the entity already registered under "eId" if there is one. Otherwise "sId" is
        /// looked up in the database, and an unknown ID returns null. A missing "x" or "z" keeps
        /// the last position (zero for a new entity); y is never read from JSON.
        /// </summary>
        public static EntityBase Create(JsonObject _data, [NotNull] EntitiesController _controller)
        {
            ushort id = _data.Get("eId", (ushort) 0);

            EntityBase entity = _controller.GetEntityByID(id);
            Vector3 lastPosition = entity == null ? Vector3.zero : entity.ViewObjectPosition;

            Vector3 position = new Vector3(
                _data.Get("x", lastPosition.x),
                lastPosition.y,
                _data.Get("z", lastPosition.z));

            if (entity == null)
            {
                EntityData entityData = EntityDatabase.instance[_data.Get("sId", -1)];
                if (entityData == null)
                {
                    return null;
                }

                // A building site ("bId") stands for the entity that it builds.
                entity = Create(entityData, position, id, _controller, _data.Get("bId", -1) >= 0 ? typeof(EntityBuilder) : null);
            }
            else
            {
                entity.ViewObjectPosition = position;
            }

            // Deserialize runs for both new and reused entities; components are matched by short
            // name.
            entity.JSONData = _data;
            entity.Deserialize(_data);

            return entity;
        }

        /// <summary>
        /// Dispose entity.
        /// </summary>
        /// <param name="_isClearing"> If true, this is clearing leftovers after deleting an entity (in Unity Editor)</param>
        /// <param name="_removeViewObject"></param>
        public virtual void Destroy(bool _isClearing = false, bool _removeViewObject = true)
        {
            // Unity's overloaded == is true for an already destroyed object even though the
            // reference is not null.
            if (this == null)
            {
                Debug.LogError("Trying to destroy already destroyed object");
                return;
            }

            // Removed from the controller first, so handlers of the destroy events below no longer
            // find this entity in it.
            Controller.RemoveEntity(this, _isClearing);

            // Either destroy visuals
            if (_removeViewObject)
            {
                ViewObjectDestroy();
            }
            else
            {
                // Or disable them
                if (ViewObject != null)
                {
                    foreach (iComponentData data in componentData)
                    {
                        data.OnViewDisable();
                    }
                    // The view survives but is detached from this entity.
                    ViewObject.Entity = null;
                }
            }

            OnThisEntityDestroy.Execute(_isClearing);
            OnEntityDestroy.Execute(this, _isClearing);

            foreach (iComponentData data in componentData)
            {
                data.Destroy();
            }
            // Component data is destroyed after the destroy events, so handlers can still read it.
            DestroyObject(this);
        }

        /// <summary>
        /// Serialize data before saving or sending to server.
        /// </summary>
        public virtual void BeforeSerialize()
        {

        }

        /// <summary>
        /// Serialize all data to save.
        /// </summary>
        /// <returns></returns>
        public virtual JsonObject Serialize()
        {
            // Keys: eId is the ID, sId the data ID (only for non-default entities, since defaults
            // are rebuilt from their ID), x/z the position (only when it differs from Defaults),
            // st the state (only when not Normal), and cm holds components keyed by short name
            // (only those returning non-null).
            Vector3 pos = Map.SavedPosition(this);
            
            JsonObject data = new JsonObject()
            {
                { "eId", this.ID },
            };

            if (!IsDefault)
                data["sId"] = this.EntityData.id;

            // координата  x 
            if (Defaults == null || pos != Defaults.Position)
            {
                data["x"] = pos.x;
            
                // координата  z 
                data["z"] = pos.z;
            }

            if (CurrentEntityState != EntityState.Normal)
            {
                data["st"] = (byte) CurrentEntityState;
            }

            JsonObject componentList = null;
            foreach (iComponentData component in componentData)
            {
                JsonObject serializedData = component.Serialize();
                if (serializedData != null)
                {
                    if (componentList == null)
                    {
                        componentList = new JsonObject();
                    }

                    componentList[component.NameShort()] = serializedData;
                }
            }

            if (componentList != null)
            {
                data["cm"] = componentList;
            }

            // The last serialized form is cached for later use as JSONData.
            JSONData = data;
            return data;
        }

        /// <summary>
        /// Load all data from local file.
        /// </summary>
        /// <param name="_data"></param>
        public virtual void Deserialize(JsonObject _data)
        {
            var components = _data.Get<JsonObject>("cm", null);
            if (components != null)
            {
                foreach (var pair in components)
                {
                    var component = componentData.Find(t => t.NameShort() == pair.Key);
                    if (component != null)
                    {
                        component.Deserialize((JsonObject) pair.Value);
                    }
                }
            }

            // A missing "st" means state 0. Setting the state always runs StateChange, so
            // components are notified even when the value is unchanged.
            CurrentEntityState = (EntityState) _data.Get("st", (byte) 0);
        }

        public virtual void AfterDeserialize(JsonObject _data)
        {
        }

        /// <summary>
        /// Create view object.
        /// </summary>
        /// <param name="_position"></param>
        /// <returns></returns>
        public EntityView ViewObjectCreate(Vector3 _position)
        {
            ViewObjectPosition = _position;
            return ViewObjectCreate();
        }

        /// <summary>
        /// Create view object.
        /// </summary>
        /// <returns></returns>
        public EntityView ViewObjectCreate()
        {
            return ViewObjectCreate(EntityData);
        }

        /// <summary>
        /// Idempotent; an existing view is returned without re-running the init callbacks.
        /// </summary>
        public EntityView ViewObjectCreate(EntityData _entity)
        {
            if (ViewObject != null)
            {
                return ViewObject;
            }

            return ViewObjectCreate(_entity, ViewObjectCreateBase(_entity));
        }

        /// <summary>
        /// Builds the bare view: instantiates it, positions it, links it and parents it, but runs
        /// no component or interface init. It returns null if the prefab clone fails; in that case
        /// IsInitializing stays true until the following ViewObjectCreate resets it.
        /// </summary>
        private EntityView ViewObjectCreateBase(EntityData _entity)
        {
            if (ViewObject != null)
            {
                return ViewObject;
            }

            if (_entity == null)
            {
                Debug.LogError("EntityData is null! Cannot create object");
                return null;
            }

            IsInitializing = true;

            GameObject viewGameObject = ViewObjectInstantiate(_entity);
            if (viewGameObject == null)
            {
                return null;
            }

            viewGameObject.name = _entity.name;

            // Unity's fake-null from GetComponent does not trigger ??, so the missing component is
            // checked with == null.
            EntityView entityView = viewGameObject.GetComponent<EntityView>();
            if (entityView == null) entityView = viewGameObject.AddComponent<EntityView>();
            entityView.transform.localPosition = ViewObjectPosition;
            entityView.Entity = this;

            ViewObject = entityView;
          
            // The clone was made from a deactivated prefab. Activating it only now means Awake
            // runs after the entity link is set.
            viewGameObject.SetActive(true);

            ViewObjectUpdateParent();
            IsInitializing = false;
            
            return entityView;
        }

        /// <summary>
        /// Second stage of view creation: component hooks run first, then view interfaces, then
        /// OnViewEnable. Re-assigning the state replays it onto the new visuals.
        /// </summary>
        private EntityView ViewObjectCreate(EntityData _entity, EntityView _view)
        {
            if (_view == null)
            {
                IsInitializing = false;
                return null;
            }

            IsInitializing = true;

            foreach (iComponentData data in componentData)
            {
                data.OnViewEnable(ViewObject);
            }

            foreach (IEntityView viewInterface in _view.ViewInterfaces)
            {
                viewInterface.Init(this, _entity);
            }

            OnViewEnable();
            CurrentEntityState = CurrentEntityState;

            // A state handler above may have destroyed the view; in that case the visibility
            // events are skipped.
            if (ViewObject == null)
            {
                Debug.LogWarning("View Object " + name + " got deleted during initialization event. Intended behaviour?");
                return null;
            }
            
            OnThisEntityVisibility.Execute(ViewObject, true);
            OnEntityVisibility.Execute(ViewObject, true);

            IsInitializing = false;

            return ViewObject;
        }

        private void ViewObjectUpdateParent()
        {
            if (ViewObject == null)
            {
                return;
            }

            // Ищем объект, к которому приаттачен наш
            Transform parentForChild;
            if (parent != null)
            {
                // Parent view object is created, link to it the child node
                if (parent.ViewObject != null)
                {
                    parentForChild = parent.ViewObject.ChildNode;
                }
                // Otherwise create view object in base mode (without view interfaces) and link to it child node
                else
                {
                    // The parent has no view yet, so its bare view is created first to get a
                    // ChildNode to attach to, and then its full init is finished. The return skips
                    // the generic SetParent below.
                    EntityView view = parent.ViewObjectCreateBase(parent.EntityData);

                    ViewObject.Transform.SetParent(view.ChildNode, false);

                    // After that, create full view object with all view interfaces
                    parent.ViewObjectCreate(parent.EntityData, view);
                    return;
                }
            }
            else
            {
                parentForChild = Controller.Transform;
            }

            ViewObject.Transform.SetParent(parentForChild, false);
        }

        /// <summary>
        /// The prefab is deactivated around Instantiate so the clone starts inactive and its
        /// Awake/OnEnable is deferred. The prefab is reactivated afterwards.
        /// </summary>
        protected virtual GameObject ViewObjectInstantiate(EntityData _entity)
        {
            _entity.prefab.SetActive(false);
            GameObject clone = Instantiate(_entity.prefab);
            _entity.prefab.SetActive(true);
            return clone;
        }

        protected virtual void OnViewEnable()
        {
        }

        /// <summary>
        /// Destroys view object.
        /// </summary>
        public void ViewObjectDestroy()
        {
            if (ViewObject == null)
            {
                return;
            }

            // Stores the local position into the local cache, so the view is recreated at the same
            // spot.
            ViewObjectPosition = ViewObject.Transform.localPosition;

            OnThisEntityVisibility.Execute(ViewObject, false);
            OnEntityVisibility.Execute(ViewObject, false);

            // Exceptions from disable hooks are logged so that the view is still destroyed and the
            // reference cleared.
            try
            {
                foreach (iComponentData data in componentData)
                {
                    data.OnViewDisable();
                }

                OnViewDisable();
            }
            catch (Exception e)
            {
                Debug.LogError(e  + "\n" + e.StackTrace);
            }

            // Checked again because the handlers above may already have removed the view.
            if (ViewObject != null)
            {
                ViewObjectDestructor();
                ViewObject = null;
            }
        }

        protected virtual void ViewObjectDestructor()
        {
            UnityEngine.Object.Destroy(ViewObject.gameObject);
        }

        protected virtual void OnViewDisable()
        {
        }

       
        /// <summary>
        /// Searches for component inside view object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetViewComponent<T>() where T : Component
        {
            if (ViewObject == null)
                return null;
            return ViewObject.GetComponent<T>();
        }

        /// <summary>
        /// Searches for component inside view object and its children.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetViewComponentInChildren<T>() where T : Component
        {
            if (ViewObject == null)
                return null;
            return ViewObject.GetComponentInChildren<T>(true);
        }

        /// <summary>
        /// Searches for all data of type.
        /// </summary>
        /// <returns></returns>
        public List<iComponentData> GetData()
        {
            return componentData;
        }

        /// <summary>
        /// Searches for component of the specified type.
        /// </summary>
        /// <typeparam name="TComp"></typeparam>
        /// <returns></returns>
        protected TComp GetComponent<TComp>() where TComp : ScriptableObject, iComponent
        {
            // Returns the first match only; null if there is none.
            return components.Find(t => t is TComp) as TComp;
        }

        /// <summary>
        /// Searches for data of the specified type.
        /// </summary>
        /// <typeparam name="TData"></typeparam>
        /// <returns></returns>
        public TData GetData<TData>() where TData : class, iComponentData
        {
            return componentData.Find(t => t is TData) as TData;
        }

        /// <summary>
        /// Searches for data of the specified type.
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        public iComponentData GetData(Type _type)
        {
            return componentData.Find(_type.IsInstanceOfType);
        }

        /// <summary>
        /// Matches on the settings object of each data, not on the data type.
        /// </summary>
        public TSettings GetSettings<TSettings>() where TSettings : class, iComponentSettings
        {
            iComponentData comp = componentData.Find(t => (t.GetSettings is TSettings));

            return (TSettings) (comp != null ? comp.GetSettings : null);
        }

        public void EditorDeserialize(string _json)
        {
            JsonUtility.FromJsonOverwrite(_json, this);
        }
    }
}
