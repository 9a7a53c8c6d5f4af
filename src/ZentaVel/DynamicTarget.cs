using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZentaVel
{
    /// <summary>
    /// Marks an object that a tutorial may point at by name; it is findable while enabled.
    /// </summary>
    public class DynamicTarget : MonoBehaviour
    {
        public StringHashed Name = new StringHashed(string.Empty);

        private static readonly List<DynamicTarget> Enabled = new List<DynamicTarget>();

        public static event Action<DynamicTarget> OnEnabled;
        public static event Action<DynamicTarget> OnDisabled;

        private void OnEnable()
        {
            Enabled.Add(this);
            OnEnabled.Execute(this);
        }

        private void OnDisable()
        {
            Enabled.Remove(this);
            OnDisabled.Execute(this);
        }

        /// <summary>
        /// The enabled targets with this name, compared by hash.
        /// </summary>
        public static List<DynamicTarget> Find(StringHashed _name)
        {
            List<DynamicTarget> result = new List<DynamicTarget>();
            foreach (DynamicTarget target in Enabled)
            {
                if (target.Name.Hash == _name.Hash)
                    result.Add(target);
            }
            return result;
        }
    }
}
