using Model;
using UnityEngine;
using UnityEngine.UI;

namespace View {
  /// <summary>
  /// The message type picks the translation key prefix, button label and which icon is shown.
  /// </summary>
  public class FacebookMailboxMessage: ItemGrantMailboxMessage {
    [SerializeField] Text titleText;
    [SerializeField] Text buttonText;
    [SerializeField] Image inviteIcon;
    [SerializeField] Image sourceIcon;
    [SerializeField] Image sourceAvatar;
    private bool destroyAvatarTexture = false;

    //This mailbox uses essentially 4 categories of keys:
    //1) Sign In Messages for when the player hasn't gone through fb auth yet
    //  - Request Messages that have 4 parts: title, body_b/w_friends, button (copy), post_claim (waiting copy)
    //
    //2) SignIn rewards messages from a (grindable) reward given when a facebook account associates with the device
    //
    //3) Invite Messages for when the player has signed in but not sent out invites yet
    //  - Request Messages that have those same 4 parts: title, body, button (copy), post_claim (waiting copy)
    //
    //4)Invite reward messages from rewards given when an invite is claimed by a facebook friend
    private string KeyPrefix {
      get {
        switch (MessageModel.MessageType) {
          case "FacebookIncentiveMessage":
            return "mailbox.fb_sign_in_message_";
          case "FacebookSignInRewardMessage":
            return "mailbox.fb_sign_in_reward_message_";
          case "FacebookInvitePromptMessage":
            return "mailbox.fb_invite_prompt_message_";
          case "FacebookInviteRewardMessage":
          // Unknown types fall back to the invite reward keys.
          default:
            return "mailbox.fb_invite_reward_message_";
        }
      }
    }

    public override void Initialize(Model.MailboxMessage messageModel) {
      base.Initialize(messageModel);
      ShowGrantedItemInfo(true);

      //The invite reward message sets title & body in a coroutine
      if (messageModel.MessageType != "FacebookInviteRewardMessage") {
        titleText.text = TranslationStore.Get(KeyPrefix + "title");
      }

      if (messageModel.MessageType == "FacebookInvitePromptMessage" ||
         messageModel.MessageType == "FacebookIncentiveMessage") {
        // Only the two prompt types get a custom label; reward types use the generic claim label.
        buttonText.text = TranslationStore.Get(KeyPrefix+"button");
      } else {
        buttonText.text = TranslationStore.Get("claim");
      }
        

      // The avatar is fetched only for invite rewards with a Facebook id, and arrives later in
      // UpdateSourceAvatar.
      if (MessageModel.MessageType == "FacebookInviteRewardMessage" && !string.IsNullOrEmpty(MessageModel.FbId)) {
        FacebookManager.FetchFbProfilePictureUsingBestAuthToken(MessageModel.FbId,
          UpdateSourceAvatar, null, SettingsStore.GetInt("facebook_profile_picture_large_px"));
      }
      // Icons are only switched on here; nothing in this class switches them off.
      switch(messageModel.MessageType) {
        case "FacebookInvitePromptMessage":
          inviteIcon.gameObject.SetActive(true);
          break;
        case "FacebookInviteRewardMessage":
          sourceAvatar.gameObject.SetActive(true);
          break;
        case "FacebookIncentiveMessage":
          sourceIcon.gameObject.SetActive(true);
          break;
        case "FacebookSignInRewardMessage":
          sourceIcon.gameObject.SetActive(true);
          break;
      }
    }

    protected override void SetMessageText() {
      BodyText.TranslationKey = KeyPrefix + "body"; //params: quantity, itemname, firstname
      if (MessageModel.MessageType == "FacebookInviteRewardMessage") {
        // Until the name is known, title and body use an empty name. A fetch is started, and
        // SetMessageText reruns when it returns.
        string name = MessageModel.SourceName ?? string.Empty;
        if (string.IsNullOrEmpty(MessageModel.SourceName)) {
          FacebookManager.FetchFbUserNameUsingBestAuthToken(MessageModel.FbId, UpdateSourceName);
        }
        titleText.text = TranslationStore.Format(KeyPrefix+"title", name);
        BodyText.SetValues(MessageModel.Quantity, ItemStore.Get(MessageModel.ItemReference).Name, name);
      } else {
        BodyText.SetValues(MessageModel.Quantity, ItemStore.Get(MessageModel.ItemReference).Name);
      }
    }

    private void UpdateSourceName(string firstName, string lastName) {
      // The name is saved so later displays skip the fetch. Only a non-empty name re-renders, so
      // an empty result does not fetch again.
      MessageModel.SourceName = firstName;
      MessageModel.Write(true);
      if (!string.IsNullOrEmpty(firstName)) {
        SetMessageText();
      }
    }

    private void UpdateSourceAvatar(Texture2D texture ) {
      if (texture == null) {
        return;
      }

      sourceAvatar.sprite = Gilbert.SpriteFromTexture2D(texture);
      // Marks the texture as created here, so OnDestroy frees only fetched avatars.
      destroyAvatarTexture = true;
    }

    private void OnDestroy() {
      if(destroyAvatarTexture && sourceAvatar.sprite != null && sourceAvatar.sprite.texture != null ) {
        Destroy(sourceAvatar.sprite.texture);
      }
    }
  }
}
