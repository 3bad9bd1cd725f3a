/*
 * Offers sign-in buttons for two auth providers. When an auth update shows the Facebook provider
 * fully authenticated, it invokes the OnSignIn callback and then dismisses itself. It listens for
 * auth updates only between BeforeShow and BeforeHide.
 */
using UnityEngine;
using UnityEngine.Events;

public class ConnectModal : GenericModal
{
	[SerializeField]
	private JButton facebookButton;
	[SerializeField]
	private JButton nativeButton;

	private Data data;
	private UnityAction onClosedCallback;

	public struct Data
	{
		public UnityAction OnSignIn;

		public Data(UnityAction onSignIn = null)
		{
			OnSignIn = onSignIn;
		}
	}
	
	/// <summary>
	/// Stays visible when another modal opens over it.
	/// </summary>
	public override bool HideWhenOtherModalShowsOnTop { get { return false; } }

	public void Initialize(Data data, UnityAction onClosedCallback)
	{
		this.data = data;
		this.onClosedCallback = onClosedCallback;

		SetCloseAndBackButtonAction(() =>
		{
			Dismiss(onClosedCallback);
		});
		
		facebookButton.SetAction(()=>StandAloneAuthHelper.SignIn(FacebookManager.AuthProvider));
		nativeButton.SetAction(()=>StandAloneAuthHelper.SignIn(NativeGamesPlatform.AuthProvider));
	}

	protected override void BeforeHide()
	{
		base.BeforeHide();
		
		Ignore(EventKeys.AuthUpdate);
	}
	
	protected override void BeforeShow()
	{
		base.BeforeShow();

		Listen(EventKeys.AuthUpdate, OnAuthUpdate);
	}

	/// <summary>
	/// An update that does not leave the Facebook provider fully authenticated keeps the modal
	/// open.
	/// </summary>
	private void OnAuthUpdate()
	{
		if (AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider))
		{
			data.OnSignIn.SafeInvoke();
			Dismiss(onClosedCallback);
		}
	}
}
