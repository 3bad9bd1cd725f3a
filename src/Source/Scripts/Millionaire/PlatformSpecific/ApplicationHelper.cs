/*
 * Exits the running application through Unity's Application.Quit.
 */
using UnityEngine;

public static class ApplicationHelper
{
	public static void Quit()
	{
		Application.Quit();
	}
}
