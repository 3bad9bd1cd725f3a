/*
 * Holds the items and optional gift box granted at the end of a match. Amounts is created empty in
 * the constructor, so callers can add to it at once. A null or empty gift box reference counts as
 * no gift box.
 */
using Model;

namespace Game
{
    public class Rewards
    {
        public Rewards()
        {
            Amounts = new ItemsToGrant();
        }

        public ItemsToGrant Amounts { get; private set; }
        public string GiftBoxReference { get; private set; }

        public bool ContainsGiftBox => !string.IsNullOrEmpty(GiftBoxReference);

        public void SetGiftBox(string giftBoxRef)
        {
            GiftBoxReference = giftBoxRef;
        }
    }
}
