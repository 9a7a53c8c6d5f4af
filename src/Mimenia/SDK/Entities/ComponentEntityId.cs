/*
 * ID component: its settings hold a counter of issued ids, and its per-entity data stores one id,
 * serialized under the key "id". Assigning an id above the counter raises the counter.
 */
using System;
using Mimenia.SDK.Tools;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    public class ComponentEntityId : ComponentBase<ComponentEntityIdSettings, ComponentEntityIdData>
    {
        public ComponentEntityId() : base() { }

        public override string NameShort()
        {
            return "ID";
        }

        public override string NameFull()
        {
            return "ID";
        }

    }

    public class ComponentEntityIdSettings : ComponentSettingsBase
    {
        public Int32 maxId;
        public Int16 START_ID = 10;

        public int GetNextId()
        {
            // For example, maxId 0 returns 10, and later calls return 11, 12 and so on, so ids
            // below START_ID are never issued here.
            if (maxId < START_ID)
            {
                maxId = START_ID;
            }
            else
            {
                maxId++;
            }

            return maxId;
        }

    }

    public class ComponentEntityIdData : ComponentDataBase<ComponentEntityId, ComponentEntityIdSettings>
    {
        [SerializeField]
        [ReadOnlyInt32("Id")] private int m_id;

        public int Id
        {
            get { return m_id; }
            set
            {
                m_id = value;
                // Setting Id to 25 raises maxId to 25, so the next GetNextId returns 26.
                if (value > Settings.maxId)
                {
                    Settings.maxId = m_id;
                }
            }
        }

        public override JsonObject Serialize()
        {
            // The base returns no object (null), so the id starts a new one.
            JsonObject json = base.Serialize() ?? new JsonObject();
            json.Add("id", Id);
            return json;
        }

        public override void Deserialize(JsonObject _data)
        {
            object objId;
            // A missing key leaves Id unchanged; the stored value is unboxed as int.
            _data.TryGetValue("id", out objId);
            if (objId != null)
            {
                Id = (int)objId;
            }
        }
    }
}
