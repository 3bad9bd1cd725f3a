/*
 * Gathers JButton references, from either constructor or later Register calls, so every registered
 * button's actions can be cleared with one RemoveActions call. A button added twice is kept twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonRegistry
{
	private readonly List<JButton> buttons = new List<JButton> ();

	public ButtonRegistry (params JButton[] buttons)
	{
		this.buttons.AddRange (buttons);
	}

	public ButtonRegistry (JButton button, JButton[] moreButtons)
	{
		buttons.Add (button);
		buttons.AddRange (moreButtons);
	}

	public void Register (params JButton[] buttons)
	{
		foreach (JButton button in buttons) {
			this.buttons.Add (button);
		}
	}

	public void RemoveActions ()
	{
		foreach (JButton button in buttons) {
			button.RemoveActions ();
		}
	}
}
