/*
 * Handles the console's text input field. Selecting or deselecting it sets
 * GUICanvasSoul.textInput, and destroying it clears that flag. NewMessage submits the trimmed text
 * to the console window when Return or keypad Enter is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConsoleEnter : MonoBehaviour,ISelectHandler,IDeselectHandler {

    public ConsoleWindow consoleWindow;

    [SerializeField] private InputField myInputField;
    string message;
	// Use this for initialization
	void Start () {
        myInputField.ActivateInputField();
    }

    public void OnSelect(BaseEventData eventData)
    {
        GUICanvasSoul.Instance.textInput = true;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        GUICanvasSoul.Instance.textInput = false;
    }

    void OnDestroy()
    {
        GUICanvasSoul.Instance.textInput = false;
    }

    public void NewMessage(string inputFieldString)
    {
        // Leaving the field in other ways, such as clicking elsewhere, does not submit, because a
        // key check must pass first.
        if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
        {
            message = inputFieldString.Trim();
            GetComponent<InputField>().text = string.Empty;
            // A blank or whitespace-only entry is dropped, and the field is not refocused in that
            // case.
            if (message != string.Empty)
            {
                consoleWindow.NewLine(message);
                myInputField.ActivateInputField();
            }
        }
    }
}
