/*
 * Debug window with buttons that set Time.timeScale to 0, 1, 2, 3, 5, 10 or 15. The buttons are
 * linked as a vertical chain for gamepad navigation, and the chosen button is shown green while
 * every other one turns red. Setting 0 pauses anything that checks the time scale, such as the
 * experience bubbles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OnScreenTime : OnScreenWindow
{
    private List<PresetButton> mButtons;

    public OnScreenTime()
    {
    }

    public override string windowTitle
    {
        get
        {
            return "Time";
        }
    }

    protected void Awake()
    {
        mButtons = new List<PresetButton>();
        mButtons.Add(new PresetButton(0f, PresetButton_Click));
        mButtons.Add(new PresetButton(1f, PresetButton_Click, true));
        mButtons.Add(new PresetButton(2f, PresetButton_Click));
        mButtons.Add(new PresetButton(3f, PresetButton_Click));
        mButtons.Add(new PresetButton(5f, PresetButton_Click));
        mButtons.Add(new PresetButton(10f, PresetButton_Click));
        mButtons.Add(new PresetButton(15f, PresetButton_Click));

        for (int i = 0; i < mButtons.Count; i++)
        {
            if (i > 0)
                mButtons[i].gamepadNeighbours.Add(GamePadDirection.Up, mButtons[i - 1]);
            if (i < mButtons.Count - 1)
                mButtons[i].gamepadNeighbours.Add(GamePadDirection.Down, mButtons[i + 1]);
        }

        firstSelected = mButtons[0];
        // Each button row is counted as BUTTON_HEIGHT plus 12, with one extra row for the Hide
        // button that the base Draw adds: at BUTTON_HEIGHT 67 the height is 79 times 8 plus 20,
        // which is 652.
        rect = new Rect(0, 0, Screen.width / 4, (OnScreenWindowManager.BUTTON_HEIGHT + 12) * (mButtons.Count + 1) + 20);
    }

    private void PresetButton_Click(PresetButton btn)
    {
        foreach (PresetButton peer in mButtons)
        {
            peer.color = (btn == peer ? Constant.Color.green : Constant.Color.red);
        }
        Time.timeScale = btn.timeScale;
    }

    protected override void DrawWindow()
    {
        GUILayout.BeginVertical();

        foreach (PresetButton btn in mButtons)
        {
            btn.Draw();
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// Wraps the caller's callback so the click hands over the pressed button, which carries its
    /// own time scale.
    /// </summary>
    internal class PresetButton : OnScreenButton
    {
        public PresetButton(float timeScale, Action<PresetButton> callback, bool active = false)
        {
            this.timeScale = timeScale;
            this.text = timeScale + "x";
            this.color = (active ? Constant.Color.green : Constant.Color.red);
            this.callback = () =>
            {
                callback(this);
            };
        }

        public float timeScale { get; private set; }
    }
}
