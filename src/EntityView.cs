/*
 * EntityView sits on an entity's view object. It lazily finds or creates helper transforms for
 * bubbles and child entities, caches the IEntityView components beneath it, and switches a
 * foundation preview on and off. ShowFoundation hides active children, shows an edit-mode icon and
 * spawns one foundation tile per graph node of the map object, recording all of it. HideFoundation
 * undoes exactly what was recorded. Transform is set in Awake and Entity must be assigned before
 * ShowFoundation.
 */
using System;
using System.Collections.Generic;
using Mimenia.SDK.Entities;
using Pathfinding;
using UnityEngine;

[SelectionBase]
public class EntityView : MonoBehaviour, IEntityView
{
    [NonSerialized] public EntityBase Entity;

    [NonSerialized] public Transform Transform;

    [NonSerialized]
    private Transform bubbleNode;

    [NonSerialized] private Transform childNode; // Созданный новый ребенок

    private IEntityView[] viewInterfaces;

    private BubbleGroup editModeBubble;
    private bool foundationMode;
    private List<GameObject> visibleParts = new List<GameObject>();
    private List<GameObject> foundationTiles = new List<GameObject>();

    //Пузыри
    public Transform BubbleNode
    {
        get
        {
            if (bubbleNode != null)
            {
                return bubbleNode;
            }

            // The node is looked up once and cached; if it is later destroyed, Unity's null check
            // makes the next access look it up again.
            return bubbleNode = Bubbles.GetBubbleNode(Transform);
        }
    }

    public Transform ChildNode
    {
        get
        {
            if (childNode == null)
            {
                GameObject node = new GameObject("childs");
                childNode = node.transform;
                childNode.SetParent(Transform, false);

                // When the view already has children, the node moves under the first child,
                // keeping its world pose, so attached children follow that child.
                if (Transform.childCount > 0)
                {
                    childNode.SetParent(Transform.GetChild(0), true);
                }
            }

            return childNode;
        }
    }

    public IEntityView[] ViewInterfaces
    {
        // Cached on first access and includes inactive objects and this component itself; views
        // added later are not picked up.
        get { return viewInterfaces ?? (viewInterfaces = GetComponentsInChildren<IEntityView>(true)); }
    }

    protected virtual void Awake()
    {
        Transform = gameObject.transform;
    }

    // Use this for initialization
    protected virtual void Start()
    {
    }

    public virtual void Init(EntityBase _base, EntityData _data)
    {
    }

    // Показать фундамент объекта
    public void ShowFoundation()
    {
        if (foundationMode)
        {
            return;
        }

        foundationMode = true;

        // Выкл. настоящие части
        ComponentMapObjectData mapObjectData = Entity.GetData<ComponentMapObjectData>();
        ComponentMapObjectSettings mapSettings = mapObjectData.Settings;
        // foundationMode is already true here, so a zero-size object stays in foundation mode
        // without hiding parts or spawning tiles.
        if (mapSettings.Size == Vector3.zero)
        {
            return;
        }

        for (int i = 0; i < Transform.childCount; i++)
        {
            GameObject childGameObject = Transform.GetChild(i).gameObject;

            // Already inactive children are skipped so HideFoundation reactivates only what this
            // call turned off; the bubble node stays visible to carry the icon.
            if (!childGameObject.activeSelf || childGameObject == BubbleNode.gameObject)
            {
                continue;
            }

            visibleParts.Add(childGameObject);
            childGameObject.SetActive(false);
        }

        // Добавить спрайт
        editModeBubble = Bubbles.ShowIcon(BubbleNode, mapSettings.EditModeIcon ?? Icons.coinIcon.GetSprite(), null);

        // Фундамент on/off
        List<GraphNode> nodesForBuild = mapObjectData.mapObject.Nodes;

        foreach (GraphNode node in nodesForBuild)
        {
            GameObject tile = Instantiate(mapSettings.Foundation);
            Transform tileTransform = tile.transform;
            // Reparenting with world position kept recomputes local scale, so the prefab's local
            // scale is saved and restored.
            Vector3 scale = tileTransform.localScale;
            tileTransform.position = (Vector3) node.position;
            tileTransform.SetParent(Transform, true);
            tileTransform.localScale = scale;
            foundationTiles.Add(tile);
        }
    }

    // Убрать фундамент объекта
    public void HideFoundation()
    {
        if (!foundationMode)
        {
            return;
        }

        foundationMode = false;

        Bubbles.Hide(editModeBubble);
        foreach (GameObject visiblePart in visibleParts)
        {
            // Parts destroyed while hidden are skipped.
            if (visiblePart != null)
            {
                visiblePart.SetActive(true);
            }
        }

        foreach (GameObject foundationTile in foundationTiles)
        {
            Destroy(foundationTile);
        }

        foundationTiles.Clear();
        visibleParts.Clear();
    }
}
