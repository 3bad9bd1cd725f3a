using VelrilixServices.LitJson;

namespace Model
{
    /**
     * @class UserData One named value of the user's data ("user_data"), kept as text: UserDataStore
     * reads it back as a number, flag, date or JSON object.
     */
    [SQLiteModelName("user_data")]
    public class UserData : PlayerData
    {
        [JsonAlias("value")]
        public string Value { get; set; }

        public UserData() { }
        public UserData(string reference, string value) : base(reference)
        {
            this.Value = value;
        }
    }
}
