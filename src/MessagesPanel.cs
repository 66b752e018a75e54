/*
 * Stacks short-lived text lines. Each new line spawns at the panel's x offset at the bottom, and
 * every older line moves up by the new line's height plus a gap. Lines are kept in a queue, oldest
 * first, and each line removes one entry from the queue when it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagesPanel : MonoBehaviour
{
    public GameObject lineObject;
    public float offsetX;
    public float offsetY;
    public float timeActive;
    public float delayTime;
    public float startYOffset;
    public int maxElements;
    public Queue linesQueue = new Queue();
    //cache
    private Vector3 tmpVector = Vector3.zero;

    private void Start()
    {
        // Registers with the canvas so other code can post lines through InstLine.
        GUICanvasSoul.Instance.GUICanvasMessagesPanel = this;
    }

    public void InstLine(string _text)
    {
        //InstLine
        GameObject newLine = Instantiate(lineObject, transform.position, Quaternion.identity);
        newLine.transform.SetParent(gameObject.transform, true);
        newLine.transform.localScale = Vector3.one;
        //Set Values and queue it
        MessagesPanelLine mpl = newLine.GetComponent<MessagesPanelLine>();
        mpl.myPanel = this;
        mpl.myText.text = _text;
        mpl.myTime = timeActive;
        mpl.myDelayTime = delayTime;
        mpl.myStartYOffset = startYOffset;
        tmpVector = Vector3.zero;
        tmpVector.x = offsetX;
        mpl.myRect.localPosition = tmpVector;
        tmpVector = mpl.myRect.sizeDelta;
        tmpVector.y = mpl.myText.preferredHeight;
        // The line's height follows its text's preferred height, so a wrapped message takes more
        // room and pushes older lines further up.
        mpl.myRect.sizeDelta = tmpVector;
        linesQueue.Enqueue(newLine);
        // destroy by limit
        if (linesQueue.Count > maxElements)
        {
            // Past the limit, the oldest line is destroyed at once and DestroyLine dequeues it, so
            // with maxElements of 3 a fourth line leaves three.
            GameObject oldestLine = (GameObject)linesQueue.Peek();
            oldestLine.GetComponent<MessagesPanelLine>().DestroyLine();
        }

        // update line positions
        if (linesQueue.Count != 0)
        {
            int lineNumber = 0;
            foreach (GameObject obj in linesQueue)
            {
                lineNumber++;
                // The newest line is last in the queue and keeps its spawn position.
                if (lineNumber != linesQueue.Count)
                {
                    tmpVector = obj.transform.localPosition;
                    tmpVector.y = tmpVector.y + (mpl.myRect.sizeDelta.y + offsetY);
                    obj.transform.localPosition = tmpVector;
                }
            }
        }
    }
}
