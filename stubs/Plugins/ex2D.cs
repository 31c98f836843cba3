// Stand-in for the plugin ex2D: sprites, atlases and sprite animations keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : ScriptableObject
{
    [Serializable]
    internal class Element
    {
        public string name = null;
    }

    // The atlas's sprites in order (a shipped atlas file lists them as "elements": [{"name": ...}]).
    internal Element[] elements = new Element[0];

    internal exAtlas()
    {
    }

    // The index of the first element with that name, or -1.
    public int GetIndexByName(string name)
    {
        if (elements == null)
        {
            return -1;
        }
        for (int i = 0; i < elements.Length; i++)
        {
            if (elements[i] != null && elements[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }
}

public class exSprite : MonoBehaviour
{
    private exAtlas atlasValue;
    internal int index = -1;
    internal bool useTextureOffset;
    private Color colorValue = Color.white;
    private Vector2 scaleValue = new Vector2(1f, 1f);
    // The last mesh UpdateMesh was given.
    internal Mesh updatedMesh;

    internal exSprite()
    {
    }

    public exAtlas atlas
    {
        get { return atlasValue; }
    }

    public Color color
    {
        get { return colorValue; }
        set { colorValue = value; }
    }

    public Vector2 scale
    {
        get { return scaleValue; }
        set { scaleValue = value; }
    }

    // The sprite's MeshFilter; the plugin requires one, so it is added when missing.
    public MeshFilter meshFilter
    {
        get
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
            {
                filter = gameObject.AddComponent<MeshFilter>();
            }
            return filter;
        }
    }

    public void SetSprite(exAtlas atlas, int index, bool useTextureOffset)
    {
        atlasValue = atlas;
        this.index = index;
        this.useTextureOffset = useTextureOffset;
    }

    public void UpdateMesh(Mesh mesh)
    {
        updatedMesh = mesh;
    }

    // Mirrors the sprite left-right (the sign of scale.x).
    public void HFlip()
    {
        scaleValue = new Vector2(-scaleValue.x, scaleValue.y);
    }

    // Mirrors the sprite top-bottom (the sign of scale.y).
    public void VFlip()
    {
        scaleValue = new Vector2(scaleValue.x, -scaleValue.y);
    }
}

public class exSpriteAnimClip : ScriptableObject
{
    internal exSpriteAnimClip()
    {
    }
}

public class exSpriteAnimation : MonoBehaviour
{
    public List<exSpriteAnimClip> animations = new List<exSpriteAnimClip>();

    // The clip playing now, or null.
    internal exSpriteAnimClip playing;

    internal exSpriteAnimation()
    {
    }

    // Plays the clip with that name; an unknown name plays nothing.
    public void Play(string name)
    {
        playing = null;
        foreach (exSpriteAnimClip clip in animations)
        {
            if (clip != null && clip.name == name)
            {
                playing = clip;
                break;
            }
        }
    }

    public void Stop()
    {
        playing = null;
    }
}
