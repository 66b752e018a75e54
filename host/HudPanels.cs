// The HUD's panels, small windows and screens as the scene and prefab files would hold them.
using UnityEngine;
using UnityEngine.UI;
using static Host.Scenes;

namespace Host
{
    public static class HudPanels
    {
        /// <summary>Adds the panels, small windows, screens and their prefabs to the play scene's HUD.</summary>
        public static void Build(GUICanvasSoul soul, GameObject hud, GameObject gameInterface, WindowIconsController icons)
        {
            // These prefabs are registered by path and are created only when something requests
            // them, not while the HUD is built.
            Engine.RegisterPrefab("Prefabs/UI/MapWindow/MapScrollView", MapScrollView);
            Engine.RegisterPrefab("Prefabs/UI/MapWindow/Slider", MapSlider);
            Engine.RegisterPrefab("Prefabs/UI/Mind/MindWindow", MindWindow);

            GameObject console = Ui("Console", gameInterface.transform);
            var consoleController = console.AddComponent<ConsoleController>();
            // The console window is kept as a template; InstConsole, wired to the button below, is
            // the entry point the button uses.
            consoleController.consoleWindow = Engine.Asset(ConsoleWindow);
            consoleController.lineOffsetX = 10f;
            HudButton(console, "Button", "Textures/UI/icon_console", consoleController, "InstConsole");

            GameObject tab = Ui("Tab", gameInterface.transform);
            var tabController = tab.AddComponent<TabWindowController>();
            HudButton(tab, "Button", "Textures/UI/icon_tab", tabController, "OpenTab");
            GameObject tabWindow = Ui("TabWindow", tab.transform);
            tabWindow.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            Label(Ui("Text", tabWindow.transform), "Controls:hint", false);
            // The tab window starts inactive, and its controller reaches it only through
            // myTabWindow, since it is not found by name.
            tabWindow.SetActive(false);
            tabController.myTabWindow = tabWindow;

            // the messages panel (GameScene's object): its inspector values
            var messages = gameInterface.GetComponentInChildren<MessagesPanel>();
            // The panel was created by GameScene.Hud before this Build runs; without it
            // GetComponentInChildren returns null and these assignments throw.
            messages.timeActive = 5f;
            messages.offsetY = 4f;
            // With these values at most 5 message lines show at once, and each stays for 5
            // seconds.
            messages.maxElements = 5;

            // Effect icons are created from the EffectIcon template, which carries its own Effect
            // tooltip.
            Ui("Effects", gameInterface.transform).AddComponent<EffectsPanelController>().EffectObject = Engine.Asset(EffectIcon);

            // The pop-up, death, shuteye and end-screen templates are stored on GUICanvasSoul,
            // which holds the HUD's shared windows.
            soul.popUpWindow = Engine.Asset(PopUpWindow);
            Set(soul, "deathMessage", Engine.Asset(DeathMessage));
            Set(soul, "shuteyeWindow", Engine.Asset(ShuteyeWindow));
            Set(soul, "endScreen", Engine.Asset(EndScreen));
        }

        /// <summary>The value of PopUpController's private PopUpType enum with this name, for its CurrentPopUpType field.</summary>
        public static object PopUpType(string name)
        {
            // The enum is private, so it is found through reflection; GetNestedType returns null
            // when no non-public type has that name, and Enum.Parse is case-sensitive and throws
            // when the name is not one of its members. The result is a boxed enum value that Set
            // writes into the field.
            return System.Enum.Parse(typeof(PopUpController).GetNestedType("PopUpType", System.Reflection.BindingFlags.NonPublic), name);
        }

        static Button HudButton(GameObject parent, string name, string sprite, Object target, string method, params object[] args)
        {
            // Button is expected to give the object an Image, which the next line looks up and
            // fills with the sprite loaded from the path.
            Button button = Button(parent, name, target, method, args);
            button.GetComponent<Image>().sprite = Resources.Load<Sprite>(sprite);
            return button;
        }

        static Text TextChild(GameObject parent, string name)
        {
            // The returned Text sits on a new child with the given name.
            return Ui(name, parent.transform).AddComponent<Text>();
        }

        // ------------------------------------------------------------ console

        static GameObject ConsoleWindow()
        {
            GameObject window = Ui("ConsoleWindow", null);
            window.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            var consoleWindow = window.AddComponent<ConsoleWindow>();
            // The console's line template is a bare object with a Text, built by an inline
            // factory.
            consoleWindow.consoleMessage = Engine.Asset(() => { GameObject line = Ui("Line", null); line.AddComponent<Text>(); return line; });
            consoleWindow.logRect = (RectTransform)Ui("Log", window.transform).transform;
            // The close button calls CloseWindow on this window's ConsoleWindow.
            HudButton(window, "Close", "Textures/UI/button_close", consoleWindow, "CloseWindow");

            GameObject input = Ui("Input", window.transform);
            var field = input.AddComponent<InputField>();
            var enter = input.AddComponent<ConsoleEnter>();
            enter.consoleWindow = consoleWindow;
            Set(enter, "myInputField", field);
            // Ending an edit in the input field calls NewMessage on ConsoleEnter by name.
            field.onEndEdit.AddPersistentListener(enter, "NewMessage");
            return window;
        }

        // ------------------------------------------------------------ map window parts

        static GameObject MapScrollView()
        {
            GameObject view = Ui("MapScrollView", null);
            view.AddComponent<Image>();
            var scroll = view.AddComponent<Map.MapScrollView>();
            // The scroll view's content is its Content child's RectTransform.
            scroll.content = (RectTransform)Ui("Content", view.transform).transform;
            return view;
        }

        static GameObject MapSlider()
        {
            GameObject go = Ui("Slider", null);
            var slider = go.AddComponent<Slider>();
            // The handle's RectTransform is assigned first, and then the handle object receives
            // its Image.
            slider.handleRect = (RectTransform)Ui("Handle", go.transform).transform;
            slider.handleRect.gameObject.AddComponent<Image>();
            return go;
        }

        // ------------------------------------------------------------ mind window and effect icons

        static GameObject MindWindow()
        {
            GameObject window = Ui("MindWindow", null);
            window.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/mind_bg");
            // The mind window's text lives on its Text child.
            window.AddComponent<MindClasses.MindWindow>();
            TextChild(window, "Text");
            return window;
        }

        static GameObject EffectIcon()
        {
            GameObject icon = Ui("EffectIcon", null);
            icon.AddComponent<Image>();
            icon.AddComponent<EffectIcon>();
            var animator = icon.AddComponent<Animator>();
            animator.AddState("Shown");
            animator.AddState("Expiring");
            // Shown goes to Expiring when the Expiring parameter is true and returns when it is
            // false; neither state is given a length.
            animator.AddTransition("Shown", "Expiring", null, "Expiring", true);
            animator.AddTransition("Expiring", "Shown", null, "Expiring", false);
            animator.defaultState = "Shown";
            Set(icon.AddComponent<PopUpController>(), "CurrentPopUpType", PopUpType("Effect"));
            return icon;
        }

        // ------------------------------------------------------------ tooltip

        static GameObject PopUpWindow()
        {
            GameObject window = Ui("PopUpWindow", null);
            // The tooltip background comes from the Interface folder, unlike the other windows,
            // which load from Textures/UI.
            window.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Interface/popup_bg_48");
            var popUp = window.AddComponent<PopUpUIWindow>();
            Set(popUp, "fontRegular", Resources.Load<Font>("Fonts/Brandon_reg"));
            Set(popUp, "offsetX", 10f);
            Set(popUp, "minDescWidth", 200f);
            Set(popUp, "bgBasicEndOffset", 10f);
            Set(popUp, "bgAdditionalEndOffset", 10f);
            // The name text uses the bold font, while the regular font is kept in fontRegular.
            popUp.nameText = TextChild(window, "Name");
            popUp.nameText.font = Resources.Load<Font>("Fonts/Brandon_bld");
            Set(popUp, "nameTextRect", popUp.nameText.transform);

            GameObject additional = Ui("AdditionalInfo", window.transform);
            // AdditionalInfo and Resources both start inactive, so a new tooltip shows only its
            // name until PopUpUIWindow turns these parts on.
            additional.SetActive(false);
            Set(popUp, "additionalInfoObject", additional);
            GameObject resources = Ui("Resources", additional.transform);
            resources.SetActive(false);
            Set(popUp, "resourcesObject", resources);
            Set(popUp, "resourcesRect", resources.transform);
            popUp.resWoodText = TextChild(resources, "Wood");
            popUp.resStoneText = TextChild(resources, "Stone");
            popUp.resLeatherText = TextChild(resources, "Leather");
            popUp.resIronText = TextChild(resources, "Iron");
            popUp.descText = TextChild(additional, "Description");
            Set(popUp, "descTextRect", popUp.descText.transform);
            // Each part yields a capitalized child and three members named after it, for example
            // durability gives the child Durability and the members durabilityText,
            // durabilityTextRect and durabilityTextObject. Every one of these children starts
            // inactive.
            foreach (string part in new[] { "durability", "damage", "equip", "cook" })
            {
                Text text = TextChild(additional, char.ToUpper(part[0]) + part.Substring(1));
                text.gameObject.SetActive(false);
                Set(popUp, part + "Text", text);
                Set(popUp, part + "TextRect", text.transform);
                Set(popUp, part + "TextObject", text.gameObject);
            }
            return window;
        }

        // ------------------------------------------------------------ screens

        static GameObject DeathMessage()
        {
            GameObject screen = Ui("DeathMessage", null);
            screen.AddComponent<Image>().color = Color.black;
            var death = screen.AddComponent<DeathMessage>();
            // DeathMessage receives a buttonDelayTime of 1.
            Set(death, "buttonDelayTime", 1f);
            death.labelText = TextChild(screen, "Label");
            death.labelRect = (RectTransform)death.labelText.transform;
            death.daysCountText = TextChild(screen, "DaysCount");
            death.daysCountRect = (RectTransform)death.daysCountText.transform;
            // Both buttons call ButtonOnClick, passing 0 for Restart and 1 for Quit, and each
            // label is a Text child of its button.
            death.restartText = TextChild(HudButton(screen, "Restart", "Textures/UI/button_bg", death, "ButtonOnClick", 0).gameObject, "Text");
            death.quitText = TextChild(HudButton(screen, "Quit", "Textures/UI/button_bg", death, "ButtonOnClick", 1).gameObject, "Text");
            return screen;
        }

        static GameObject ShuteyeWindow()
        {
            GameObject window = Ui("ShuteyeWindow", null);
            window.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/UI/window_bg");
            var shuteye = window.AddComponent<ShuteyeWindow>();
            Set(shuteye, "title", TextChild(window, "Title"));
            Set(shuteye, "description", TextChild(window, "Description"));
            Set(shuteye, "timer", TextChild(window, "Timer"));
            return window;
        }

        static GameObject EndScreen()
        {
            GameObject screen = Ui("EndScreen", null);
            // Alpha 0 makes the end screen invisible when it is created.
            screen.AddComponent<CanvasGroup>().alpha = 0f;
            // AlphaChanger holds the black image and the logo image, which are set just below.
            var changer = screen.AddComponent<AlphaChanger>();
            Image black = Ui("Black", screen.transform).AddComponent<Image>();
            black.color = Color.black;
            Image logo = Ui("Logo", screen.transform).AddComponent<Image>();
            logo.sprite = Resources.Load<Sprite>("Textures/UI/logo");
            Set(changer, "blackImage", black);
            Set(changer, "logoImage", logo);
            return screen;
        }
    }
}
