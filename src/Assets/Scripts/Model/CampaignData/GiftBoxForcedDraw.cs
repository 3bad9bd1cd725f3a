/*
 * JSON record naming an item that GiftBox forces into a draw when the tracker lists this entry for
 * the next box and the item is in that draw's pool; Item resolves ItemReference through ItemStore
 * on each read.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class GiftBoxForcedDraw
    {
        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("item", false)]
        public readonly string ItemReference;

        [JsonAlias("box_count", false)]
        public readonly int BoxCount;

        public GiftBoxForcedDraw() { }

        public GiftBoxForcedDraw(string reference, string itemReference, int boxCount)
        {
            Reference = reference;
            ItemReference = itemReference;
            BoxCount = boxCount;
        }

        [JsonIgnore]
        public Item Item { get { return ItemStore.Get(ItemReference); } }
    }
}
