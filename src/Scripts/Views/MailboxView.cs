/*
 * Fills a scroll list with mailbox entries and keeps it current. Initialize wires the close button
 * and builds the list. It then rebuilds the list on new-mail and auth events, and removes an entry
 * when its mail is opened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using View;

public class MailboxView : HomeSubView
{
    [SerializeField] ScrollList scrollList;
    [SerializeField] JButton closeButton;

    public void Initialize(UnityEngine.Events.UnityAction closeAction)
    {
        closeButton.SetAction(closeAction);
        RefreshEntries();
        Listen<MailboxMessage>(EventKeys.MailOpened, OnMailOpened);
        Listen(EventKeys.NewMail, RefreshEntries);
        Listen(EventKeys.AuthUpdate, RefreshEntries);
    }

    void OnMailOpened(MailboxMessage message)
    {
        scrollList.DestroyItem(message);
    }

    void RefreshEntries()
    {
        scrollList.Clear();
        List<Model.MailboxMessage> messages = MailboxMessageStore.AllValid();
        
        // The Facebook prompt is added only when neither sign-in check reports Facebook.
        if (!StandAloneAuthHelper.HasSignedIntoFacebook && !AuthenticationStore.AuthenticatedWith(FacebookManager.AuthProvider))
        {
        	messages.Insert(0, Model.MailboxMessage.NewFacebookIncentive());
        }
        
        // Both prompts are inserted at index 0, so the invite prompt, inserted last, ends up above
        // the Facebook prompt.
        messages.Insert(0,Model.MailboxMessage.InviteFriendsPrompt());

        foreach (Model.MailboxMessage m in messages)
        {
			MailboxMessage message = scrollList.AddItem<MailboxMessage>(prefabName: m.PrefabName);
			// A falsy result, such as no spawned item, skips that entry's Initialize.
			if(message)
			{
				message.Initialize(m);
			}
        }
    }
}
