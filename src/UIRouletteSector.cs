/*
 * A wheel sector holding an item, its icon and its count; when a collision with it ends it becomes
 * the shared LastCollided, whose item UIRoulette pays after a spin.
 */
using Mimenia.SDK.GUI;
using Mimenia.SDK.Items;
using UnityEngine;
using UnityEngine.UI;

public class UIRouletteSector : MonoBehaviour
{
    public Image icon;
    public Text text;
     
    public static UIRouletteSector LastCollided;

    void OnCollisionExit2D(Collision2D pCollision)
    {
        if (LastCollided != null)
        {
            LastCollided.Colorize(Color.white);
        }
        LastCollided = this;
        Colorize(Color.green);
    }

    void Colorize(Color pColor)
    { 
    }

    public Item myItem;
}
