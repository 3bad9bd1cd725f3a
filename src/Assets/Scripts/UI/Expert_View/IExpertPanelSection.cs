using UnityEngine;

namespace View {
    // A section of the experts tab (ExpertSection, LimitedExpertEventSection) that ExpertView refreshes and scrolls to.
    public interface IExpertPanelSection {
        void UpdateDisplay();
        void RefreshTimersOnExperts();
        RectTransform GetRectTransform();
    }
}
