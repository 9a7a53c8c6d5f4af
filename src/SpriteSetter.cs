/*
 * Assigns one sprite to every SpriteRenderer in the serialized array.
 */
using UnityEngine;

public class SpriteSetter : MonoBehaviour
{
    [SerializeField] SpriteRenderer[] sprites;

    public void Set(Sprite _sprite)
    {
        foreach(var sprite in sprites)
            sprite.sprite = _sprite;
    }

}
