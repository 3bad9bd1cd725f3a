// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI, not available here): colour and material, and a mesh that is rebuilt once a frame when dirty (OnPopulateMesh, then each IMeshModifier on the object, which checks itself whether it is active). Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static readonly List<Graphic> s_Dirty = new List<Graphic>();
		static readonly VertexHelper s_VertexHelper = new VertexHelper();

		static Graphic() { Engine.AddUpdater(RebuildDirty, s_Dirty.Clear); }

		Color m_Color = Color.white;
		[NonSerialized] bool m_VertsDirty;

		public virtual Color color { get { return m_Color; } set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetVerticesDirty()
		{
			if (m_VertsDirty) return;
			m_VertsDirty = true;
			s_Dirty.Add(this);
		}

		public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

		protected override void OnEnable() { SetVerticesDirty(); }

		protected override void OnRectTransformDimensionsChange() { SetVerticesDirty(); }

		// Unity's default mesh: one quad over the rect in the graphic's colour.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		// Builds the mesh (Unity does it before the canvas renders) and lets the mesh effects change it.
		void Rebuild()
		{
			m_VertsDirty = false;
			s_VertexHelper.Clear();
			OnPopulateMesh(s_VertexHelper);
			foreach (IMeshModifier m in GetComponents<IMeshModifier>()) m.ModifyMesh(s_VertexHelper);
		}

		static void RebuildDirty()
		{
			if (s_Dirty.Count == 0) return;
			Graphic[] dirty = s_Dirty.ToArray();
			s_Dirty.Clear();
			foreach (Graphic g in dirty)
			{
				if (!g || !g.m_VertsDirty) continue;
				if (g.IsActive()) Engine.Guard(g.Rebuild);
				else g.m_VertsDirty = false;
			}
		}
	}

	public abstract class MaskableGraphic : Graphic { }
}
