/*
 * Base for hose drawing: Awake copies the segment array from the HoseHandle on the same object,
 * which calls DrawHose every LateUpdate and AnimateHose or StopAnimating around docking. The
 * defaults draw and animate nothing.
 */
using UnityEngine;

namespace ZENVEFEN
{
	public class HoseRenderer : MonoBehaviour
	{
	    protected Transform[] hoseSegments;

		protected float zDepth = -110;
		
		protected virtual void Awake()
		{
			hoseSegments = GetComponent<HoseHandle>().hoseSegments;
		}

		public virtual void AnimateHose()
		{
			
		}
	
		public virtual void StopAnimating()
		{
			
		}

		public virtual void DrawHose()
		{
			
		}
		
		protected Vector3[] GetHosePath()
		{
			// The end segments appear twice, so 3 segments give 5 points: s0, s0, s1, s2, s2, all
			// flattened to zDepth.
			Vector3[] _pathVertices = new Vector3[hoseSegments.Length + 2];
			_pathVertices[0] = new Vector3(hoseSegments[0].position.x, hoseSegments[0].position.y, zDepth);
			_pathVertices[_pathVertices.Length - 1] = new Vector3(hoseSegments[hoseSegments.Length - 1].position.x, hoseSegments[hoseSegments.Length - 1].position.y, zDepth);
			
			for(int i = 0; i < hoseSegments.Length; i++)
			{
				_pathVertices[i+1] = new Vector3(hoseSegments[i].position.x, hoseSegments[i].position.y, zDepth);
			}
			
			return _pathVertices;
		}
	}
}
