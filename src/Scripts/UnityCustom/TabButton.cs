/*
 * A tab button that forwards its click action and switches between a normal and a selected look.
 * Selection changes the image sprite and shows or hides every selected-only decoration together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace View
{
    public class TabButton : MonoBehaviour
    {
        [SerializeField] private JButton button;
        [SerializeField] private Image buttonImage;

        [SerializeField] private Sprite normalSprite;
        [SerializeField] private Sprite selectedSprite;

        [SerializeField] private List<GameObject> selectedDecorations;

        public void SetAction(UnityEngine.Events.UnityAction action)
        {
            button.SetAction(action);
        }

        public void SetSelected(bool selected)
        {
            buttonImage.sprite = selected ? selectedSprite : normalSprite;

            // A null or empty decoration list is allowed, and then only the sprite changes.
            if (selectedDecorations != null && selectedDecorations.Count > 0)
            {
                selectedDecorations.ForEach(decoration => decoration.SetActive(selected));
            }
        }
    }
}
