/*
 * Base class for player-bound components that save to and load from a JsonObject. Subclasses
 * supply Serialize and Deserialize. The base looks up the short and full display names through
 * GetStaticFieldValue on the concrete type, using the names NameShort and NameFull.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK
{
    public abstract class PlayerStored : MonoBehaviour, ISerializable<JsonObject>
    {
        [NonSerialized][HideInInspector]
        public Player Player;
        public const string NameShort = "NameShort";
        public const string NameFull = "NameFull";
        
        [CanBeNull]
        public abstract JsonObject Serialize();

        public abstract void Deserialize([CanBeNull] JsonObject _data);

        public virtual string GetNameShort()
        {
            return GetType().GetStaticFieldValue<string>(NameShort);
        }

        public virtual string GetNameFull()
        {
            return GetType().GetStaticFieldValue<string>(NameFull);
        }
        
        public virtual bool CanSave()
        {
            // This is a reference comparison, so only the exact Player instance held in
            // Player.Active allows saving; an equal but different object does not.
            return ReferenceEquals(Player.Active, Player);
        }
        
        public virtual void OnActivated()
        {
            
        }        
        
        public virtual void OnDeactivated()
        {
            
        }

        public virtual void BeforeDeserialize([CanBeNull] JsonObject _data)
        {
        }
    }
}
