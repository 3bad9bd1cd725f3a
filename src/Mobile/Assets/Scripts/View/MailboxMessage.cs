using Controller;
using Model;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace View
{
    /// <summary>
    /// The prefab that displays a mail message and serves as a button to open it.
    /// </summary>
    public class MailboxMessage : MonoBehaviour
    {
        /// <summary>
        /// The text container for the mail body to show.
        /// </summary>
        [SerializeField]
        LocalizedText bodyText;

        [SerializeField]
        JButton openButton;

        [SerializeField]
        Text date;

        /// <summary>
        /// Gets the model associated with this prefab.
        /// </summary>
        public Model.MailboxMessage MessageModel { get; private set; }

        /// <summary>
        /// Gets the text container for the mail body to show for subclasses.
        /// </summary>
        protected LocalizedText BodyText
        {
            get { return bodyText; }
        }

        /// <summary>
        /// Updates the mail to the one given.
        /// </summary>
        /// <param name="messageModel">The mail message to show.</param>
        public virtual void Initialize(Model.MailboxMessage messageModel)
        {
            MessageModel = messageModel;

            // The format string is chosen per language. Its placeholders {0} to {5} are year,
            // month, day, hour, minute and second, and a format may use any subset of them.
            var dateFormat = (string) SettingsStore.GetString("mailbox_date_format." + LocaleManager.LangKey);
            date.text = string.Format(dateFormat,
                messageModel.ReceivedDate.Year,
                messageModel.ReceivedDate.Month,
                messageModel.ReceivedDate.Day,
                messageModel.ReceivedDate.Hour,
                messageModel.ReceivedDate.Minute,
                messageModel.ReceivedDate.Second);

            // The lambda reads MessageModel when clicked, so a later Initialize with another model
            // changes what this button opens.
            openButton.SetAction(
                () =>
                {
                    GrantedRewards model;
                    // MailOpened fires only when Open reports true.
                    if (MessageModel.Open(out model))
                    {
                        EventManager.Trigger(EventKeys.MailOpened, this);
                    }

                    // This runs whatever Open returned. A null model means nothing is shown.
                    AnimateGrantedRewardsIfAny(model);
                });

            SetMessageText();
        }

        /// <summary>
        /// Sets the localized string for the message of this prefab.
        /// </summary>
        protected virtual void SetMessageText()
        {
            // A null BodyText keeps the translation key already set on the prefab.
            if (MessageModel.BodyText != null)
            {
                BodyText.TranslationKey = MessageModel.BodyText;
            }
        }

        private void AnimateGrantedRewardsIfAny(GrantedRewards grantedRewards)
        {
            if (grantedRewards == null)
            {
                return;
            }

            string body;
            // VIP time uses fixed text with no quantity. Every other item needs an ItemStore entry
            // for its name.
            if (MessageModel.ItemReference == "vip_product")
            {
                body = (string) TranslationStore.Get("mailbox.admin_message_body.vip_time");
            }
            else
            {
                body = TranslationStore.Format("mailbox.admin_message_body", MessageModel.Quantity.ToString(), ItemStore.Get(MessageModel.ItemReference).Name);
            }

            var data = new ItemClaimModal.Data(
                TranslationStore.Get("item_claim_modal.default_title"),
                grantedRewards, 
                body);

            EventManager.Trigger(EventKeys.ShowItemClaimModal, data);
        }
    }
}
