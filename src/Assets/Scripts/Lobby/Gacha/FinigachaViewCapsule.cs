/*
 * Shows one gacha capsule: the item icon, with its amount as text when more than one, a tooltip
 * naming the item, and a background and tint chosen by whether the capsule is rare and claimed.
 * Initialize must run first, since it sets the rare flag and creates the tooltip.
 * AnimateBecomingClaimed then shows the checkmark at once and hands the animation to
 * FinigachaViewCapsuleAnimator. The claimed background and tint are applied only when that
 * animator reports completion.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Model;

public class FinigachaViewCapsule : MonoBehaviour
{
    [SerializeField] private Utilities.PrefabInstantiator tooltipContainer;
    [SerializeField] private JButton button;
    [SerializeField] private GameObject checkmark;
    [SerializeField] private FinigachaViewCapsuleAnimator animator;

    [Header("Backgrounds:")]
    [SerializeField] private GameObject disabledBackground;
    [SerializeField] private GameObject disabledRareBackground;
    [SerializeField] private GameObject defaultBackground;
    [SerializeField] private GameObject rareBackground;

    [Header("ItemDisplay:")]
    [SerializeField] private Utilities.PrefabInstantiator itemIconContainerNoQuantity;
    [SerializeField] private Utilities.PrefabInstantiator itemIconContainerWithQuantity;
    [SerializeField] private TintGroup itemDisplayTintGroup;
    [SerializeField] private Text itemQuantityText;

    private Tooltip tooltip;
    /// <summary>
    /// Set from the view data's highlight flag and read by SetBackground, so it has to be assigned
    /// before the claimed state is applied.
    /// </summary>
    private bool rare;

    public string CapsuleReference { get; private set; }

    public void Initialize(FinigachaCapsuleViewData viewData)
    {
        CapsuleReference = viewData.CapsuleReference;
        rare = viewData.Highlighted;

        SetUpItemDisplay(viewData.Item);
        SetUpTooltip(viewData.Item);

        SetClaimedStateAndBackground(viewData.Claimed);
    }

    public void AnimateBecomingClaimed(UnityAction onComplete)
    {
        checkmark.SetActive(true);
        // The claimed background and tint are applied inside this callback, and onComplete runs
        // after them so the caller sees the final look.
        animator.BecomeClaimed(() =>
        {
            SetClaimedStateAndBackground(true);
            onComplete.Invoke();
        });
    }

    private void SetUpItemDisplay(ItemAmountWithData item)
    {
        itemIconContainerNoQuantity.gameObject.SetActive(false);
        itemIconContainerWithQuantity.gameObject.SetActive(false);
        itemQuantityText.gameObject.SetActive(false);

        // An amount of 5 picks the container with quantity and shows 5 as formatted text; an
        // amount of 1 or less uses the plain container and keeps the text hidden.
        var iconContainer = item.Amount > 1 ? itemIconContainerWithQuantity : itemIconContainerNoQuantity;

        if (item.Amount > 1)
        {
            itemIconContainerWithQuantity.gameObject.SetActive(true);

            itemQuantityText.gameObject.SetActive(true);
            itemQuantityText.text = TextFormatter.Cash(item.Amount);
        } else
        {
            itemIconContainerNoQuantity.gameObject.SetActive(true);
        }

        ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(iconContainer), new ItemIconHelper.IconDescriptor(item, false, null), null);
    }

    private void SetUpTooltip(ItemAmountWithData item)
    {
        tooltip = tooltipContainer.Instantiate<Tooltip>();
        tooltip.SetText(item.Item.Name);
        // Each tap on the capsule shows the tooltip created above.
        button.SetAction(tooltip.Show);
    }

    private void SetClaimedStateAndBackground(bool claimed)
    {
        SetUpClaimedDecoration(claimed);
        SetBackground(claimed);
    }

    /// <summary>
    /// Exactly one of the four backgrounds ends up active: rare and claimed gives the disabled rare
    /// one, rare and unclaimed the rare one, otherwise the disabled or default one by claim state.
    /// </summary>
    private void SetBackground(bool claimed)
    {
        disabledBackground.SetActive(false);
        disabledRareBackground.SetActive(false);
        defaultBackground.SetActive(false);
        rareBackground.SetActive(false);

        if (rare)
        {
            if (claimed)
            {
                disabledRareBackground.SetActive(true);
            } else
            {
                rareBackground.SetActive(true);
            }
        } else if (claimed)
        {
            disabledBackground.SetActive(true);
        } else
        {
            defaultBackground.SetActive(true);
        }
    }

    private void SetUpClaimedDecoration(bool claimed)
    {
        checkmark.SetActive(claimed);
        if (claimed)
        {
            itemDisplayTintGroup.Tint();
        } else
        {
            itemDisplayTintGroup.UnTint();
        }
    }
}
