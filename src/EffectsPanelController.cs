/*
 * Shows one icon per distinct effect name in a horizontal row, driven by three events from the
 * player stats effects controller that Start subscribes to and OnDestroy unsubscribes from.
 * EffectIDs and EffectIcons are kept parallel: a new name is appended to both at the same index,
 * and both lose it together. A repeated effect only raises its icon's CountActive. A removal event
 * starts expiry only when one instance is left. The "over" event lowers the count and, at zero,
 * destroys the icon and re-packs the row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EffectsPanelController : EffectsController 
{
	private Vector3 InstVector = Vector3.zero;
	private EffectsController effectsController;

	public GameObject EffectObject;
	public float BorderOffset = 15.2f;
	public float IconOffset = 20.4f;

	private List<string> EffectIDs = new List<string>();
	private List<GameObject> EffectIcons = new List<GameObject> ();

	void Start ()
	{
		effectsController = GUICanvasSoul.Instance.GUICanvasPlayerStats.effectsController;
		effectsController.effectAdded += AddEffectIcon;
		effectsController.effectRemoved += RemoveEffectIcon;
		effectsController.effectIsOver += OverEffectIcon;
	}

	public void RefreshPositions()
	{
		for(int i = 0; i < EffectIcons.Count; i++)
		{
			// Slot i's x is the panel x plus BorderOffset plus IconOffset times i; with the
			// defaults, i = 2 gives panel x + 15.2 + 40.8 = panel x + 56.
			InstVector.x = transform.position.x + BorderOffset + IconOffset*i;
			EffectIcons[i].transform.localPosition = InstVector;
		}
	}

	public void AddEffectIcon(Effect effect)
	{
		if(!EffectIDs.Contains(effect.EffectName))
		{
			EffectIDs.Add(effect.EffectName);
			// The name was just appended, so Count - 1 is the new icon's index, the same one it
			// gets in EffectIcons below.
			InstVector.x = transform.position.x + BorderOffset + IconOffset*(EffectIDs.Count - 1);
			GameObject EffectIconObject = Instantiate (EffectObject, transform.position, Quaternion.identity);
			// The world position kept by SetParent is overwritten right after by the explicit
			// localScale and localPosition.
			EffectIconObject.transform.SetParent (gameObject.transform, true);
			EffectIconObject.transform.localScale = Vector3.one;
			EffectIconObject.transform.localPosition = InstVector;
			EffectIconObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(effect.EffectTexturePath);

			EffectIconObject.GetComponent<EffectIcon>().MyEffect = effect;
			EffectIconObject.GetComponent<EffectIcon>().CountActive++;

			EffectIcons.Add(EffectIconObject);
		}
		else
		{
			for(int i = 0; i < EffectIcons.Count; i++)
			{
				if(EffectIcons[i].GetComponent<EffectIcon>().MyEffect.EffectName == effect.EffectName)
				{
					EffectIcon icon = EffectIcons[i].GetComponent<EffectIcon>();

					// A repeat of an effect whose icon is fading out cancels the fade before the
					// count rises.
					if(icon.Expiring)
					{
						icon.Expire(false);
					}

					icon.CountActive++;
					break;
				}
			}
		}
	}

	public void RemoveEffectIcon(Effect effect)
	{
		if(EffectIDs.Contains(effect.EffectName))
		{
			for(int i = 0; i < EffectIcons.Count; i++)
			{
				if(EffectIcons[i].GetComponent<EffectIcon>().MyEffect.EffectName == effect.EffectName)
				{
					EffectIcon icon = EffectIcons[i].GetComponent<EffectIcon>();

					// Only the last active instance starts the expiry animation; with two or more,
					// the icon is left as is.
					if(icon.CountActive == 1)
					{
						icon.Expire(true);
					}
					break;
				}
			}
		}
	}

	public void OverEffectIcon(Effect effect)
	{
		if(EffectIDs.Contains(effect.EffectName))
		{
			for(int i = 0; i < EffectIcons.Count; i++)
			{
				if(EffectIcons[i].GetComponent<EffectIcon>().MyEffect.EffectName == effect.EffectName)
				{
					EffectIcon icon = EffectIcons[i].GetComponent<EffectIcon>();

					icon.CountActive--;

					// The name and the icon leave both lists together, and RefreshPositions closes
					// the gap they leave.
					if(icon.CountActive < 1)
					{
						icon.Destroy();
						EffectIDs.Remove(effect.EffectName);
						EffectIcons.Remove(EffectIcons[i]);
						RefreshPositions();
					}
					break;
				}
			}
		}
	}

	void OnDestroy()
	{
		effectsController.effectAdded -= AddEffectIcon;
		effectsController.effectRemoved -= RemoveEffectIcon;
		effectsController.effectIsOver -= OverEffectIcon;
	}
}
