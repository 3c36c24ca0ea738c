namespace Wizard.Scripts.Network.Data.TaskData.Arena
{
    using LitJson;

    /// <summary>
    /// One reward of a list the server gives (login bonus days, purchase gifts, arena prizes):
    /// which goods, how many, and how it is shown.
    /// </summary>
    public class Reward
    {
        public UserGoods UserGoodsData;
        public int num;
        /// <summary>The effect its receipt plays (the login bonus plays a larger one for a large reward).</summary>
        public int _effectId;
        /// <summary>Its own title, or empty when the goods' name stands for it.</summary>
        public string _name = "";
        /// <summary>Shown ahead of time as the next notable reward.</summary>
        public bool display;

        public Reward(UserGoods userGoods, int count)
        {
            this.UserGoodsData = userGoods;
            this.num = count;
        }

        /// <summary>
        /// From reward_type, reward_detail_id, reward_number and the optional effect_id, name and
        /// display.
        /// </summary>
        public Reward(JsonData data)
        {
            this.UserGoodsData = new UserGoods((UserGoods.Type)data["reward_type"].ToInt(), data["reward_detail_id"].ToLong());
            this.num = data["reward_number"].ToInt();
            if (data.Keys.Contains("effect_id"))
            {
                this._effectId = data["effect_id"].ToInt();
            }
            if (data.Keys.Contains("name") && data["name"] != null)
            {
                this._name = data["name"].ToString();
            }
            if (data.Keys.Contains("display"))
            {
                this.display = data["display"].ToBoolean();
            }
        }
    }
}
