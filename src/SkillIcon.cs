/*
 * Drives one icon in a skill tree. The icon's tint shows its state: 0.75 gray when affordable, 0.3
 * dark when resources are short, white while hovered. Only icons with an empty id take clicks:
 * pressing scales the icon down, and releasing inside it while active slides the buttons panel in
 * through ButtonsShow. Leaving the icon starts DisappearDelay, which hides the panel unless the
 * pointer comes back first. BeginUpgrade hides the panel, grows a fill image and then adds the
 * skill through the parent ShelterWindow, with m_IsCooldownAnimating blocking pointer input until
 * it ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillIcon : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Image icon;
	[SerializeField]
	private Sprite achievedSprite;
	public GameObject achievedObject;
	[SerializeField]
	private GameObject buttons;
	
	public string id;
	public SkillInfo info;
	
	[SerializeField]
	public RectTransform mytransform;
	[SerializeField]
	public RectTransform bgtransform;
	[SerializeField]
	public RectTransform buttonsRect;
	private bool m_IsCooldownAnimating;
	
	/// <summary>
	/// Panel slides between showVector (local origin) and hideVector, the panel's position captured
	/// in Start.
	/// </summary>
	private Vector3 showVector = Vector3.zero;
	private Vector3 hideVector;
	public bool active;
	[SerializeField]
	private bool buttonsShowed;
	private bool achieved;
	private bool pressed;
	private bool pointerIn;
	
	[SerializeField]
	private float disappearDelay;
	private bool delay;
	
	public bool notEnoughRes;
	
	void Start()
	{
		// Same empty-id test as the click handlers, so only clickable icons record a hide
		// position.
		if(id == string.Empty)
		{
			hideVector = buttonsRect.localPosition;
		}
	}
	
	public void SetAchieved()
	{
		achieved = true;
		achievedObject.SetActive(true);
	}
	public void CanBeAchieved()
	{
		active = true;
		icon.color = new Color(0.75f, 0.75f, 0.75f, 1f);
		notEnoughRes = false;
	}
	public void NotEnoughRes()
	{
		active = false;
		icon.color = new Color(0.3f, 0.3f, 0.3f, 1f);
		notEnoughRes = true;
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	{
		if(m_IsCooldownAnimating)
			return;
		
		pointerIn = true;
		if(!achieved && ! notEnoughRes)
		{
			icon.color =  Color.white;
		}
		// Coming back before disappearDelay ends cancels the pending hide; stopping by name works
		// because DisappearDelay is started by name.
		if(delay)
		{
			StopCoroutine("DisappearDelay");
			delay = false;
		}
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		if(m_IsCooldownAnimating)
			return;
		
		pointerIn = false;
		if(!achieved  && ! notEnoughRes)
		{
			icon.color = new Color(0.75f, 0.75f, 0.75f, 1f);
		}
		if(buttonsShowed)
		{
			StartCoroutine("DisappearDelay");
		}
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		if(m_IsCooldownAnimating)
			return;
		
		// An active achievedObject marks the skill as achieved, so it gives no press feedback.
		if(id == string.Empty && !achievedObject.activeInHierarchy)
		{
			mytransform.localScale = new Vector3(0.95f, 0.95f, 1f);
			pressed = true;
		}
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		
		if(id == string.Empty && !achievedObject.activeInHierarchy)
		{
			mytransform.localScale = Vector3.one;
			// pressed ensures the release completes a press that began on this icon, and pointerIn
			// ensures the pointer is still over it.
			if(pressed)
			{
				pressed = false;
				if(pointerIn)
				{
					if(active)
					{
						BackgroundSound.instance.PlaySound("MouseClick", 0f);
						if(!buttonsShowed)
						{
							// Stops any running slide first, so a show and a hide never move the
							// panel at once.
							StopCoroutine("ButtonsShow");
							StartCoroutine("ButtonsShow", true);
							
							SkillButtons[] skillButtons = GetComponentsInChildren<SkillButtons>();
							foreach (var button in skillButtons) 
							{
								button.parentButton = this;
							}
						}
					}
					else
					{
						
						BackgroundSound.instance.PlaySound("NoResources", 0f);
						
					}
				}
			}
		}
	}
	private IEnumerator DisappearDelay()
	{
		delay = true;
		yield return new WaitForSeconds(disappearDelay);
		delay = false;
		// After the wait the panel is hidden only if it is still shown.
		if(buttonsShowed)
		{
			StopCoroutine("ButtonsShow");
			StartCoroutine("ButtonsShow", false);
		}
	}
	
	private IEnumerator ButtonsShow(bool _isShow)
	{
		float elapsedTime = 0f;
		if(_isShow)
		{
			buttonsShowed = true;
			
			var time = 1f;
			buttonsRect.localPosition = hideVector;
			buttons.SetActive(true);
			while (elapsedTime < time)
			{
				
				// Lerps from the current position, not the start, with t = elapsed/time, so each
				// frame covers a growing share of the remaining distance: fast at first, then
				// slowing.
				buttonsRect.localPosition = Vector3.Lerp(buttonsRect.localPosition, showVector, (elapsedTime / time));
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			
		}
		else
		{
			buttonsShowed = false;
			var time = 0.5f;
			buttonsRect.localPosition = showVector;
			while (elapsedTime < time)
			{
				buttonsRect.localPosition = Vector3.Lerp(buttonsRect.localPosition, hideVector, (elapsedTime / time));
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			// Panel is deactivated only after the slide-out ends.
			buttons.SetActive(false);
		}
	}
	
	public void BeginUpgrade()
	{
		if(m_IsCooldownAnimating)
			return;
		
		var cooldownImage = new GameObject("CooldownImage").AddComponent<Image>();
		cooldownImage.transform.SetParent(bgtransform);
		cooldownImage.transform.localScale = Vector2.one;
		cooldownImage.sprite = achievedSprite;
		// Fill starts with zero width and height 70 at (-35,-35) with its pivot at the corner, so
		// growing its width sweeps it left to right.
		cooldownImage.rectTransform.anchoredPosition = new Vector2(-35f, -35f);
		cooldownImage.rectTransform.sizeDelta = new Vector2(0f, 70f);
		cooldownImage.rectTransform.pivot = Vector2.zero;
		
		m_IsCooldownAnimating = true;
		StartCoroutine(CooldownAnimate(cooldownImage));
	}
	
	IEnumerator CooldownAnimate(Image cooldownImage)
	{
		// Waits for the panel to finish hiding before the fill starts.
		yield return StartCoroutine("ButtonsShow", false);
		
		// Width grows 120 units a second until it passes 68, about 0.57 s from zero.
		while(cooldownImage.rectTransform.sizeDelta.x < 68f)
		{
			var currentSize = cooldownImage.rectTransform.sizeDelta;
			currentSize.x += Time.deltaTime * 120f;
			cooldownImage.rectTransform.sizeDelta = currentSize;
			yield return null;
		}
		
		// GetComponentInParent checks this object first, so the SkillIcon found is this one and
		// its own info is added.
		GetComponentInParent<ShelterWindow>().ShelterAddSkill(GetComponentInParent<SkillIcon>().info, false);
		
		m_IsCooldownAnimating = false;
		Destroy(cooldownImage.gameObject);
	}
}
