/*
 * Serializable holder for a single EntityBase prefab reference.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Mimenia.SDK.Entities
{
    [Serializable]
    public class EntityLevelData
    {
        public EntityBase entityLevelPrefab;
    }
}
