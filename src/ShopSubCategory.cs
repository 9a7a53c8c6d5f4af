/*
 * Serializable subcategory data: a display icon plus the ids of the entities it lists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Mimenia.SDK.Entities;
using Sirenix.OdinInspector;

[System.Serializable]
public class ShopSubCategory
{
    public string name;
    public Sprite icon;

    [Id(typeof(EntityDatabase))]
    public int[] entetys;
}
