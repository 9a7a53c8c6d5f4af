/*
 * Serializable data for one shop category: its icon, the entity categories it covers, and its
 * subcategories.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Mimenia.SDK.Entities;

[System.Serializable]
public class ShopCategory 
{
    [HideInInspector]
    public string name;
    public Sprite icon;
    public EntityCategory[] Category;
    public ShopSubCategory[] SubCategories;
}
