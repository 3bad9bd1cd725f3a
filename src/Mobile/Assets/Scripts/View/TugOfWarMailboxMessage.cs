using UnityEngine;
using UnityEngine.UI;

namespace View
{
    /// <summary>
    /// The specialization of the MailboxMessage prefab for tug-of-war mail.
    /// </summary>
    /// <seealso cref="View.MailboxMessage" />
    public class TugOfWarMailboxMessage : MailboxMessage
    {
        /// <summary>
        /// The text displaying title.
        /// </summary>
        [SerializeField]
        Text title;

        /// <summary>
        /// Sets the localized string for the message of this prefab.
        /// </summary>
        protected override void SetMessageText()
        {
            // Title and body both use SourceName. The model's BodyText key is not used by this
            // subclass.
            title.text = MessageModel.SourceName;
            BodyText.SetValues(MessageModel.SourceName);
        }
    }
}
