// Stand-in for the plugin iTween's iTweenPath: a named list of path nodes that registers itself while enabled.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    // The paths that are enabled now, in the order they were enabled.
    private static readonly List<iTweenPath> live = new List<iTweenPath>();

    public string pathName = "";

    // The path's points in world space, in order (set by whoever builds the path object).
    internal List<Vector3> nodes = new List<Vector3>();

    internal iTweenPath()
    {
    }

    // The nodes of the live path with that name (case-insensitive; the name is read at the time of
    // the call), or null when there is none.
    public static Vector3[] GetPath(string requestedName)
    {
        live.RemoveAll(p => p == null);
        for (int i = live.Count - 1; i >= 0; i--)
        {
            if (string.Equals(live[i].pathName ?? "", requestedName ?? "", StringComparison.OrdinalIgnoreCase))
            {
                return live[i].nodes.ToArray();
            }
        }
        Debug.Log("iTweenPath: no path named \"" + requestedName + "\" exists");
        return null;
    }

    private void OnEnable()
    {
        if (!live.Contains(this))
        {
            live.Add(this);
        }
    }

    private void OnDisable()
    {
        live.Remove(this);
    }

    private void OnDestroy()
    {
        live.Remove(this);
    }
}
