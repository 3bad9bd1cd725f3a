/*
 * Skews UI geometry. It first finds the mesh's x and y bounds, then scales each vertex's x by a
 * factor taken from its y position, and its y by a factor taken from its x position.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerspectiveDistortEffect : BaseMeshEffect {

  [SerializeField] private float topDistortFactor;
  [SerializeField] private float bottomDistortFactor;
  [SerializeField] private float rightDistortFactor;
  [SerializeField] private float leftDistortFactor;

  public override void ModifyMesh(VertexHelper vh) {
    if (!IsActive() || vh.currentVertCount == 0) {
      return;
    }

    var min = float.MaxValue;
    var max = float.MinValue;
    var minX = float.MaxValue;
    var maxX = float.MinValue;

    var vertex = new UIVertex();
    for (int i = 0; i < vh.currentVertCount; i++) {
      vh.PopulateUIVertex(ref vertex, i);

      min = Mathf.Min(min, vertex.position.y);
      max = Mathf.Max(max, vertex.position.y);

      minX = Mathf.Min(minX, vertex.position.x);
      maxX = Mathf.Max(maxX, vertex.position.x);
    }

    for (int i = 0; i < vh.currentVertCount; i++) {
      vh.PopulateUIVertex(ref vertex, i);

      // With max 100, min -100, bottomDistortFactor 0.2 and topDistortFactor 0: a vertex at y 0
      // gets 1 - 1*0.2 = 0.8, one at y 100 keeps 1, and one at y -100 gets 1 - 2*0.2 = 0.6.
      float xFactorY = 1f - (SafeDivide(max - vertex.position.y, max) * bottomDistortFactor) - (SafeDivide(min - vertex.position.y, min) * topDistortFactor);
      float xFactorX = 1f - (SafeDivide(maxX - vertex.position.x, maxX) * rightDistortFactor) - (SafeDivide(minX - vertex.position.x, minX) * leftDistortFactor);

      vertex.position.Set(vertex.position.x * xFactorY, vertex.position.y * xFactorX, vertex.position.z);

      vh.SetUIVertex(vertex, i);
    }
  }

  private static float SafeDivide(float numerator, float denominator) {
    // A zero bound, such as a mesh whose maximum y is 0, makes that term 0 instead of dividing by
    // zero.
    return denominator == 0f ? 0f : numerator / denominator;
  }
}
