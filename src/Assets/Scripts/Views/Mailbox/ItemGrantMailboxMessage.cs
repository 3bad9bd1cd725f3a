/*
 * Shows a mailbox message that grants an item, with its quantity and icon, and builds the body
 * text from the message model.
 */
using UnityEngine;
using UnityEngine.UI;

namespace View {
  public class ItemGrantMailboxMessage : MailboxMessage {
    [SerializeField] Text grantAmountText;
    [SerializeField] GameObject grantItemIcon;

    public override void Initialize(Model.MailboxMessage messageModel) {
      base.Initialize(messageModel);

      grantAmountText.text = MessageModel.Quantity.ToString();
      ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(grantItemIcon),
          new ItemIconHelper.IconDescriptor(MessageModel.ItemReference));
    }

    protected override void SetMessageText() {
      // Body text is chosen in this order: an explicit translation key from the model, then a
      // fixed key for vip_product, then the current key formatted with quantity and item name.
      if (!string.IsNullOrEmpty(MessageModel.BodyText)) {
        BodyText.TranslationKey = MessageModel.BodyText;
        return;
      }

      if (MessageModel.ItemReference == "vip_product") {
        BodyText.TranslationKey = "mailbox.admin_message_body.vip_time";
        return;
      }

      BodyText.SetValues(MessageModel.Quantity,ItemStore.Get(MessageModel.ItemReference).Name); //params: quantity, itemname
    }

    /// <summary>
    /// Subclasses call this to show or hide the icon and the amount together.
    /// </summary>
    protected void ShowGrantedItemInfo(bool show) {
      grantItemIcon.gameObject.SetActive(show);
      grantAmountText.gameObject.SetActive(show);
    }
  }
}
