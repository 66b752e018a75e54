/*
 * Shows a list of localized messages one after another. Awake makes the child Text fully
 * transparent. Start begins, after startDelay, only if a Text was found and there is at least one
 * id. ShowText fades each message in to maxAlpha, holds it, fades it out, waits, and then runs
 * itself for the next index. After the last message the whole game object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

public class TextOnScreen : MonoBehaviour
{
    private Text textComponent;

    public float startDelay = 2;
    public float showAfterVisibleTime = 2f;
    public float waitAfterDisapear = 2f;

    public float maxAlpha = 0.6f;
    public float alphaChangeSpeed = 1f;

    public List<string> textIDs = new List<string>();

    private void Awake()
    {
        textComponent = GetComponentInChildren<Text>();

        Color color = textComponent.color;
        color.a = 0;
        textComponent.color = color;
    }

    private void Start()
    {
        if (textComponent != null && textIDs.Count > 0)
            StartCoroutine(StartShowText());
    }

    IEnumerator StartShowText()
    {
        yield return new WaitForSeconds(startDelay);

        StartCoroutine(ShowText(0));
    }

    IEnumerator ShowText(int index)
    {
        string localizedText = LocalizationSystem.GetInstance().GetText(textIDs[index]);

        textComponent.text = localizedText;

        // Color is a struct, so the copy is changed and written back each frame.
        Color textColor = textComponent.color;

        // Clamp makes alpha land exactly on maxAlpha, so the loop ends; with speed 1 and maxAlpha
        // 0.6 the fade-in takes about 0.6 s.
        while (textColor.a != maxAlpha)
        {
            textColor.a = Mathf.Clamp(textColor.a + alphaChangeSpeed * Time.deltaTime, 0, maxAlpha);

            textComponent.color = textColor;

            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(showAfterVisibleTime);

        // Fade-out clamps to exactly 0, so this loop ends too.
        while (textColor.a != 0)
        {
            textColor.a = Mathf.Clamp(textColor.a - alphaChangeSpeed * Time.deltaTime, 0, maxAlpha);

            textComponent.color = textColor;

            yield return new WaitForEndOfFrame();
        }

        if (textIDs.Count > index + 1)
        {
            yield return new WaitForSeconds(waitAfterDisapear);

            // Each message is run as a nested coroutine, so the chain keeps going until
            // EndOfShowText destroys the object.
            yield return StartCoroutine(ShowText(index + 1));
        }
        else
            EndOfShowText();
    }

    private void EndOfShowText()
    {
        Destroy(gameObject);
    }
}
