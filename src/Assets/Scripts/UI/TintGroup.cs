using UnityEngine;
using UnityEngine.UI;

// Tints every graphic under it (greyed out while locked or sold out) and gives them their own colours back.
public class TintGroup : MonoBehaviour
{
	[SerializeField] private Color tintColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private Graphic[] graphics;
	private Color[] ownColors;

	public void Tint()
	{
		if (graphics == null)
		{
			graphics = GetComponentsInChildren<Graphic>(true);
			ownColors = new Color[graphics.Length];
			for (int i = 0; i < graphics.Length; i++)
			{
				ownColors[i] = graphics[i].color;
			}
		}

		for (int i = 0; i < graphics.Length; i++)
		{
			graphics[i].color = ownColors[i] * tintColor;
		}
	}

	public void SetTintColorAndApply(Color color)
	{
		tintColor = color;
		Tint();
	}

	public void UnTint()
	{
		if (graphics == null)
		{
			return;
		}

		for (int i = 0; i < graphics.Length; i++)
		{
			if (graphics[i] != null)
			{
				graphics[i].color = ownColors[i];
			}
		}
		graphics = null;
	}
}
