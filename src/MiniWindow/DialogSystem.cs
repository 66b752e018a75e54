/*
 * Reads every dialog from an XML resource once, when the singleton is constructed, into a
 * dictionary keyed by dialog id. Each Create method builds a new GameObject with a Dialog, whose
 * Awake builds the window UI. It then passes the stored parameters to Init and fixes how the
 * window is placed: at a fixed screen point, at a fixed world point re-projected each frame, or
 * following a transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


namespace MiniWindow
{
    public class DialogSystem : Singleton<DialogSystem>
    {
        private Dictionary<string, DialogParams> dialogs;

        public DialogSystem()
        {
            dialogs = new Dictionary<string, DialogParams>();
            LoadProperties();
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
        public struct DialogText
        {
            public int Id { get; set; }
            public string Text { get; set; }
        }

        private void LoadProperties()
        {
            TextAsset xmlTextAsset = (TextAsset)Resources.Load("Data/Dialogs");

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(xmlTextAsset.text);

            XmlNode dialogsNode = xml.SelectSingleNode("dialog_list");

            foreach (XmlNode node in dialogsNode.ChildNodes)
            {
                // Comments and text between the dialogs carry none.
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                DialogParams dialogParams = new DialogParams();
                // The dialog id is taken from the first attribute, whatever its name.
                dialogParams.Id = node.Attributes[0].Value;
                dialogParams.Texts = new List<DialogText>();
                foreach (XmlNode textNode in node.ChildNodes)
                {
                    if (textNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    DialogText dialogText = new DialogText();
                    foreach (XmlAttribute attribute in textNode.Attributes)
                    {
                        switch (attribute.Name)
                        {
                            case "id":
                                // A non-integer id makes int.Parse throw and stops loading; the
                                // parsed Id does not order pages, which keep document order.
                                dialogText.Id = int.Parse(attribute.Value);
                                break;
                            case "text":
                                dialogText.Text = attribute.Value;
                                break;
                            default:
                                // Unknown attributes are only logged; the page is still added.
                                Debug.LogWarning("Unknown attribute: " + attribute.Name);
                                break;
                        }
                    }
                    dialogParams.Texts.Add(dialogText);
                }
                // A repeated dialog id makes Add throw.
                dialogs.Add(dialogParams.Id, dialogParams);
            }
        }

        public void CreateDialogWindowFromScreenPosition(string id, Vector2 position)
        {
            var gameObject = new GameObject("DialogWindow");
            var dialog = gameObject.AddComponent<Dialog>();
            // An unknown id throws KeyNotFoundException after the GameObject has already been
            // created.
            dialog.Init(dialogs[id]);
            // Neither tracking flag is set, so this position is kept and never re-projected by
            // Update.
            dialog.transform.position = position;
        }

        public void CreateDialogWindowFromWorldPosition(string id, Vector3 position)
        {
            var gameObject = new GameObject("DialogWindow");
            var dialog = gameObject.AddComponent<Dialog>();
            dialog.Init(dialogs[id]);
            dialog.SetWorldPosition(position);
        }

        public void CreateDialogWindowMoveToTransform(string id, Transform trans)
        {
            var gameObject = new GameObject("DialogWindow");
            var dialog = gameObject.AddComponent<Dialog>();
            dialog.Init(dialogs[id]);
            // From here on, the window follows the transform's world position each frame.
            dialog.SetMoveTransform(trans);
        }
    }
}
