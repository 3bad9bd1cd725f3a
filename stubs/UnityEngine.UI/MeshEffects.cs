// Stand-in for UnityEngine.UI's mesh effects (Unity UI, not available here): IMeshModifier, BaseMeshEffect and Shadow, which change a Graphic's mesh when it is rebuilt.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface IMeshModifier
	{
		void ModifyMesh(VertexHelper verts);
	}

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		protected Graphic graphic { get { return GetComponent<Graphic>(); } }

		protected override void OnEnable() { if (graphic != null) graphic.SetVerticesDirty(); }
		protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); }

		public abstract void ModifyMesh(VertexHelper vh);
	}

	// Adds a copy of the mesh, moved by effectDistance and tinted effectColor (times the graphic's alpha), under the original.
	public class Shadow : BaseMeshEffect
	{
		Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		Vector2 m_EffectDistance = new Vector2(1f, -1f);

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; if (graphic != null) graphic.SetVerticesDirty(); }
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive()) return;
			List<UIVertex> verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);
			List<UIVertex> output = new List<UIVertex>(verts.Count * 2);
			foreach (UIVertex v in verts)
			{
				UIVertex s = v;
				s.position += (Vector3)m_EffectDistance;
				Color32 c = m_EffectColor;
				c.a = (byte)(c.a * v.color.a / 255);
				s.color = c;
				output.Add(s);
			}
			output.AddRange(verts);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}
}
