/*
 * Shows a temperature each frame: the sum of Value over every behaviour whose name contains "Cold"
 * in the player's currently effective effects, found through GUICanvasSoul in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Termometr : MonoBehaviour 
{
    private Text m_Text;

    private EffectsController m_PlayerEffectController;
    
    void Start()
    {
    	m_Text = GetComponentInChildren<Text>();
    	m_PlayerEffectController = GUICanvasSoul.Instance.GUICanvasPlayerLogic.Stat.effectsController;
    }   
    
    void Update()
    {
    	float temperature = GetTemperature();
    	m_Text.text = temperature.ToString();
    	// Positive totals get a leading "+"; negatives already carry "-", and zero shows as "0".
    	if(temperature > 0)
    		m_Text.text = "+" + m_Text.text;
    }
    
    private float GetTemperature()
    {
    	float temperature = 0f;
    	Dictionary<string,List<Effect>> effects = m_PlayerEffectController.ActiveEffects;
    	foreach(List<Effect> listEff in effects.Values)
    	{
			for (int i = 0; i < listEff.Count; i++)
			{
				foreach (BehaviorBase behavior in listEff[i].EffectBehaviors.Keys)
				{
					// Contains is case-sensitive, so only names containing "Cold" with that case
					// count.
					if(behavior.EffectBehaviorName.Contains("Cold") && listEff[i].IsEffective)
					{
						temperature += behavior.Value;
					}
				}               
			}
    	}
    	return temperature;
    }
}
