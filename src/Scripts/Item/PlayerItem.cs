/*
 * Holds one item's quantity for the player as a PlayerData record, with the count serialized under
 * "quantity".
 */
using UkenServices.LitJson;

namespace Model
{
    [SQLiteModelNameAttribute("player_item")]
    public class PlayerItem : PlayerData
    {
        [JsonAlias("quantity", false)]
        public long Quantity { get; set; }

        public PlayerItem() { }
        public PlayerItem(string reference, long quantity) : base(reference)
        {
            this.Quantity = quantity;
        }
    }
}
