/*
 * Holds the serialized references for one tourist row: a name text, a status text, an avatar, and
 * two task icons, each paired with a status image.
 */
using Mimenia.SDK;
using Mimenia.SDK.Tools;
using UnityEngine;
using UnityEngine.UI;

public class TouristLine : MonoBehaviour
{
    [SerializeField]
    Text touristName;
    [SerializeField]
    Text touristStatus;
    [SerializeField]
    Image touristAvatar;
    [SerializeField]
    Image touristTaskFirst;
    [SerializeField]
    Image touristTaskFirstStatus;
    [SerializeField]
    Image touristTaskSecond;
    [SerializeField]
    Image touristTaskSecondStatus;

    public void Init()
    {
    }
}
