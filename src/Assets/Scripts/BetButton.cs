/*
 * Wraps a button so that its interactable state, sprite and text color change together.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BetButton : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Image image;
    [SerializeField] private JButton button;
    [SerializeField] private Sprite enabledSprite;
    [SerializeField] private Sprite disabledSprite;
    [SerializeField] private Color disabledTextColor;

    public void SetAction(UnityAction action)
    {
        button.SetAction(action);
    }
    
    /// <summary>
    /// Disabling applies the disabled sprite and text color; enabling restores the enabled sprite
    /// and always sets white text.
    /// </summary>
    public void SetInteractable(bool interactable)
    {
        button.Interactable = interactable;
        image.sprite = interactable ? enabledSprite : disabledSprite;
        text.color = interactable ? Color.white : disabledTextColor;
    }
}
