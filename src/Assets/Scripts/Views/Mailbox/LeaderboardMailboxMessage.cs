using Model;
using UnityEngine;
using UnityEngine.UI;

namespace View {
  public class LeaderboardMailboxMessage : ItemGrantMailboxMessage {
    [SerializeField] LocalizedText title;

    protected override void SetMessageText() {
      // The body takes only the formatted rank, not the base quantity and item name.
      BodyText.SetValues(TextFormatter.LeaderboardPlace(MessageModel.Rank)); //params: place

      //Contains the translation key for the title
      title.TranslationKey = MessageModel.SourceName;
    }
  }
}
