/*
 * Loads diary entries from the Data/Diary JSON resource once, in the constructor of the System
 * singleton, into a dictionary keyed by id. GetProperties returns an entry's id and text array.
 * Window creates a title label and a description label under its own transform in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Diary
{
    public struct Properies
    {
        public int id { get; set; }
        public string[] texts { get; set; }
    }
    public class System : Singleton<System>
    {

        Dictionary<int, Properies> diariesProperty = new Dictionary<int, Properies>();
        public System()
        {
            Parse();
        }
        void Parse()
        {
            // Expects a JSON array whose elements each hold an integer "id" and a "texts" array of
            // strings.
            TextAsset textAsset = Resources.Load<TextAsset>("Data/Diary");
            JSONObject j = new JSONObject(textAsset.text, -2, false, false);
            for (int i = 0; i < j.Count; i++)
            {
                Properies prop = new Properies();
                List<string> texts = new List<string>();
                JSONObject diaryJson = j[i];
                List<JSONObject> textsJson = diaryJson.GetField("texts").list;
                for (int ti = 0; ti < textsJson.Count; ti++)
                {
                    texts.Add(textsJson[ti].str);
                }
                prop.id = (int)diaryJson.GetField("id").i;
                prop.texts = texts.ToArray();
                // Dictionary.Add throws on a repeated id, which stops the parse.
                diariesProperty.Add(prop.id, prop);
            }
        }
        public Properies GetProperties(int id)
        {
            // Throws KeyNotFoundException for an id missing from the data.
            return diariesProperty[id];
        }
    }
    public class Window : MonoBehaviour
    {
        Text textDescription;
        Text textTitle;

        private void Awake()
        {

            Transform content = transform;

            // Both labels start with zero rects; the last argument is the font size, 46 for the
            // title and 30 for the description.
            textTitle = UITools.CreateLabel(content, new Rect(0, 0, 0, 0), "title", 46);


            textDescription = UITools.CreateLabel(content, new Rect(0, 0, 0, 0), "descr", 30);
        }

        public void SetText(string text)
        {

        }
    }
}
