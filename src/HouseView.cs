/*
 * Shows an entity's icon on a sprite renderer and mirrors it on demand. When the view belongs to
 * an EntityBuilder, it shows the icon of the entity being built.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;

public class HouseView : MonoBehaviour, IEntityView
{
    [SerializeField]
    private SpriteRenderer TargetImage;

    public void SetImage(Sprite _sprite)
    {
        if (TargetImage != null) TargetImage.sprite = _sprite;
    }

    public void SetFlip(bool _isFlipped)
    {
        // Flipping sets the whole scale to (-1,1,1) or one, so any other scale on the renderer is
        // overwritten.
        if (TargetImage != null) TargetImage.transform.localScale = _isFlipped ? new Vector3(-1f, 1f, 1f) : Vector3.one;
    }

    public void Init(EntityBase _base, EntityData _data)
    {
        if (!(_base is EntityBuilder))
            this.SetImage(_data.icon);
        else
            this.SetImage((_base as EntityBuilder).Entity.icon);
    }
}
