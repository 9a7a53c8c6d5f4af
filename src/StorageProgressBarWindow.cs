/*
 * Serializable inspector data that groups storage contents into named categories with icons, each
 * with entity and item categories plus hidden subcategories of database ids.
 */
using Mimenia.SDK.Entities;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class StorageSubCategory
{
	public string name;
	public Sprite icon;
	[Id(typeof(EntityDatabase))]
	public int[] entetys;
	[Id(typeof(ItemDatabase))]
	public int[] items;
}
[System.Serializable]
public class StorageCategories
{
	public string name;
	public Sprite icon;
	public EntityCategory[] EntityCategory;
	public Mimenia.SDK.Items.ItemCategory[] ItemCategory;
	[HideInInspector]
	public StorageSubCategory[] SubCategories;
}
