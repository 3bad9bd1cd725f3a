/*
 * Copies the size of a reference RectTransform onto this object's RectTransform along the axes
 * chosen by fitHeight and fitWidth. It runs through OnFrameEnd when enabled and whenever the
 * inspector validates, and does nothing without a reference.
 */
using UnityEngine;
using UnityEngine.Events;
using Utilities;
//using Utilities.Extensions;

public class SizeFitter : MonoBehaviour
{
    [SerializeField] private RectTransform referenceTransform;
    [SerializeField] private bool fitHeight;
    [SerializeField] private bool fitWidth;

    private void OnEnable()
    {
        this.OnFrameEnd(SetSize, 1);
    }
    
    private void SetSize()
    {
        if (referenceTransform)
        {
            var size = referenceTransform.GetDimensions();
            ((RectTransform) transform).FitDimensions(size, fitHeight, fitWidth);
        }
    }

    private void OnValidate()
    {
        SetSize();
    }
}
