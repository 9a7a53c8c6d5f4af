/*
 * Holds a sprite and a name set in the Unity inspector.
 */
using UnityEngine;

public class IPet : MonoBehaviour
{
    [SerializeField]
    public Sprite Image;
    [SerializeField]
    public string Name;
}
