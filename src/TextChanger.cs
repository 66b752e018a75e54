/*
 * Cycles the Text on this object through texts, one every frequency seconds, going back to the
 * first after the last. A null or empty array ends the coroutine at once and leaves the text as it
 * was.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class TextChanger : MonoBehaviour
{
	public string[] texts;
	public float frequency;
	private Text textField;

	private void Start ()
	{
		textField = GetComponent<Text>();
		StartCoroutine(TextChange());
	}
	IEnumerator TextChange()
	{
		if(texts != null && texts.Length > 0)
		{
			int currentIndex = 0;
			while(true)
			{
				// Wraps before indexing, so after the last entry the next shown is texts[0].
				if(texts.Length <= currentIndex)
					currentIndex = 0;
				
				textField.text = texts[currentIndex];
				currentIndex++;
				yield return new WaitForSeconds(frequency);


			}
		}
	}
}
