/*
 * On Start, spawns a tooltip through the instantiator, fills it with the translated text for the
 * configured key and makes the button show it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipInfoButton : MonoBehaviour
{
    [SerializeField] private Utilities.PrefabInstantiator tooltipInstantiator;
    [SerializeField] private JButton button;
    [SerializeField] private string tooltipTranslationKey;

    private Tooltip tooltip;

    private void Initialize()
    {
        tooltip = tooltipInstantiator.Instantiate<Tooltip>();
        tooltip.SetText(TranslationStore.Get(tooltipTranslationKey));
        button.SetAction(tooltip.Show);
    }

    private void Start()
    {
        Initialize();
    }
}
