/*
 * Runs one message line through delay, appear, hold and disappear as a chain of coroutines. The
 * text starts transparent. After the delay the animator is set to state 1, and if a start offset
 * is set the line slides up into place. This class never sets appearEnd or disappearEnd, so the
 * chain waits for them to be set from outside before it moves on to the hold and then to removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MessagesPanelLine : MonoBehaviour {
    // options
    public MessagesPanel myPanel;
    public RectTransform myRect;
    public Text myText;
    public Animator myAnimator;
    public float myTime;
    public float myDelayTime;    
    // additional
    public float myStartYOffset;
    // internal
    private bool timeout = false;
    private bool slideIn = false;
    public bool appearEnd = false;
    public bool disappearEnd = false;
    // cache
    private Vector3 startVector = Vector3.zero;
    private Vector3 moveVector = Vector3.zero;
    private float _elapsedTime, _time;

    void Start()
    {
        // cache
        Color color = myText.color;
        // main
        color.a = 0;
        myText.color = color;
        // A zero offset turns off the slide, so the line appears in place.
        if (myStartYOffset != 0f)
        {
            slideIn = true;
        }
        StartCoroutine(Appear());
    }

    #region Time
    private IEnumerator Appear()
    {
        yield return new WaitForSeconds(myDelayTime);
        myAnimator.SetInteger("State", 1);

        if (slideIn)
        {
            _elapsedTime = 0f;
            startVector = myRect.localPosition;
            // The line jumps down by myStartYOffset, and moveVector keeps its real position as the
            // target.
            startVector.y = myRect.localPosition.y - myStartYOffset;
            moveVector = myRect.localPosition;
            myRect.localPosition = startVector;
            // The slide's duration is the length of whichever animator state is playing when the
            // slide starts.
            _time = myAnimator.GetCurrentAnimatorStateInfo(0).length;
        }

        while (!appearEnd)
        {
            if (slideIn)
            {
                // a newer line pushed this one up since the last step: its target moves up with it
                moveVector += myRect.localPosition - startVector;
                // The lerp fraction is elapsed time over that length, so the line reaches its
                // target once the fraction reaches 1.
                myRect.localPosition = Vector3.Lerp(myRect.localPosition, moveVector, (_elapsedTime / _time));
                startVector = myRect.localPosition;
                _elapsedTime += Time.deltaTime;
            }
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine(Active());
    }

    private IEnumerator Active()
    {
        while (!timeout)
        {
            // The loop runs once: it waits myTime seconds, then sets timeout.
            yield return new WaitForSeconds(myTime);
            timeout = true;
        }

        StartCoroutine(Disappear());
    }

    private IEnumerator Disappear()
    {
        // State 2 starts the disappear animation, and the line is removed only after disappearEnd
        // is set.
        myAnimator.SetInteger("State", 2);
        while (!disappearEnd)
        {
            yield return new WaitForEndOfFrame();
        }

        DestroyLine();
    }

    public void DestroyLine()
    {
        // Removes the oldest entry from the panel's queue, which keeps the count that InstLine
        // compares with maxElements in step with the lines on screen.
        myPanel.linesQueue.Dequeue();
        Destroy(this.gameObject);
    }
    #endregion
}
