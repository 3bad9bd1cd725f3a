/*
 * Info modal that only dismisses with the supplied callback.
 */
using UnityEngine;
using UnityEngine.Events;

public class ExpertInfoModal : GenericModal
{
	public void Initialize(UnityAction closeAction)
	{
		SetCloseAndBackButtonAction(()=>Dismiss(closeAction));
	}
}
