using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When attached to a gameobject with a RectTransform,
/// this will provide some optimization by turning on/off
/// the child gameobject(s) when outside the clip rect.
///
/// This optimization does not work when the graphics are skinned.
/// Skinning requires geometry l.o.l.
/// </summary>
public class CullOptimizer : MonoBehaviour, UnityEngine.UI.IClippable
{
    [SerializeField] private GameObject content;

    private bool visible;
    private bool stateChanged;

    private RectTransform rTransform;
    private Canvas canvas;
    private RectMask2D parentRectMask;

    private readonly Vector3[] corners = new Vector3[4];

    #region IClippable Implementation
    RectTransform IClippable.rectTransform
    {
        get { return rTransform; }
    }

    GameObject IClippable.gameObject
    {
        get { return gameObject; }
    }

    void IClippable.RecalculateClipping()
    {
        UpdateClipParent();
    }

    void IClippable.Cull(Rect clipRect, bool validRect)
    {
        // "cull" is true when the object should be shown. An invalid clip rect hides it, and
        // allowInverse accepts rects with negative size.
        var cull = validRect && clipRect.Overlaps(GetCanvasRect(), true);

        // Only records the change. content.SetActive is deferred to Update, outside the clipping
        // callback.
        if (visible == cull) return;

        visible = cull;
        stateChanged = true;
    }

    void IClippable.SetClipRect(Rect value, bool validRect)
    {
        // does nothing, just satisfying the interface
    }

    Rect GetCanvasRect()
    {
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
        // are opposite and span the rect.
        rTransform.GetWorldCorners(corners);

        // Converted into the canvas's local space for comparison with the clip rect. Without a
        // parent canvas, world coordinates are used as they are.
        if (canvas)
        {
            for (int i = 0; i < 4; ++i)
                corners[i] = canvas.transform.InverseTransformPoint(corners[i]);
        }

        return new Rect(
            corners[0].x,
            corners[0].y,
            corners[2].x - corners[0].x,
            corners[2].y - corners[0].y
            );
    }
    #endregion

    #region Internal Functions
    /// <summary>
    /// Update to the latest <see cref="RectMask2D"/> in the hierarchy.
    /// </summary>
    private void UpdateClipParent()
    {
        // Inactive or disabled means no mask, which unregisters this object from its previous one.
        var newParent = (isActiveAndEnabled) ? MaskUtilities.GetRectMaskForClippable(this) : null;

        // If the new parent is different OR is now inactive
        if (parentRectMask != newParent && (parentRectMask != null))
            parentRectMask.RemoveClippable(this);

        // New parent can be null if it is inactive or there wasn't one.
        if (newParent)
        {
            newParent.AddClippable(this);
        }

        parentRectMask = newParent;
    }
    #endregion

    #region Unity Lifecycle
    void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
        rTransform = (RectTransform)transform;
    }

    void Start()
    {
        // Starts from content's authored state, so Cull only flags a change when visibility
        // actually differs.
        visible = content.activeSelf;
    }

    void Update()
    {
        if (stateChanged)
        {
            content.SetActive(visible);
            stateChanged = false;
        }
    }

    void OnEnable()
    {
        UpdateClipParent();
    }

    void OnDisable()
    {
        UpdateClipParent();
    }
    #endregion
}
