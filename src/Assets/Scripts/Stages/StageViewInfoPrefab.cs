/*
 * Base stage info view; overrides of Initialize call it to record Stage.
 */
using UnityEngine;
using Model;

public class StageViewInfoPrefab : MonoBehaviour
{
	public Stage Stage { get; private set; }

	public virtual void Initialize(Stage stage)
	{
		Stage = stage;
	}
}
