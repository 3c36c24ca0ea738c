/*
 * Deduplicates asynchronous asset loads by path. The first Add for a path starts a load and queues
 * its callback, later Adds before completion join that queue, and Adds after completion run their
 * callback immediately. Completed paths are remembered until UnloadAll releases them as one group,
 * which also happens on destroy.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

public class ResourceHandler : MonoBehaviour
{
    private Dictionary<string, List<Action>> _onLoad;
    private HashSet<string> _loaded;

    public ResourceHandler()
    {
        _loaded = new HashSet<string>();
        _onLoad = new Dictionary<string, List<Action>>();
    }

    public void Add(string path, Action action)
    {
        if (_loaded.Contains(path))
        {
            action();
            return;
        }

        if (_onLoad.ContainsKey(path))
        {
            _onLoad[path].Add(action);
            return;
        }

        _onLoad[path] = new List<Action>();
        _onLoad[path].Add(action);
        StartCoroutine(Toolbox.ResourcesManager.LoadAssetAsync(path, () =>
        {
            // Callbacks run in the order they were added, and the list is removed only afterwards.
            // An Add for this path made inside a callback therefore joins the list, and because
            // Count is re-read it still runs in this loop.
            for (var i = 0; i < _onLoad[path].Count; i++)
            {
                _onLoad[path][i]();
            }

            _onLoad.Remove(path);
            _loaded.Add(path);
        }));
    }

    public void UnloadAll()
    {
        // Only finished loads are released here. Paths that are still loading sit in _onLoad and
        // are not part of this group.
        Toolbox.ResourcesManager.RemoveAssetGroup(new List<string>(_loaded));
        _loaded.Clear();
    }

    public void OnDestroy()
    {
        UnloadAll();
    }
}
