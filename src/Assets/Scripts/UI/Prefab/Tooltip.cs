/*
 * A popup text that Show activates and that is scheduled to hide after DURATION seconds. The
 * showing flag ignores repeat Show calls while it is visible, and OnDisable resets the flag when
 * the object is switched off elsewhere.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour
{
    public const float DURATION = 3f;

    [SerializeField] private Text tooltipText;

    private bool showing = false;

    public void SetText(string text)
    {
        tooltipText.text = text;
    }

    public void Show()
    {
        if (showing)
        {
            return;
        }

        showing = true;
        
        gameObject.SetActive(true);
        this.Schedule(DURATION, Hide);
    }

    public void Hide()
    {
        showing = false;

        gameObject.SetActive(false);
    }

    void OnDisable()
    {
        Hide();
    }
}
