#region

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System;
using Image = UnityEngine.UI.Image;

#endregion

namespace Mimenia.SDK.Entities
{
   [RequireComponent(typeof(MapObject))]
   [RequireComponent(typeof(BoxCollider))]
   public class ComponentMapObject : ComponentBase<ComponentMapObjectSettings, ComponentMapObjectData>
   {
      public override string NameShort()
      {
         return "MAP";
      }

      public override string NameFull()
      {
         return "Map Object";
      }

      /// <summary>
      /// Метод для получения габаритов объекта по конфигу.
      /// </summary>
      /// <param name="_entity">Данные объекта.</param>
      public static Vector3? GetSize(EntityData _entity)
      {
         if (_entity == null) return null;
         var component = _entity.GetSettings<ComponentMapObjectSettings>();
         if (component == null) return null;

         return component.Size;
      }
      /// <summary>
      /// Метод для получения габаритов объекта по конфигу.
      /// </summary>
      /// <param name="_entity">Объект на карте.</param>
      public static Vector3? GetSize(EntityBase _entity)
      {
         if (_entity == null) return null;
         return GetSize(_entity.EntityData);
      }

      /// <summary>
      /// Метод для получения границ объекта.
      /// </summary>
      /// <param name="_entity">Данные объекта.</param>
      /// <param name="_position">Позиция объекта.</param>
      public static Bounds? GetBounds(EntityData _entity, Vector3 _position, bool _isFlipped = false)
      {
         var size = GetSize(_entity);
         // A flipped object swaps the X and Z sizes. For example, a size of (2,1,4) becomes
         // (4,1,2); the height stays the same.
         if (size != null) return new Bounds(_position, _isFlipped ? new Vector3(size.Value.z, size.Value.y, size.Value.x) : size.Value);
         // Null means the entity has no map object settings.
         return null;
      }
      /// <summary>
      /// Метод для получения границ объекта.
      /// </summary>
      /// <param name="_entity">Объект на карте.</param>
      public static Bounds? GetBounds(EntityBase _entity, bool _isFlipped = false)
      {
         // Uses the current position of the view object as the centre of the bounds.
         return GetBounds(_entity.EntityData, _entity.ViewObjectPosition, _isFlipped);
      }
   }
}
