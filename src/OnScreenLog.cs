/*
 * Collects every Unity log message into a list shared by all instances, newest first and capped at
 * 100, and shows it in a debug window that can be folded, saved or cleared. Messages arrive
 * through Application.logMessageReceived, and each new one rebuilds the gamepad links between the
 * fold and remove buttons of all messages. Button callbacks only set flags or queue entries, and
 * Update applies them, so the message list and window size never change while DrawWindow walks
 * them. Each LogMessage draws its own wrapped text box and reports through DrawMessage's return
 * value whether its remove button was pressed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class OnScreenLog : OnScreenWindow
{
    private const int MAX_NUMBER_OF_MESSAGES = 100;

    private bool mSaveLogs = true;
    private bool mWindowActive = false;
    /// <summary>
    /// Set by the Show Logs button; Update copies it into mWindowActive and resizes the window, so
    /// the change takes effect between GUI passes.
    /// </summary>
    private bool mTmpWindowActive = false;

    private OnScreenButton btnShowLog;
    private OnScreenButton btnSaveLog;
    private OnScreenButton btnClearLog;
    /// <summary>
    /// Messages whose remove button was pressed during drawing; removing them in the draw loop
    /// would shift the indices it is walking.
    /// </summary>
    private Queue<LogMessage> mMessageRemovals = new Queue<LogMessage>();

    public OnScreenScrollArea scrollArea;

    public OnScreenLog()
    {
    }

    /// <summary>
    /// Static, so the collected messages are kept across instances of the window and can be read by
    /// every one of them.
    /// </summary>
    private static List<LogMessage> mMessages = new List<LogMessage>();

    public override string windowTitle
    {
        get
        {
            return "Log (" + mMessages.Count + ")";
        }
    }

    private void Awake()
    {
        Application.logMessageReceived += OnLogMessageReceived;

        if (mWindowActive)
            rect = new Rect(20, 20, Screen.width / 2f, Screen.height / 1.75f);
        else
            rect = new Rect(20, 20, Screen.width / 5f, Screen.height / 5.5f);

        btnShowLog = new OnScreenButton()
        {
            text = "Show Logs",
            color = (mWindowActive ? Constant.Color.green : Constant.Color.red),
            callback = () =>
            {
                mTmpWindowActive = !mTmpWindowActive;
            }
        };

        btnSaveLog = new OnScreenButton()
        {
            text = "Save Logs",
            color = (mSaveLogs ? Constant.Color.green : Constant.Color.red),
            callback = () =>
            {
                mSaveLogs = !mSaveLogs;
                btnSaveLog.color = (mSaveLogs ? Constant.Color.green : Constant.Color.red);
            }
        };

        btnClearLog = new OnScreenButton()
        {
            text = "Clear Logs",
            callback = () =>
            {
                mMessages.Clear();
            }
        };

        scrollArea = new OnScreenScrollArea() { updateRect = true };
        scrollArea.customGamepadHandler = ScrollArea_GamepadInput;

        btnShowLog.gamepadNeighbours.Add(GamePadDirection.Right, btnSaveLog);
        btnShowLog.gamepadNeighbours.Add(GamePadDirection.Down, scrollArea);

        btnSaveLog.gamepadNeighbours.Add(GamePadDirection.Left, btnShowLog);
        btnSaveLog.gamepadNeighbours.Add(GamePadDirection.Right, btnClearLog);
        btnSaveLog.gamepadNeighbours.Add(GamePadDirection.Down, scrollArea);

        btnClearLog.gamepadNeighbours.Add(GamePadDirection.Left, btnSaveLog);
        btnClearLog.gamepadNeighbours.Add(GamePadDirection.Down, scrollArea);

        scrollArea.gamepadNeighbours.Add(GamePadDirection.Up, btnClearLog);

        firstSelected = btnShowLog;
    }

    private OnScreenElement ScrollArea_GamepadInput(GamePadDirection direction)
    {
        if (direction == GamePadDirection.Left)
        {
            // Moving left from the scroll area jumps to the remove button of the first message,
            // newest first, whose row overlaps the area's visible height; otherwise null is
            // returned.
            foreach (LogMessage message in mMessages)
            {
                Rect scrollRect = scrollArea.rect;
                Rect foldRect = message.btnRemove.rect;

                bool visible = true;
                visible &= (foldRect.y + foldRect.height) >= scrollRect.y;
                visible &= foldRect.y <= (scrollRect.y + scrollRect.height);
                if (visible)
                    return message.btnRemove;
            }
        }
        return null;
    }

    protected override void OnDestroy()
    {
        // Unsubscribing stops the static log event from calling into this component after it is
        // destroyed.
        Application.logMessageReceived -= OnLogMessageReceived;
        base.OnDestroy();
    }

    private void OnLogMessageReceived(string message, string stackTrace, LogType type)
    {
        if (mSaveLogs)
        {
            // Messages containing "NO LOG" are never stored, and while saving is switched off
            // nothing is stored at all.
            if (message.Contains("NO LOG"))
            {
                return;
            }
            // Inserting at index 0 keeps the newest message on top; when the count passes 100, the
            // oldest one at the end is dropped.
            mMessages.Insert(0, new LogMessage(type, message, stackTrace, this));
            if (mMessages.Count > MAX_NUMBER_OF_MESSAGES)
                mMessages.RemoveAt(mMessages.Count - 1);

            BuildGamepadTree();
        }
    }

    protected void Update()
    {
        // Applies removals queued by DrawWindow on earlier GUI passes.
        while (mMessageRemovals.Count > 0)
            mMessages.Remove(mMessageRemovals.Dequeue());

        if (mWindowActive != mTmpWindowActive)
        {
            mWindowActive = mTmpWindowActive;
            btnShowLog.color = (mWindowActive ? Constant.Color.green : Constant.Color.red);
            if (mWindowActive)
            {
                rect.width = Screen.width / 2f;
                rect.height = Screen.height / 1.75f;
            }
            else
            {
                rect.width = Screen.width / 5f;
                rect.height = Screen.height / 5.5f;
            }
        }
    }

    protected override void DrawWindow()
    {
        GUILayout.BeginHorizontal();
        btnShowLog.Draw();
        if (mWindowActive)
        {
            btnSaveLog.Draw();
            btnClearLog.Draw();
        }
        GUILayout.EndHorizontal();

        if (mWindowActive)
        {
            scrollArea.Begin();
            for (int i = 0; i < mMessages.Count; i++)
            {
                // The message box is narrowed by the scrollbar width plus 50 so the row, including
                // its two buttons, fits inside the window.
                bool removeMessage = mMessages[i].DrawMessage(rect.width - OnScreenWindowManager.SCROLLBAR_WIDTH - 50);
                if (removeMessage)
                    mMessageRemovals.Enqueue(mMessages[i]);
            }
            scrollArea.End();
        }
    }

    /// <summary>
    /// Links each message's fold and remove buttons to each other and to the same buttons of the
    /// messages above and below, for gamepad navigation. It is run after each new message and each
    /// remove click, because indices shift as the list changes.
    /// </summary>
    public void BuildGamepadTree()
    {
        // Clear everything
        foreach (LogMessage message in mMessages)
        {
            message.btnFold.gamepadNeighbours.Clear();
            message.btnRemove.gamepadNeighbours.Clear();
        }

        for (int i = 0; i < mMessages.Count; i++)
        {
            LogMessage message = mMessages[i];

            // Button-button relations
            message.btnFold.gamepadNeighbours.Add(GamePadDirection.Right, message.btnRemove);
            message.btnRemove.gamepadNeighbours.Add(GamePadDirection.Left, message.btnFold);
            // Moving right from a remove button goes back to the scroll area, which in turn moves
            // left to a visible remove button.
            message.btnRemove.gamepadNeighbours.Add(GamePadDirection.Right, scrollArea);

            // Button-message relations
            if (i > 0)
            {
                message.btnFold.gamepadNeighbours.Add(GamePadDirection.Up, mMessages[i - 1].btnFold);
                message.btnRemove.gamepadNeighbours.Add(GamePadDirection.Up, mMessages[i - 1].btnRemove);
            }

            if (i < mMessages.Count - 1)
            {
                message.btnFold.gamepadNeighbours.Add(GamePadDirection.Down, mMessages[i + 1].btnFold);
                message.btnRemove.gamepadNeighbours.Add(GamePadDirection.Down, mMessages[i + 1].btnRemove);
            }
        }
    }

    private class LogMessage
    {
        public LogMessage(LogType _logType, string _message, string _stackTrace, OnScreenLog _window)
        {
            logType = _logType;
            message = _message;
            stackTrace = _stackTrace;
            window = _window;
            foldout = false;

            btnFold = new LogMessageButton(window.scrollArea)
            {
                text = ">",
                callback = () =>
                {
                    foldout = !foldout;
                },
                updateRect = true
            };

            btnRemove = new LogMessageButton(window.scrollArea)
            {
                text = "x",
                updateRect = true
            };
        }

        public LogType logType { get; private set; }
        public bool foldout { get; private set; }
        public string message { get; private set; }
        public string stackTrace { get; private set; }
        public LogMessageButton btnFold { get; private set; }
        public LogMessageButton btnRemove { get; private set; }
        public OnScreenLog window { get; private set; }

        /// <summary>
        /// Draws one message row as a wrapped text box followed by the fold and remove buttons, and
        /// returns true when the remove button's callback ran during this call.
        /// </summary>
        public bool DrawMessage(float maxWidth)
        {
            bool removeMessage = false;
            float buttonSize = OnScreenWindowManager.BUTTON_HEIGHT;

            GUILayout.BeginHorizontal(GUILayout.Width(maxWidth));

            // GUI.skin.box is shared by all GUI code, so its word wrap and alignment are set here
            // only for this box and restored straight after.
            bool oldWordWrap = GUI.skin.box.wordWrap;
            TextAnchor oldAlignment = GUI.skin.box.alignment;
            GUI.skin.box.wordWrap = true;
            GUI.skin.box.alignment = TextAnchor.UpperLeft;

            // When folded out, the stack trace is appended after a blank line; the text is wrapped
            // to the box width, which leaves room for two square buttons of BUTTON_HEIGHT.
            string content = message + (foldout ? "\n\n" + stackTrace : string.Empty);
            content = Wrap(content, maxWidth - 2 * buttonSize);
            GUILayout.Box(content, GUILayout.Width(maxWidth - 2 * buttonSize));

            GUI.skin.box.wordWrap = oldWordWrap;
            GUI.skin.box.alignment = oldAlignment;

            btnFold.Draw();
            // The callback is rebuilt each draw so it writes this call's removeMessage local. It
            // also moves gamepad selection back to the window's first element and rebuilds the
            // links.
            btnRemove.callback = () =>
            {
                removeMessage = true;
                if (window.selected != null)
                {
                    window.selected.OnGamepadInactive();
                    window.selected = window.firstSelected;
                    window.selected.OnGamepadActive();
                }
                window.BuildGamepadTree();
            };
            btnRemove.Draw();

            GUILayout.EndHorizontal();
            return removeMessage;
        }

        /// <summary>
        /// Breaks each line of the content where it stops fitting the box width, measuring with
        /// GUI.skin.box. If a box fits 10 characters, a 25 character line is cut after 10, and
        /// because the 15 character remainder is still too wide the method calls itself, which cuts
        /// it again to 10 and 5.
        /// </summary>
        private string Wrap(string content, float maxWidth)
        {
            string result = string.Empty;
            using (StringReader reader = new StringReader(content))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string fitting = line;
                    float minWidth, maxWidthOut;
                    GUI.skin.box.CalcMinMaxWidth(new GUIContent(fitting), out minWidth, out maxWidthOut);
                    // Drops characters from the end until the piece fits, measuring again after
                    // each removal.
                    while (minWidth > maxWidth)
                    {
                        fitting = fitting.Substring(0, fitting.Length - 1);
                        GUI.skin.box.CalcMinMaxWidth(new GUIContent(fitting), out minWidth, out maxWidthOut);
                    }

                    // The part that fits goes on one line and the remainder on the next; if the
                    // result is still too wide, it is wrapped again.
                    line = fitting + "\n" + line.Substring(fitting.Length);
                    GUI.skin.box.CalcMinMaxWidth(new GUIContent(line), out minWidth, out maxWidthOut);
                    if (minWidth > maxWidth)
                        line = Wrap(line, maxWidth);

                    result = result + line + "\n";
                }
            }
            // Removes the newline added after the last line.
            return result.Length > 0 ? result.Substring(0, result.Length - 1) : result;
        }

        private Color GetColorForType(LogType type)
        {
            switch (type)
            {
                case LogType.Log:
                    return Constant.Color.white;
                case LogType.Warning:
                    return Constant.Color.yellow;
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                    return Constant.Color.red;
                default:
                    return Constant.Color.white;
            }
        }

        public class LogMessageButton : OnScreenButton
        {
            private OnScreenScrollArea parentArea;

            public LogMessageButton(OnScreenScrollArea parentArea)
            {
                this.parentArea = parentArea;
            }

            /// <summary>
            /// Scrolls the parent area by the gap between the area's top and this button's top, so
            /// a button 240 pixels below the area's top raises the scroll position by 240 and comes
            /// into view.
            /// </summary>
            public override void OnGamepadActive()
            {
                base.OnGamepadActive();
                parentArea.scrollPosition.y -= parentArea.rect.y - rect.y;
            }
        }
    }
}
