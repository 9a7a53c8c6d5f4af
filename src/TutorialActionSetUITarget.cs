/*
 * Keeps interface targets as slash-separated paths, a scene name followed by object names from
 * root to leaf. They are resolved to GameObjects on the first read of Data, and the result is
 * cached. The cache is dropped when the active scene changes or the component is disabled, so the
 * next read resolves the paths again. Assigning Data rewrites the stored paths from the objects,
 * and Begin copies the resolved objects into the owner's UI targets.
 */
using System.Collections.Generic;
using Mimenia.SDK.Tutorial;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Устанавливает цели для стрелочек
/// </summary>
[ExecuteInEditMode]
public class TutorialActionSetUITarget : TutorialAction
{
    public const string Name = "Targets/UISelect";

    public const string Description = "Указывает элемент интерфейса в качетсве цели.";

    [SerializeField] private string[] objectPath = new string[1];

    private bool isInitialized;

    private List<GameObject> data = new List<GameObject>();

    public List<GameObject> Data
    {
        get
        {
            if (!isInitialized)
            {
                data.Clear();

                foreach (string path in objectPath)
                    data.Add(FindObjectAtPath(path));

                isInitialized = true;
            }

            return data;
        }

        set
        {
            data = value;
            objectPath = new string[data.Count];
            // A null object stores an empty path, keeping the path array aligned with the list.
            for (int i = data.Count - 1; i >= 0; i--)
                objectPath[i] = (data[i] != null ? GetPath(data[i].transform) : string.Empty);
        }
    }


    /// <summary>
    /// Reassigns the cached list through the setter so the stored paths match its current objects.
    /// </summary>
    public void UpdateSerialization()
    {
        Data = data;
    }

    private static string GetPath(Transform _current)
    {
        // Example: Button under Panel under root Canvas in scene Main yields
        // Main/Canvas/Panel/Button.
        if (_current.parent == null)
            return _current.gameObject.scene.name + "/" + _current.name;
        else
            return GetPath(_current.parent) + "/" + _current.name;
    }

    private static GameObject FindObjectAtPath(string _path)
    {
        if (_path == null)
            return null;

        string[] pathParts = _path.Split('/');
        if (pathParts.Length == 0)
            return null;

        Scene scene = SceneManager.GetSceneByName(pathParts[0]);
        // If the first part names a loaded scene, only that scene is searched, starting after the
        // scene part. Otherwise every loaded scene is tried from the last one, matching the whole
        // path from its roots.
        if (scene.isLoaded)
            return GetObjectAtPath(scene.GetRootGameObjects(), pathParts, 1);

        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
        {
            Scene sc = SceneManager.GetSceneAt(i);
            if (!sc.isLoaded)
                continue;

            GameObject g = GetObjectAtPath(sc.GetRootGameObjects(), pathParts, 0);
            if (g != null)
                return g;
        }

        return null;
    }

    private static GameObject GetObjectAtPath(GameObject[] _objectList, string[] _pathParts, int _depth)
    {
        string searchFor = _pathParts[_depth];
        bool isLast = _depth >= _pathParts.Length - 1;
        for (int i = 0; i < _objectList.Length; i++)
        {
            GameObject o = _objectList[i];
            // Only the first object with a matching name is descended into; if that branch fails,
            // siblings with the same name are not tried.
            if (o.name != searchFor)
                continue;

            if (isLast)
                return o;

            Transform tr = o.transform;
            GameObject[] children = new GameObject[tr.childCount];
            for (int j = tr.childCount - 1; j >= 0; j--)
                children[j] = tr.GetChild(j).gameObject;

            return GetObjectAtPath(children, _pathParts, _depth + 1);
        }

        return null;
    }


    protected override void Begin()
    {
        Owner.UITargets.Clear();
        Owner.UITargets.AddRange(Data);

        GameCamera.UpdateRestrictions();
        Complete();
    }

    private void OnEnable()
    {
        SceneManager.activeSceneChanged += ClearData;
    }

    private void ClearData(Scene _previous, Scene _scene)
    {
        data.Clear();
        isInitialized = false;
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= ClearData;
        data.Clear();
        isInitialized = false;
    }
}
