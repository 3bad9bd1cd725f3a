// Stand-in for UnityEngine.UI.VertexHelper (Unity UI, not available here): the vertex (UIVertex) and index lists a Graphic fills in OnPopulateMesh and mesh effects rewrite.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public int currentVertCount { get { return m_Verts.Count; } }

		public void Clear()
		{
			m_Verts.Clear();
			m_Indices.Clear();
		}

		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position;
			v.color = color;
			v.uv0 = uv0;
			m_Verts.Add(v);
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		// The mesh as a flat list of triangle corners (three vertices per triangle).
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Verts[i]);
		}

		// Adds a flat list of triangle corners (callers Clear first to replace the mesh).
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			for (int i = 0; i < verts.Count; i++)
			{
				m_Verts.Add(verts[i]);
				m_Indices.Add(m_Verts.Count - 1);
			}
		}
	}
}
