/*
 * Base for the draggable debug windows. Each window registers itself with OnScreenWindowManager
 * when it starts and removes itself when destroyed. Draw reserves space for the title, calls the
 * subclass's DrawWindow, and adds a Hide button. Gamepad moves go to the selected element, which
 * returns the element that becomes selected next.
 */
using UnityEngine;

public abstract class OnScreenWindow : MonoBehaviour
{
    private bool _show;
    public OnScreenElement firstSelected = null;
    public OnScreenElement selected = null;

    public abstract string windowTitle { get; }
    protected abstract void DrawWindow();

    [HideInInspector]
    public Rect rect = new Rect(20, 20, 100, 100);
    [HideInInspector]
    public int windowId = -1;

    protected OnScreenWindow()
    {
    }

    [HideInInspector]
    public bool show
    {
        get
        {
            return _show;
        }
        // OnWindowOpened and OnWindowClosed run only when the value actually changes.
        set
        {
            if (_show == value)
            {
                return;
            }

            _show = value;
            if (_show)
            {
                OnWindowOpened();
            }
            else
            {
                OnWindowClosed();
            }
        }
    }

    /// <summary>
    /// Must run before the directional and click methods, which use selected without a null check.
    /// </summary>
    public void GamepadSelect()
    {
        if (firstSelected != null)
        {
            firstSelected.OnGamepadActive();
            selected = firstSelected;
        }
    }

    public void GamepadInputUp()
    {
        selected = selected.GamepadInput(GamePadDirection.Up);
    }

    public void GamepadInputDown()
    {
        selected = selected.GamepadInput(GamePadDirection.Down);
    }

    public void GamepadInputLeft()
    {
        selected = selected.GamepadInput(GamePadDirection.Left);
    }

    public void GamepadInputRight()
    {
        selected = selected.GamepadInput(GamePadDirection.Right);
    }

    public void GamepadInputClick()
    {
        selected.OnGamepadClick();
    }

    /// <summary>
    /// Depends on OnScreenWindowManager.instance already being set, which the manager's Awake does.
    /// </summary>
    protected void Start()
    {
        OnScreenWindowManager.instance.RegisterWindow(this);
    }

    protected virtual void OnDestroy()
    {
        OnScreenWindowManager.instance.UnregisterWindow(this);
    }

    public void Draw()
    {
        GUILayout.BeginVertical();
        GUILayout.Space(OnScreenWindowManager.TITLE_HEIGHT - GUI.skin.window.border.top / 2 + 10);
        DrawWindow();
        if (GUILayout.Button("Hide", GUILayout.Height(OnScreenWindowManager.BUTTON_HEIGHT)))
        {
            show = false;
        }
        GUILayout.EndVertical();
        GUI.DragWindow();
    }

    public bool IsInputOnGUI(Vector3 inputPosition)
    {
        // Input positions count y upward from the bottom of the screen and GUI rects count it
        // downward from the top, so y is flipped before the test.
        return rect.Contains(new Vector2(inputPosition.x, Screen.height - inputPosition.y));
    }

    protected virtual void OnWindowOpened() { }
    protected virtual void OnWindowClosed() { }
}
