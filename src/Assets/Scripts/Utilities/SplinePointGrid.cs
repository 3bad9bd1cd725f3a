/*
 * Lays out a 10 by 10 grid of positions over this RectTransform and places spline nodes on the
 * grid cells named by a list of path indices. GetSplinePoints stores the node prefab, then
 * creates, moves and links one node per path entry, reusing earlier nodes and trimming extras from
 * the list. In the editor, OnValidate repeats this once a prefab has been set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Utilities
{
	public class SplinePointGrid : MonoBehaviour
	{
		private const int ROWS = 10;
		private const int COLUMNS = 10;

		[SerializeField]
		private Vector2[] points = null;
		[SerializeField]
		private List<int> pathIndices = new List<int>();
		[SerializeField]
		private MultiPrefabInstantiator splinePointInstantiator = null;

		private GameObject pathNodePrefab = null;
		private List<CatMullRom> splinePoints = new List<CatMullRom>();

		public Vector2[] GridPoints
		{
			get { return points; }
		}

		public void SetPath(List<int> pathIndices)
		{
			this.pathIndices = pathIndices;
		}

		public List<CatMullRom> GetSplinePoints(GameObject nodePrefab)
		{
			pathNodePrefab = nodePrefab;
			UpdateSplinePoints();
			return splinePoints;
		}

		private void InitializePoints()
		{
			RectTransform rt = transform as RectTransform;
			Rect r = rt.rect;
			points = new Vector2[ROWS * COLUMNS];
			float fraction = COLUMNS - 1;
			for (int i = 0; i < points.Length; i++)
			{
				// x steps with the column and y with the row, each running from the min edge to
				// the max edge; index 23 is column 3, row 2, so it sits 3/9 across and 2/9 up.
				points[i] = new Vector2(
					Mathf.Lerp(r.xMin, r.xMax, (float)(i % COLUMNS) / fraction),
					Mathf.Lerp(r.yMin, r.yMax, (float)(i / ROWS) / fraction));
			}
		}

		private void UpdateSplinePoints()
		{
			// Rebuilds the grid when it is absent or was serialized with another size.
			if (points == null || points.Length != (ROWS * COLUMNS))
			{
				InitializePoints();
			}

			while (splinePoints.Count > pathIndices.Count)
			{
				splinePoints.RemoveAt(pathIndices.Count);
			}

			// Without an instantiator the list is trimmed, but no node is placed or linked.
			if (splinePointInstantiator == null)
			{
				return;
			}

			CatMullRom prevPoint = null;
			for (int i = 0; i < pathIndices.Count; i++)
			{
				if (splinePoints.Count <= i)
				{
					splinePoints.Add(splinePointInstantiator.InstantiateOneOfMany<CatMullRom>(pathNodePrefab));
				}

				CatMullRom curSplinePoint = splinePoints[i];
				curSplinePoint.transform.SetAsFirstSibling();
				// An out-of-range index clamps to the first or last grid point, 0 or 99.
				curSplinePoint.rectTransform.localPosition = points[Mathf.Clamp(pathIndices[i], 0, points.Length - 1)];

				if (prevPoint != null)
				{
					// Each node links to the one after it, so the last node gets no SetNext call.
					prevPoint.SetNext(curSplinePoint);
				}
				prevPoint = curSplinePoint;
			}
		}

		// In the editor
		private void OnValidate()
		{
			if (pathNodePrefab)
			{
				UpdateSplinePoints();
			}
		}
	}
}
