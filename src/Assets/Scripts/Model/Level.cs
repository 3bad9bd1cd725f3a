/*
 * A level reference paired with the experience it requires, read from JSON keys "reference" and
 * "required_xp"; both are readonly after construction.
 */
using VelrilixServices.LitJson;

namespace Model
{
    public class Level
    {
        public Level()
        {
            Reference = null;
            RequiredXp = 0;
        }

        public Level(
            string reference,
            int requiredXp
        )
        {
            Reference = reference;
            RequiredXp = requiredXp;
        }

        [JsonAlias("reference", false)]
        public readonly string Reference;

        [JsonAlias("required_xp", false)]
        public readonly int RequiredXp;
    }
}
