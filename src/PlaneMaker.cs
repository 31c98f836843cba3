/*
 * Builds a flat, collidable quad at runtime and returns it as a new GameObject. Both static
 * methods build the same four-vertex, two-triangle mesh in the local XY plane, attach it through a
 * MeshFilter, then position and rotate the object and add a MeshCollider. They differ only in
 * material: one makes a tinted material from a shader name, the other loads one from Resources.
 */
using UnityEngine;

public class PlaneMaker : MonoBehaviour
{
    public static GameObject CreatePlane(string name, Color color, Vector3 position, Vector3 rotation, Vector2 size, string shader)
    {
        Mesh mesh = new Mesh();
        mesh.name = "Scripted_Plane_Mesh";
        // Each half-extent is size plus 0.5, so the quad spans 2*size+1 per axis; size (1,2) gives
        // corners at x ±1.5 and y ±2.5, a 3 by 5 quad.
        mesh.vertices = new[] { 
            new Vector3(-size.x - .5f, -size.y - .5f, 0f),
            new Vector3(-size.x - .5f, +size.y + .5f, 0f),
            new Vector3(+size.x + .5f, +size.y + .5f, 0f),
            new Vector3(+size.x + .5f, -size.y - .5f, 0f),
            
        };
        mesh.uv = new[] {
            new Vector2(0f,0f),
            new Vector2(0f,1f),
            new Vector2(1f,1f),
            new Vector2(1f,0f)
        };

        // Clockwise as seen from local -Z, so that side is the front face Unity renders.
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        var go = new GameObject("GeneratedPlane", typeof(MeshRenderer), typeof(MeshFilter));
        MeshFilter mf = go.GetComponent<MeshFilter>();
        mf.mesh = mesh;
        go.renderer.material = new Material(Shader.Find(shader));
        go.renderer.material.color = color;
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(rotation);
        // Added after the mesh is assigned so the collider takes its shape from the MeshFilter.
        go.AddComponent<MeshCollider>();
        
        go.name = name;
        return go;
    }

    public static GameObject CreatePaintPlane(string name, Color color, Vector3 position, Vector3 rotation, Vector2 size, string shader)
    {
        Mesh mesh = new Mesh();
        mesh.name = "Scripted_Plane_Mesh";
        mesh.vertices = new[] { 
            new Vector3(-size.x - .5f, -size.y - .5f, 0f),
            new Vector3(-size.x - .5f, +size.y + .5f, 0f),
            new Vector3(+size.x + .5f, +size.y + .5f, 0f),
            new Vector3(+size.x + .5f, -size.y - .5f, 0f),
            
        };
        mesh.uv = new[] {
            new Vector2(0f,0f),
            new Vector2(0f,1f),
            new Vector2(1f,1f),
            new Vector2(1f,0f)
        };

        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        var go = new GameObject("GeneratedPlane", typeof(MeshRenderer), typeof(MeshFilter));
        MeshFilter mf = go.GetComponent<MeshFilter>();
        mf.mesh = mesh;
        // Loaded by resource path; the result is null if nothing there is a Material.
        go.renderer.material = Resources.Load("Paint/Material/PaintOnMe") as Material;
        go.transform.position = position;
        go.transform.rotation = Quaternion.Euler(rotation);
        go.AddComponent<MeshCollider>();

        go.name = name;
        return go;
    }

    
}
