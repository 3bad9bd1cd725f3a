/*
 * Builds the cosmetic panels, selects the initial one, and finds or selects panels by slot or by
 * index.
 */
using Model;

public class CosmeticItemsPanelController : NavigationPanelController<CosmeticItemsPanel>
{
    public void Initialize()
    {
        CreatePanels();
        SelectPanel(InitialPanelIndex);
    }

    public CosmeticItemsPanel GetPanelByItemType(EquippableItem.Slots type)
    {
        // Returns the first panel whose name maps to the slot, or null if none does; Hat is found
        // through the panel named Accessory.
        for (int i = 0; i < Panels.Count; i++)
        {
            var itemPanel = Panels[i].gameObject.GetComponent<CosmeticItemsPanel>();
            if (itemPanel != null && itemPanel.GetSlotType() == type)
            {
                return itemPanel;
            }
        }
        return null;
    }

    public void SelectItemsPanel(int panelIndex)
    {
        SelectPanel(panelIndex);
    }
}
