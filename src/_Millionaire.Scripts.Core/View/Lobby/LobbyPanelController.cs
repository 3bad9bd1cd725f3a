/*
 * Lobby tab controller: Initialize creates the panels and selects the initial one, and the lookup
 * methods find a panel by component type, name or index.
 */
using System;
using UnityEngine;

public class LobbyPanelController : NavigationPanelController<LobbyNavigationPanel>
{
    public void Initialize()
    {
        CreatePanels();
        SelectPanel(InitialPanelIndex);
    }

    /// <summary>
    /// Returns the component from the first panel whose GameObject has a T, or T's default value
    /// when none has one.
    /// </summary>
    public T GetPanel<T>()
    {
        for (int i = 0; i < Panels.Count; i++)
        {
            T component = Panels[i].gameObject.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }

        return default(T);
    }

    public void SelectLobbyPanel(string panelName)
    {
        SelectPanel(Panels.IndexOf(Panels.Find(panel => (panel.PanelName == panelName))));
    }

    public void SelectLobbyPanel(int panelIndex)
    {
        SelectPanel(panelIndex);
    }

    /// <summary>
    /// Same search, but returns the navigation bar cell at the matching panel's index, or null when
    /// no panel matches.
    /// </summary>
    public NavigationBarCell GetNavigationBarCell<T>()
    {
        for (int i = 0; i < Panels.Count; i++)
        {
            T component = Panels[i].gameObject.GetComponent<T>();
            if (component != null)
            {
                return GetNavigationBarCell(i);
            }
        }

        return null;
    }
}
