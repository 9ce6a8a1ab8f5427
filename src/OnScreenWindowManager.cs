/*
 * Single manager for the debug windows: it tracks every registered OnScreenWindow and handles
 * gamepad navigation between them. While the main window is highlighted, Up and Down move a focus
 * index over the registered windows and Click opens the focused one. After that, gamepad input
 * goes to that window until Hide returns control to the main window. Most gamepad methods do
 * nothing while no window, the main one included, is visible.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenWindowManager : MonoBehaviour
{
    /// <summary>
    /// Computed once, from the screen size at class initialisation. The division is on integers, so
    /// a height of 1080 gives 67, not 67.5.
    /// </summary>
    public static readonly float BUTTON_HEIGHT = Screen.height / 16;
    public static readonly int TITLE_HEIGHT = (int)(BUTTON_HEIGHT / 3);
    public static readonly float SCROLLBAR_WIDTH = Screen.width / 70;

    private bool mGamePadInput = false;
    private OnScreenInputModule mInputModule;

    [HideInInspector]
    public bool showWindowManager = false;

    public float gamepadDragSpeed = 10;
    private List<OnScreenWindow> windows;
    private Rect mMainWindowRect;
    private bool mGamepadMainWindowHighligted = true;
    private OnScreenWindow mHighlightedWindow = null;
    private int focusedButton;

    public static OnScreenWindowManager instance { get; private set; }

    public OnScreenWindowManager()
    {
    }

    /// <summary>
    /// Its setter uses mInputModule, which Start assigns, so it must not be set before Start.
    /// </summary>
    public bool GamePadInput
    {
        get { return mGamePadInput; }
        set
        {
            mGamePadInput = value;
            mInputModule.enabled = mGamePadInput;
        }
    }

    protected void Awake()
    {
        // Only the first manager becomes the instance; a later duplicate removes this component.
        if (instance == null)
        {
            instance = this;

            this.windows = new List<OnScreenWindow>();
            this.mMainWindowRect = new Rect(20, 20, Screen.width / 4, 20);

            if (Debug.isDebugBuild)
            {
                Config.EnableCheats(true);
                GlobalGameObjects.Cheats.EnableCheats(true);
            }
        }
        else
        {
            Destroy(this);
        }
    }

    protected void Start()
    {
        this.mInputModule = GetComponent<OnScreenInputModule>();
        this.mInputModule.enabled = false;
    }

    public void RegisterWindow(OnScreenWindow window)
    {
        // Places the window at random fully on screen, then hides it until opened.
        window.rect.x = UnityEngine.Random.Range(0, Screen.width - window.rect.width);
        window.rect.y = UnityEngine.Random.Range(0, Screen.height - window.rect.height);
        window.show = false;
        this.windows.Add(window);
    }

    public void UnregisterWindow(OnScreenWindow window)
    {
        this.windows.Remove(window);
    }

    public bool InputIsOnWindow(Vector3 input)
    {
        // The main window counts only while it is shown.
        if (showWindowManager && this.mMainWindowRect.Contains(new Vector2(input.x, Screen.height - input.y)))
            return true;

        foreach (OnScreenWindow window in windows)
        {
            if (!window.show)
                continue;
            if (window.IsInputOnGUI(input))
                return true;
        }
        return false;
    }

    public void HighlightWindow(OnScreenWindow window)
    {
        mGamepadMainWindowHighligted = false;
        mHighlightedWindow = window;
        mHighlightedWindow.GamepadSelect();

        if (!mHighlightedWindow.show)
            mHighlightedWindow.show = true;
    }

    /// <summary>
    /// With countMainWindow false, only registered windows are counted; left and right input passes
    /// that and also needs a highlighted window.
    /// </summary>
    private bool HasVisibleWindows(bool countMainWindow = true)
    {
        foreach (OnScreenWindow window in windows)
        {
            if (window.show)
                return true;
        }
        if (countMainWindow)
            return showWindowManager;
        return false;
    }

    public void GamepadInputHighlightMainWindow()
    {
        if (!HasVisibleWindows()) return;
        mGamepadMainWindowHighligted = true;
        mHighlightedWindow = null;
    }

    public void GamepadInputUp()
    {
        if (!HasVisibleWindows()) return;
        if (mGamepadMainWindowHighligted)
        {
            // The focus index is held between 0 and the last window index; with 4 windows,
            // pressing Down at index 3 keeps it at 3.
            focusedButton = focusedButton > 0 ? focusedButton - 1 : 0;
        }
        else
        {
            mHighlightedWindow.GamepadInputUp();
        }
    }

    public void GamepadInputDown()
    {
        if (!HasVisibleWindows()) return;
        if (mGamepadMainWindowHighligted)
        {
            focusedButton = focusedButton < this.windows.Count - 1 ? focusedButton + 1 : this.windows.Count - 1;
        }
        else
        {
            mHighlightedWindow.GamepadInputDown();
        }
    }

    public void GamepadInputLeft()
    {
        if (!HasVisibleWindows(false) || mHighlightedWindow == null) return;
        mHighlightedWindow.GamepadInputLeft();
    }

    public void GamepadInputRight()
    {
        if (!HasVisibleWindows(false) || mHighlightedWindow == null) return;
        mHighlightedWindow.GamepadInputRight();
    }

    public void GamepadInputClick()
    {
        if (!HasVisibleWindows()) return;
        if (mGamepadMainWindowHighligted)
        {
            // Opens the focused window, hands gamepad input to it, and resets the focus index for
            // the next return to the main window.
            HighlightWindow(windows[focusedButton]);
            focusedButton = 0;
        }
        else
        {
            mHighlightedWindow.GamepadInputClick();
        }
    }

    public void GamepadInputToggleWindows()
    {
        // Hiding the manager also closes every window it has registered.
        if (showWindowManager)
        {
            showWindowManager = false;
            foreach (OnScreenWindow window in windows)
            {
                window.show = false;
            }
            GamepadInputHighlightMainWindow();
        }
        else
        {
            showWindowManager = true;
            GamepadInputHighlightMainWindow();
        }
    }

    public void GamepadInputHide()
    {
        if (!HasVisibleWindows()) return;
        // On the main window, Hide closes the manager and flips gamepad input mode; on a
        // sub-window it closes that window and goes back to the main one.
        if (mGamepadMainWindowHighligted)
        {
            showWindowManager = false;
            GamePadInput = !GamePadInput;
        }
        else
        {
            mHighlightedWindow.show = false;
            GamepadInputHighlightMainWindow();
        }
    }

    public void GamepadInputDrag(Vector2 direction)
    {
        if (!HasVisibleWindows()) return;
        if (mGamepadMainWindowHighligted)
        {
            // Movement is scaled by RealTimesystem.RealDeltaTime rather than Time.deltaTime; with
            // a speed of 10 and a full stick, the window moves 10 units for each unit of that
            // delta.
            mMainWindowRect.x += direction.x * gamepadDragSpeed * RealTimesystem.RealDeltaTime;
            mMainWindowRect.y += direction.y * gamepadDragSpeed * RealTimesystem.RealDeltaTime;
        }
        else
        {
            mHighlightedWindow.rect.x += direction.x * gamepadDragSpeed * RealTimesystem.RealDeltaTime;
            mHighlightedWindow.rect.y += direction.y * gamepadDragSpeed * RealTimesystem.RealDeltaTime;
        }
    }
}
