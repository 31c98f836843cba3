/*
 * Brush pairs a texture with a brush type. PaintHelper and PaintIconMapping only hold
 * inspector-assigned references to spray-label splines, icon spline groups, the spray-can group
 * and a default brush object.
 */
using UnityEngine;

[System.Serializable]
public class Brush {
	public Texture2D texture;
	public BrushType brushType;

	public Brush(Texture2D texture, BrushType brushType) {
		this.texture = texture;
		this.brushType = brushType;
	}
}

public class PaintHelper : MonoBehaviour {
	
	public RageSpline[] sprayLabels;
	
	public PaintIconMapping[] iconRageSplineMapping;

    public Transform sprayCansGroup;
    
    public GameObject defaultBrush;
}

[System.Serializable]
public class PaintIconMapping {
	public RageSpline[] iconRageSplines;
}
