/*
 * Per-entity runtime data attached to one component. Init links the data to an entity, its
 * component and that entity's settings, then subscribes it so the component's update loop reaches
 * it; Destroy reverses this. While a view is attached, between OnViewEnable and OnViewDisable, the
 * data can reach Unity components on it. OnViewEnable first adds any components named by
 * RequireComponent attributes on the data class.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


namespace Mimenia.SDK.Entities
{
    [System.Serializable]
    public class ComponentDataBase<TComponent, TSettings> : iComponentData, ISerializable<JsonObject>
        where TSettings : ComponentSettingsBase
        where TComponent : iComponent
    {
        [SerializeField] private EntityBase entity;
        [SerializeField] private TComponent owner;
        [SerializeField] private TSettings settings;
        /// <summary>
        /// Set only between OnViewEnable and OnViewDisable; subclasses check it for null before
        /// using the view.
        /// </summary>
        protected EntityView View;

        /// <summary>
        /// A static field in a generic class exists once per constructed type, so each pairing of
        /// type arguments keeps its own list, filled on the first ApplyComponents.
        /// </summary>
        private static List<Type> RequiredComponents = null;

        public EntityBase Entity
        {
            get
            {
                return entity;
            }
        }

        public TComponent Owner
        {
            get
            {
                return owner;
            }
        }

        public iComponent GetOwner
        {
            get { return owner; }
        }

        public TSettings Settings
        {
            get
            {
                return settings;
            }
        }

        public iComponentSettings GetSettings
        {
            get { return settings; }
        }

        public void Init(EntityBase _entity, iComponent _component)
        {
            entity = _entity;
            owner = (TComponent)_component;
            // Settings come from the entity's data for this component. Subscribe then places this
            // object in the component's lists, and only after that does OnInit run.
            settings = (TSettings)_entity.EntityData.GetSettings(_component);
            Owner.Subscribe(this);

            OnInit();
        }

        public void Destroy()
        {
            // OnDestroy runs while the data is still subscribed.
            OnDestroy();
            Owner.Unsubscribe(this);
        }

        private List<Type> GetRequirements()
        {
            Type t = GetType();
            object[] attributes = t.GetCustomAttributes(typeof(RequireComponent), true);
            List<Type> result = new List<Type>();
            foreach (RequireComponent requirement in attributes)
            {
                // RequireComponent holds up to three types; unused slots are null and skipped.
                Type[] types = new Type[3]
                {
                    requirement.m_Type0, requirement.m_Type1, requirement.m_Type2
                };

                foreach (Type type in types)
                {
                    if (type != null)
                    {
                        result.Add(type);
                    }
                }
            }
            return result;
        }

        private void ApplyComponents()
        {
            if (RequiredComponents == null)
            {
                RequiredComponents = GetRequirements();
            }

            foreach (Type type in RequiredComponents)
            {
                // Presence is checked among the entity's view object and its children, inactive
                // ones included; a missing type is added to the view's GameObject.
                Component[] children = Entity.ViewObject.GetComponentsInChildren(type, true);
                if (children.Length == 0)
                {
                    View.gameObject.AddComponent(type);
                }
            }
        }

        public TComp GetComponent<TComp>() where TComp : class
        {
            if (View == null)
            {
                // Returns null while no view is attached.
                return default(TComp);
            }

            return View.gameObject.GetComponentInChildren<TComp>(true);
        }


        protected virtual void OnInit() { }
        protected virtual void OnDestroy() { }
        public virtual void UpdateFrame() { }
        public virtual void UpdateSecond(float _delta) { }
        public virtual void OnViewEnable(EntityView _viewObject)
        {
            View = _viewObject;
            ApplyComponents();
        }
        public virtual void OnViewDisable()
        {
            View = null;
        }
        public virtual void OnEditorGUI() { }
        public virtual void OnStateChanged(Byte _stateIndex) { }

        public virtual JsonObject Serialize()
        {
            return default(JsonObject);
        }
        public virtual void Deserialize(JsonObject _data)
        {

        }

        public string NameShort()
        {
            return Owner.NameShort();
        }
    }
}
