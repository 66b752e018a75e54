/*
 * A Region that also carries a quest id. It is read from the JSON key "questId", and it is saved
 * and restored under the BSON key "QuestId" next to the base fields.
 */
using Bson;

namespace WorldGeneration
{
    public class QuestRegion:Region
    {
        private string m_QuestID = string.Empty;

		public QuestRegion(JSONObject jsonObject, GameWorld p_GameWorld)
			: base(jsonObject, p_GameWorld)
        {
			
        }

		public QuestRegion(BSONObject jsonObject, GameWorld p_GameWorld)
			: base(jsonObject, p_GameWorld)
		{
			
		}

        public string questId
        {
            get{ return m_QuestID;}
            set{ m_QuestID = value;}
        }

        /// <summary>
        /// This runs from inside the base constructor, after the field's empty-string initializer,
        /// so the parsed value is kept.
        /// </summary>
        protected override void Parse(JSONObject jsonObject)
        {
            base.Parse(jsonObject);
            m_QuestID = jsonObject.GetField("questId").str;
        }

		public override void SetData(BSONObject p_Data)
		{
			base.SetData(p_Data);

			m_QuestID = (string)p_Data["QuestId"];
		}

		public override BSONObject GetData()
		{
			BSONObject l_Data = base.GetData();

			l_Data["QuestId"] = m_QuestID;

			return l_Data;
		}
    }
}
