/*
 * Drives the pause menu. Start localizes six PauseUILine labels and subscribes to their press,
 * hover and unpress events. The handlers then continue, restart, toggle the controls window, or
 * run a two-step quit with a yes/no confirmation. Only one line is tracked as pressed at a time,
 * in m_PrevPressedButton: pressing a line slides it right by lineActiveX and slides the previous
 * one back, and that line's Unpressed event closes whatever it had opened. Restarting or quitting
 * disables the lines, resets Time.timeScale and hands the scene change to GUICanvasSoul, unloading
 * the scene databases around that call.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PauseUI : MonoBehaviour
{
	#region Serialized Variables

	[SerializeField] PauseUILine m_ContinueButton;
	[SerializeField] PauseUILine m_OptionsButton;
	[SerializeField] PauseUILine m_ControlsButton;
	[SerializeField] PauseUILine m_QuitButton;
	[SerializeField] PauseUILine m_QuitYesButton;
	[SerializeField] PauseUILine m_QuitNoButton;
	/// <summary>
	/// Highlight that is reparented onto whichever line the pointer enters; m_SelectorPosition is
	/// its local offset inside that line.
	/// </summary>
	[SerializeField] RectTransform m_Selector;
	[SerializeField] GameObject m_ControlsWindow;

	[SerializeField] Vector3 m_SelectorPosition = Vector3.zero;
	/// <summary>
	/// Horizontal shift added to a pressed line and removed when it is unpressed; for example, 20
	/// moves a line from x 0 to 20 and later back to 0.
	/// </summary>
	[SerializeField] float lineActiveX;

	#endregion



	#region Private Variables

	/// <summary>
	/// The one line currently shown shifted, or null; ButtonPressed and ButtonUnpressed keep it in
	/// step with the offsets they apply.
	/// </summary>
	PauseUILine m_PrevPressedButton;

	#endregion



	/// <summary>
	/// Runs once, setting upper-cased localized labels and wiring the events. If the player is dead
	/// and a MultiplayerWindow exists, neither continue branch runs and that line keeps the text it
	/// already had.
	/// </summary>
	private void Start()
	{
		//If the player is alive
		if (!GUICanvasSoul.Instance.playerIsDead)
			m_ContinueButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:continue").ToUpper());
		else if (!MultiplayerWindow.instance)
			m_ContinueButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:restart").ToUpper());
			
		m_OptionsButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:options").ToUpper());
		m_ControlsButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:controls").ToUpper());
		m_QuitButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:quit").ToUpper());
		m_QuitYesButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:yes").ToUpper());
		m_QuitNoButton.SetText(LocalizationSystem.GetInstance().GetText("PauseMenu:no").ToUpper());
		
		m_ContinueButton.PressedHandlerEvent += PressedContinue;
		m_OptionsButton.PressedHandlerEvent += PressedOptions;
		m_ControlsButton.PressedHandlerEvent += PressedControls;
		m_QuitButton.PressedHandlerEvent += PressedQuit;
		m_QuitYesButton.PressedHandlerEvent += PressedQuitYes;
		m_QuitNoButton.PressedHandlerEvent += PressedQuitNo;
		
		// All six lines share MouseEnter, which receives the hovered line as its argument.
		m_ContinueButton.MouseEnterHandlerEvent += MouseEnter;
		m_OptionsButton.MouseEnterHandlerEvent += MouseEnter;
		m_ControlsButton.MouseEnterHandlerEvent += MouseEnter;
		m_QuitButton.MouseEnterHandlerEvent += MouseEnter;
		m_QuitYesButton.MouseEnterHandlerEvent += MouseEnter;
		m_QuitNoButton.MouseEnterHandlerEvent += MouseEnter;
		
		// Only Quit and Controls react to being unpressed: their handlers hide the yes/no pair or
		// the controls window when another line is pressed.
		m_QuitButton.UnpressedHandlerEvent += UnpressedQuit;
		m_ControlsButton.UnpressedHandlerEvent += UnpressedControls;
	}



	/// <summary>
	/// Alive, this simply unpauses. Dead, the same line reads restart: it locks the menu, clears
	/// the databases and reloads the active scene. Time.timeScale is set back to 1 because it is a
	/// global setting that persists across scene loads.
	/// </summary>
	public void PressedContinue()
	{
		if (!GUICanvasSoul.Instance.playerIsDead)
			GUICanvasSoul.Instance.SetPause(false);
		else
		{
			ButtonsSetInteractable(false);
			ClearDataBases();
			Time.timeScale = 1;
			GUICanvasSoul.Instance.ChangeScene(SceneManager.GetActiveScene().name, 0);
		}
	}

	public void PressedOptions()
	{ ButtonPressed(m_OptionsButton); }

	/// <summary>
	/// Toggles the controls window, and the line's pressed offset follows the window's state.
	/// </summary>
	public void PressedControls()
	{
		if (m_ControlsWindow.activeSelf)
		{
			m_ControlsWindow.SetActive(false);
			ButtonUnpressed(m_ControlsButton);
		}
		else
		{
			m_ControlsWindow.SetActive(true);
			ButtonPressed(m_ControlsButton);
		}
	}

	/// <summary>
	/// The first press shows Yes and No and marks Quit as pressed; a second press hides them and
	/// unpresses Quit. Both buttons are tested together, so if only one were visible the else
	/// branch would show both.
	/// </summary>
	public void PressedQuit()
	{
		if (m_QuitYesButton.gameObject.activeSelf && m_QuitNoButton.gameObject.activeSelf)
		{
			m_QuitYesButton.gameObject.SetActive(false);
			m_QuitNoButton.gameObject.SetActive(false);
			
			ButtonUnpressed(m_QuitButton);
		}
		else
		{
			m_QuitYesButton.gameObject.SetActive(true);
			m_QuitNoButton.gameObject.SetActive(true);
			
			ButtonPressed(m_QuitButton);
		}
	}

	/// <summary>
	/// In single player, a save named Save1 is deleted only when the player logic reports death; in
	/// multiplayer, the window's cancel runs instead. Both paths then lock the menu and load
	/// MainMenu. Here the databases are cleared after ChangeScene is requested, whereas
	/// PressedContinue clears them before.
	/// </summary>
	public void PressedQuitYes()
	{
		ButtonPressed(m_QuitYesButton);
		if (!MultiplayerWindow.instance)
		{
			if (GUICanvasSoul.Instance.GUICanvasPlayerLogic.IsDead) //if player is dead
				GameSaveSystem.SaveManager.GetInstance().Deleting("Save1");
		}
		else
			MultiplayerWindow.instance.CancelGameButton();
		ButtonsSetInteractable(false);
		Time.timeScale = 1;
		GUICanvasSoul.Instance.ChangeScene("MainMenu", 0);
		ClearDataBases();
	}

	/// <summary>
	/// Unloads the databases on the live InitializeScene instance first, then shuts the singleton
	/// down.
	/// </summary>
	void ClearDataBases()
	{
		Singleton<InitializeScene>.GetInstance().UnloadAllDataBases();
		Singleton<InitializeScene>.ShutDown();
	}

	/// <summary>
	/// Pressing No first unpresses the previous line (normally Quit, whose handler already hides
	/// Yes and No), then hides the pair explicitly; No itself stays recorded as pressed.
	/// </summary>
	public void PressedQuitNo()
	{ 
		ButtonPressed(m_QuitNoButton);
		m_QuitYesButton.gameObject.SetActive(false);
		m_QuitNoButton.gameObject.SetActive(false);
	}



	#region Button Delegates

	/// <summary>
	/// Shifts the new line before unpressing the previous one, so pressing the same line twice nets
	/// out. With the line at x 20 and lineActiveX 20, it goes to 40, is unpressed back to 20, and
	/// is recorded again.
	/// </summary>
	void ButtonPressed(PauseUILine p_Button)
	{
		Vector3 l_Position = p_Button.rectLocalPosition;
		l_Position.x += lineActiveX;
		p_Button.rectLocalPosition = l_Position;
		
		ButtonUnpressed(m_PrevPressedButton);
		
		m_PrevPressedButton = p_Button;
	}

	/// <summary>
	/// Null is accepted, so the first press, with nothing recorded, does nothing here. It clears
	/// m_PrevPressedButton whichever line is passed, and it calls Unpressed so that line's own
	/// close handler runs.
	/// </summary>
	void ButtonUnpressed(PauseUILine p_Button)
	{
		if (p_Button == null)
			return;
		
		Vector3 l_Position = p_Button.rectLocalPosition;
		l_Position.x -= lineActiveX;
		p_Button.rectLocalPosition = l_Position;
		
		p_Button.Unpressed();
		m_PrevPressedButton = null;
	}
		
	void UnpressedQuit()
	{
		m_QuitYesButton.gameObject.SetActive(false);
		m_QuitNoButton.gameObject.SetActive(false);
	}

	void UnpressedControls()
	{ m_ControlsWindow.SetActive(false); }

	/// <summary>
	/// SetParent keeps the world position, but localPosition is overwritten right after, so the
	/// selector always sits at the same offset inside the hovered line.
	/// </summary>
	void MouseEnter(PauseUILine p_Button)
	{
		m_Selector.transform.SetParent(p_Button.transform);
		m_Selector.localPosition = m_SelectorPosition;
	}

	#endregion
	
	/// <summary>
	/// Yes and No are changed only while both are visible; when hidden they keep their current
	/// interactable state.
	/// </summary>
	void ButtonsSetInteractable(bool p_Flag)
	{
		m_ContinueButton.SetInteractable(p_Flag);
		m_OptionsButton.SetInteractable(p_Flag);
		m_ControlsButton.SetInteractable(p_Flag);
		m_QuitButton.SetInteractable(p_Flag);
		
		if (m_QuitYesButton.gameObject.activeSelf && m_QuitNoButton.gameObject.activeSelf)
		{
			m_QuitNoButton.SetInteractable(p_Flag);
			m_QuitYesButton.SetInteractable(p_Flag);
		}
	}
}
