/*
 * Drives emissive lighting in the secret room. While enabled, MainFlick blinks one main material.
 * Perform starts the room's response: random flicker of the listed materials, the room lights, and
 * a timed hand-off to the end screen. Start darkens all listed materials, so they stay unlit until
 * Flicker lights them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EmissionMaterialBlink : UsableBehaviors 
{
	
	[SerializeField]
	private float blackTime = 1.0f;
	[SerializeField]
	private float periodTime = 1.0f;
	
    [SerializeField]
    private Material mainMat;
    [SerializeField]
    private Color mainColor;
    private Color lastMainColor;

	[SerializeField]
	private List<Light> Lights;
	[SerializeField]
	private List<Color> MatColors;
	[SerializeField]
	private List<Material> Materials;
	private Dictionary<string, Color> defColors = new Dictionary<string, Color>();
	private Color lastColor;

    private MainSound mSound;

    private IEnumerator m_MainFlick;


    // Use this for initialization
    void Start () 
	{
		// Flicker later restores each material from MatColors at the same index.
		for(int i = 0 ; i < Materials.Count; i++){
			Materials[i].SetColor("_EmissionColor", Color.black);
		}
	}

    void OnEnable()
    {
        // A new enumerator is stored on each enable, so OnDisable stops exactly the one that was
        // started and the blink restarts from its first step.
        m_MainFlick = MainFlick();
        this.StartCoroutine(m_MainFlick);
    }

    void OnDisable()
    {
        this.StopCoroutine(m_MainFlick);
    }    

	//method to achieve aim on the console in the secret room!!!
	public override void Perform (MainLogic sender)
	{
		// Flicker loops without end and keeps no handle, so OnDisable's StopCoroutine does not
		// stop it.
		StartCoroutine (Flicker ());
		StartLight();
		StartCoroutine( EpicEnding() );
	}
	
	//the method to epic ending
    IEnumerator EpicEnding()
	{
		// The end screen appears two seconds after Perform: one second before the HUD's first
		// child is hidden, one more after.
		yield return new WaitForSeconds(1f);
        GUICanvasSoul.Instance.pressBuildEnd = true;
        GUICanvasSoul.Instance.transform.GetChild(0).gameObject.SetActive(false);
        yield return new WaitForSeconds(1f);
        GUICanvasSoul.Instance.InstEndScreen();
	}
	
	//start of lights in the secret room
	void StartLight()
	{
		Animation animation;
		for( int i = 0; i < Lights.Count; i ++){
			animation = Lights[i].GetComponent<Animation>();
			// Lights with an Animation play it; the others are set straight to intensity 1.
			if(animation){
			    animation.Play();
			}else{
			    Lights[i].intensity = 1f;
			}
		}
	}

	//the method of emission material
	IEnumerator Flicker()
	{
		while(true){
			// The int overload of Random.Range excludes the max, so the index is 0 to Count-1.
			// MatColors must be at least as long as Materials, and an empty list makes the
			// indexing fail.
			int randomMat = Random.Range(0, Materials.Count);
			Materials[randomMat].SetColor("_EmissionColor", Color.black);
			// One cycle is dark for blackTime, then lit for periodTime; with both at 1, a random
			// material changes state every second.
			yield return new WaitForSeconds(blackTime);
			Materials[randomMat].SetColor("_EmissionColor", MatColors[randomMat]);
			yield return new WaitForSeconds(periodTime);
		}
	}
    
    //the main blink in the secret room
    IEnumerator MainFlick()
    {
        while (true)
        {
            // The phase order is the reverse of Flicker's: lit for periodTime first, then dark for
            // blackTime.
            mainMat.SetColor("_EmissionColor", mainColor);
            yield return new WaitForSeconds(periodTime);
            mainMat.SetColor("_EmissionColor", Color.black);
            yield return new WaitForSeconds(blackTime);
        }
    }
}
