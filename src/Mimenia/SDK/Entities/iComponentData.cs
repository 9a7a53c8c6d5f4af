/*
 * Declares per-entity component data that serializes to a JsonObject, is bound to its entity and
 * owning component through Init, and receives per-second, per-frame, view and state-change
 * callbacks.
 */
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public interface iComponentData : ISerializable<JsonObject>
    {
        EntityBase Entity { get; }
        iComponent GetOwner { get; }
        
        iComponentSettings GetSettings { get; }
        void Init(EntityBase _entity, iComponent _component);
        void Destroy();
        void UpdateSecond(float _delta);
        void UpdateFrame();
        void OnViewEnable(EntityView _viewObject);
        void OnViewDisable();
        void OnEditorGUI();
        void OnStateChanged(byte _stateIndex);
        string NameShort();
    }
}
