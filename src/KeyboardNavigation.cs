/*
 * Turns mouse and keyboard input into calls on the ControlController of the same object every
 * frame. The actor faces the cursor, moves relative to the camera's yaw, uses objects under the
 * cursor, attacks, shoots, throws and dodges, and GUICanvasSoul windows open from hotkeys. A
 * coroutine started in Start refreshes the player's screen position, which the facing angle is
 * measured from, every second. Mouse button changes are also published through the MouseAction
 * events.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Класс добавляющий управление действиями с помощью компьютерной мыши
/// </summary>
public class KeyboardNavigation : MonoBehaviour
{
    #region EXPOSED_MEMBERES
    /// <summary>
    /// Объект сенсорной панели значения которых кобудет изменяться из класса
    /// </summary>
    public GameObject canvasSoulObject;

    #endregion

    #region PRIVATE_MEMBERS
    /// <summary>
    /// Компонент объекта в котором возможно осуществить навигацию (Игрок, андроид)
    /// </summary>
    private ControlController controlController;

    #endregion

    #region EVENT_LIST

    /// <summary>
    /// Down and up events fire once per button change; the plain events fire every frame the button
    /// is held.
    /// </summary>
    public delegate void MouseAction();
    public event MouseAction leftMouseEvent;
    public event MouseAction rightMouseEvent;

    public event MouseAction leftMouseDownEvent;
    public event MouseAction rightMouseDownEvent;

    public event MouseAction leftMouseUpEvent;
    public event MouseAction rightMouseUpEvent;

    public delegate void KeyUpHandler(KeyCode p_KeyCode);
    /// <summary>
    /// Raised when B is pressed down, before the build window opens.
    /// </summary>
    public event KeyUpHandler KeyUpEvent;

    #endregion

    #region PRIVATE_MEMBERS

    /// <summary>
    /// Угол поворота в градусах в зависимости от расположения курсора
    /// </summary>
    private float angle;

    /// <summary>
    /// Интенсивность хода для воспроизведение нужнй анимации (Ходьба, бег)
    /// </summary>
    private float intesivity;

    private GUICanvasSoul canvassoul;
    

    private Vector3 moveDirection = Vector3.zero;
    private Vector3 playerScreenPosition = Vector3.zero;
    private Vector2 screenRes = Vector2.zero;

    /// <summary>
    /// Set when the right button goes down. Releasing it throws only while it is still set, and a
    /// shot clears it.
    /// </summary>
    private bool rmPressed;

    #endregion

    /// <summary>
    /// Filled in Start with Alpha1..Alpha8, which select inventory slots 0..7.
    /// </summary>
    private List<KeyCode> inventorySlotCodes = new List<KeyCode>(); 

	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Start()
	{
	    controlController = GetComponent<ControlController>();
	    if (!controlController)
	    {
	        Debug.LogError("ControlController didn't found. Please add ControlController component into the object.");
	    }
        else if (Application.loadedLevelName != "battleTest")
	    {
            // Outside the "battleTest" level the actor starts lying down. There, it stands at
            // once, which the movement block in Update requires.
            controlController.SetLie();
	    }
	    else
	    {
            controlController.standed = true;
	    }

        canvassoul = GUICanvasSoul.Instance;
        RefreshPlayerScreenPosition();
	    StartCoroutine("CheckResolutionChange");

        for (int i = 0; i < 8; i++)
        {
            inventorySlotCodes.Add(KeyCode.Alpha1 + i);
        }
	}


    /// <summary>
    /// В случае существенного изменения разрешения экрана, запускается процедура перерасчета расположения курсора
    /// </summary>
	private System.Collections.IEnumerator CheckResolutionChange()
	{
		while (true)
		{
			RefreshPlayerScreenPosition();
			yield return new WaitForSeconds(1f);
		}
	}

    /// <summary>
    /// Пересчитывает расположения курсора
    /// </summary>
	private void RefreshPlayerScreenPosition()
	{
		screenRes.x = Screen.width;
		screenRes.y = Screen.height;
		// Converts the player's world position to screen pixels through the main camera.
		playerScreenPosition = transform.position;
		playerScreenPosition = Camera.main.WorldToScreenPoint(playerScreenPosition);
	}

    /// <summary>
    /// Логика управления. Ходьба, атака.
    /// Все функиции реализованы с помощью ControlController
    /// </summary>
    private void Update()
    {
        // While a build is finishing, all input is skipped, Escape included.
        if (canvassoul.pressBuildEnd)
        {
            return;
        }

        //задействована ли клавиша Esacape для вызова или вызакрытия вкладки "Пауза"
        if (Input.GetKeyDown(KeyCode.Escape) && canvassoul.controlsTutorialIsOver)
        {

			// With no windows open, Escape toggles the pause; otherwise it closes the last opened
			// window. The special window is closed in both cases.
			if (canvassoul.IsNoOpenWindows())
			{
				if (!canvassoul.gamePause) {
					canvassoul.SetPause (true);
				} else {
					canvassoul.SetPause (false);
				}
			} else {
				canvassoul.CloseLastOpenedWindow ();
			}
			canvassoul.CloseSpecialWindow ();
		}

        if (!canvassoul.gamePause && !canvassoul.consoleOpen)
		{
            //Направление перемещения
            moveDirection.x = Input.GetAxisRaw("Horizontal");
            moveDirection.y = 0;
            moveDirection.z = Input.GetAxisRaw("Vertical");

            if (controlController && controlController.standed)
            {
                //поворачивает всю тушку в завимисимости от положения курсора
                //передает угол в функцию Transform.rotation
                intesivity = Mathf.Clamp01(intesivity + Time.deltaTime * (moveDirection.sqrMagnitude != 0 ? 4 : -4));
                // Angle from screen-up to the cursor, in degrees: 57.29578 converts radians. A
                // cursor level and to the right gives 90°. Down-left at (-100, -100) gives atan(1)
                // = 45, plus 180 below = 225.
                angle = Mathf.Atan((Input.mousePosition.x - playerScreenPosition.x)/
                                   (Input.mousePosition.y - playerScreenPosition.y))*57.29578f;

                if (Input.mousePosition.y < playerScreenPosition.y)
                    angle = angle + 180;


                controlController.Rotation(angle);

                float moveAngle = GetMoveAngle();
                if (moveDirection != Vector3.zero)
                {
                    // Replaces raw axes with a unit vector at the camera-adjusted move angle, so
                    // diagonals are not faster and "up" follows the camera.
                    moveDirection.x = Mathf.Sin(float.IsNaN(moveAngle) ? 0 : moveAngle*Mathf.Deg2Rad);
                    moveDirection.z = Mathf.Cos(float.IsNaN(moveAngle) ? 0 : moveAngle*Mathf.Deg2Rad);
                }
                controlController.Move(moveDirection, intesivity);

                // Movement direction relative to facing, folded so backward motion mirrors
                // forward. Relative 135 becomes 315, then -45, giving -0.5; relative 180 becomes
                // 0.
                var legAngle = float.IsNaN(moveAngle) ? 0 : moveAngle - angle;
                legAngle -= CameraMovement.Instance.transform.rotation.eulerAngles.y;
                if (Mathf.Abs(legAngle) >= 90) legAngle += 180;
                if (Mathf.Abs(legAngle) >= 270) legAngle -= 360;

                if (Mathf.Abs(legAngle) >= 90) legAngle -= 180;

                // Divided by 90 and clamped to ±0.9 before smoothing in SetLegOrientation.
                controlController.SetLegOrientation(Mathf.Clamp(legAngle / 90, -0.9f, 0.9f));
                //Лкм - основная атака
                if (Input.GetMouseButtonDown(0))
                {
                    RaycastHit hit;
                    // Looks up to 30 units along the cursor ray, only on the Usable, Build and
                    // Door layers.
                    int layerMask = LayerMask.GetMask("Usable", "Build", "Door");
                    var isOpenWindow = !canvassoul.IsNoOpenWindows();

                    // While a window is open, the click skips object use and falls through to
                    // attacking or shooting.
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 30, layerMask) && !isOpenWindow)
                    {
                        if (hit.transform.gameObject.layer != 10)
                        {
                            var usable =
                                (Usable)ComponentSeeker.FindComponentInGameObject(hit.collider.gameObject, typeof(Usable), 
                                                                                   ComponentSeeker.SeekPriority.Child);
                            usable.Use(controlController.actorLogic);
                        }
                        else if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 30, layerMask))
                        {
                            var usable =
                                (Usable)ComponentSeeker.FindComponentInGameObject(hit.collider.gameObject, typeof(Usable),
                                                                                   ComponentSeeker.SeekPriority.Child);
                            usable.Use(controlController.actorLogic);
                        }
                    }
                    else if (!rmPressed)
                    {
                        // Without a pending right-button aim, a left click starts the held attack
                        // that Attack(false) ends on release.
                        controlController.Attack(true);
                    }
                    else if (controlController.actorLogic.GetEquipment.GetWeaponBalance().range)
                    {
                        // With aim pending and a ranged weapon, the shot targets the Ground point
                        // under the cursor. rmPressed is cleared so the release does not also
                        // throw.
                        int groundMask = LayerMask.GetMask("Ground");
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 30, groundMask))
                        {
                            controlController.Shoot(hit.point);
                        }
                        rmPressed = false;
                    }

                    if (leftMouseDownEvent != null)
                    {
                        leftMouseDownEvent();
                    }
                }

                if (Input.GetMouseButtonDown(1))
                {
                    if (rightMouseDownEvent != null)
                    {
                        rightMouseDownEvent();
                    }
                    rmPressed = true;
                }

                if (Input.GetMouseButton(1))
                {
                    if (rightMouseEvent != null)
                    {
                        rightMouseEvent();
                    }
                }

                if (Input.GetMouseButton(0))
                {
                    if (leftMouseEvent != null)
                    {
                        leftMouseEvent();
                    }
                }

                if (Input.GetMouseButtonUp(1))
                {
                    if (rmPressed)
                        controlController.Throw(true);
                    if (rightMouseUpEvent != null)
                    {
                        rightMouseUpEvent();
                    }
                    rmPressed = false;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    // Releasing the left button clears the held state, so no further attacks
                    // chain.
                    controlController.Attack(false);
                    if (leftMouseUpEvent != null)
                    {
                        leftMouseUpEvent();
                    }
                }

                //кувырок
                if (Input.GetKeyDown(KeyCode.Space) && controlController.canDodge)
                {
                    // Uses the camera-adjusted unit direction computed above; with no input it is
                    // zero, and the dodge then goes backward.
                    controlController.Dodge(moveDirection);
                }

                if (Input.GetKeyDown(KeyCode.M))
                {
                    canvassoul.ShowMapWindow();
                }

                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    canvassoul.ShowMapWindow();
                }

                // Any key held during tutorial step 0 advances the tutorial.
                if (Singleton<TutorialSystem>.IsInstance() &&
                    Singleton<TutorialSystem>.GetInstance().currentStep == 0 &&
                    Input.anyKey)
                {
                    Singleton<TutorialSystem>.GetInstance().NextStep(true);
                }
            }

            // Hotkeys work only after the controls tutorial, while alive and not typing text.
            if (canvassoul.controlsTutorialIsOver && !controlController.actorLogic.IsDead
                                                  && !canvassoul.textInput)
				HotKeyUpdate ();
		}
        else
        {
            // Paused or with the console open, Move still runs with zero intensity, so the
            // velocity becomes zero.
            controlController.Move(moveDirection, 0);
        }
	}

    private void HotKeyUpdate()
	{
		if (Input.GetKeyDown(KeyCode.B))
		{
		    if (KeyUpEvent != null)
		    {
		        KeyUpEvent(KeyCode.B);
		    }
            canvassoul.GetWindowIconsController.GetBuildIcon.InstantiateBuild();
		}
		
		if (Input.GetKeyDown(KeyCode.C))
		{
            canvassoul.GetWindowIconsController.GetCraftIcon.InstantiateCraft();
		}
		
		if (Input.GetKeyDown(KeyCode.V))
		{
            canvassoul.GetWindowIconsController.GetEquipmentIcon.InstantiateEquipment();
		}
		
		// F acts on key release, unlike the B, C and V keys above.
		if (Input.GetKeyUp(KeyCode.F))
		    canvassoul.GUICanvasPlayerLogic.UseItemFromHotKey();

		for (int i = 0; i < inventorySlotCodes.Count; i++)
		{
			if (Input.GetKeyDown(inventorySlotCodes[i]) )
			{
				// Key i selects slot i of the inventory UI.
				InventorySlot slot = canvassoul.GUICanvasInventoryUI.GetSlotList[i];
				canvassoul.GUICanvasInventoryUI.SlotSelected(true, slot);
			}
		}


	    if (Input.GetKeyUp(KeyCode.Q))
	    {
            // Q and E rotate the camera by 90° in opposite directions on release.
            CameraMovement.Instance.ChangeRotation(90);
	    }
        if (Input.GetKeyUp(KeyCode.E))
	    {
            CameraMovement.Instance.ChangeRotation(-90);
	    }
    }

    private float GetMoveAngle()
	{	
		// Example: right only (x 1, z 0) gives atan(+∞) = 90. With a camera yaw of 45 that becomes
		// 135. Back-left (-1, -1) gives 45 + 180 = 225, and negative results are raised by 360.
		float angle = Mathf.Atan (moveDirection.x/moveDirection.z) * 57.29578f;
		angle += CameraMovement.Instance.transform.rotation.eulerAngles.y;
		if (moveDirection.z < 0) angle += 180;
		if (angle < 0) angle += 360;
		return angle;
	}
}
