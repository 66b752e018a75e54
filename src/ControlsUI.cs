/*
 * Runs the controls tutorial overlay. Start pauses the game, turns on vignette and blur at zero
 * strength and starts the open animation. Until OpenStop is called, a coroutine copies the public
 * float fields every frame into the UI canvas alphas and the camera effects, then freezes time.
 * Any key then starts the close pass, which copies the values until CloseStop. After that it
 * restores the default effect settings, unpauses, marks the tutorial as done, re-enables the
 * cursor and window icons, and destroys the overlay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class ControlsUI : MonoBehaviour {

    public Animator myAnimator;

    /// <summary>
    /// These values are only read here, never written, so whatever sets them from outside is what
    /// the camera and UI show.
    /// </summary>
    public float gameUICGfloat;
    public float introTextCGfloat;
    public float cameraVignettefloat;
    public float cameraBlurDownsamplefloat;
    public float cameraBlurSizefloat;
    public float cameraBlurIterationsfloat;

    GUICanvasSoul canvassoul;

    CanvasGroup gameUICanvasGroup;
    CanvasGroup introTextCanvasGroup;

    VignetteAndChromaticAberration cameraVignette;
    BlurOptimized cameraBlur;

    /// <summary>
    /// True only between the end of the open pass and the first key press, so keys during the
    /// animation do nothing.
    /// </summary>
    bool animShowed;


    bool openStop;
    bool closeStop;

    // Use this for initialization
    void Start () {
        canvassoul = GUICanvasSoul.Instance;
        gameUICanvasGroup = canvassoul.gameInterface.GetComponent<CanvasGroup>();
        introTextCanvasGroup = canvassoul.introText.GetComponent<CanvasGroup>();
        cameraVignette = Camera.main.GetComponent<VignetteAndChromaticAberration>();
        cameraBlur = Camera.main.GetComponent<BlurOptimized>();
        StartCoroutine(SetAnimation(true));
    }

    /// <summary>
    /// Makes the player stand up whenever the overlay goes away, except in the scene named
    /// "battleTest".
    /// </summary>
    public void OnDestroy()
    {
        if (Application.loadedLevelName != "battleTest")
        {
            canvassoul.GUICanvasControlController.StandUp();
        }
    }

    void Update()
    {
        // Clearing animShowed first makes sure only one close coroutine starts.
        if (Input.anyKey&&animShowed)
        {
            animShowed = false;
            StartCoroutine(SetAnimation(false));
        }
    }

    public void OpenStop()
    {
        openStop = true;
    }

    public void CloseStop()
    {
        closeStop = true;
    }

    /// <summary>
    /// WaitForEndOfFrame is not scaled by Time.timeScale, so the loop keeps running after time is
    /// frozen.
    /// </summary>
    IEnumerator SetAnimation(bool _isOpen)
    {
        if (_isOpen)
        {
            canvassoul.gamePause = true;
            cameraVignette.intensity = 0;
            cameraVignette.enabled = true;
            cameraBlur.downsample = 0;
            cameraBlur.blurSize = 0;
            cameraBlur.blurIterations = 0;
            cameraBlur.enabled = true;
            myAnimator.SetBool("Open", true);
        }
        else
        {
            // Time is resumed before the close animation starts, undoing the freeze from the open
            // pass.
            Time.timeScale = 1;
            myAnimator.SetBool("Open", false);
        }

        // Do-while applies the values at least once even if the stop flag is already set. The int
        // casts truncate, so 1.9 gives 1 downsample.
        do
        {
            gameUICanvasGroup.alpha = gameUICGfloat;
            if (canvassoul.introText != null)
            {
                introTextCanvasGroup.alpha = introTextCGfloat;
            }
            cameraVignette.intensity = cameraVignettefloat;
            cameraBlur.downsample = (int)cameraBlurDownsamplefloat;
            cameraBlur.blurSize = cameraBlurSizefloat;
            cameraBlur.blurIterations = (int)cameraBlurIterationsfloat;
            yield return new WaitForEndOfFrame();
        } while ( _isOpen ? !openStop : !closeStop);

        // One final copy after the stop flag is seen, so the last animated values are the ones
        // left in place.
        gameUICanvasGroup.alpha = gameUICGfloat;
        if (canvassoul.introText != null)
        {
            introTextCanvasGroup.alpha = introTextCGfloat;
        }
        cameraVignette.intensity = cameraVignettefloat;
        cameraBlur.downsample = (int)cameraBlurDownsamplefloat;
        cameraBlur.blurSize = cameraBlurSizefloat;
        cameraBlur.blurIterations = (int)cameraBlurIterationsfloat;

        if (_isOpen)
        {
            Time.timeScale = 0;
            animShowed = true;
        }
        else
        {
            cameraVignette.enabled = false;
            // Resets the effects to fixed strengths after disabling them; no values are captured
            // at Start.
            cameraVignette.intensity = 3.5f;
            cameraBlur.enabled = false;
            cameraBlur.downsample = 1;
            cameraBlur.blurSize = 3;
            cameraBlur.blurIterations = 2;
            canvassoul.gamePause = false;
            canvassoul.controlsTutorialIsOver = true;
            canvassoul.GUICanvasPlayerLogic.Selector.CursorRendererEnabled = true;
            canvassoul.GetWindowIconsController.GetEquipmentIcon.SetActive(true);
            canvassoul.GetWindowIconsController.GetBuildIcon.SetActive(true);
            Destroy(gameObject);
        }
    }
}
