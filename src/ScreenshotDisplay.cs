/*
 * Creates a screenshot button under this object, pins it to the lower-right screen corner and
 * slides it sideways off the right edge or back in. Hide and show requests are counted rather than
 * toggled, and one coroutine at a time moves the button each frame until it rests at the visible
 * or hidden position. When the state handler enters a transition while the ghost-hunt tutorial is
 * active or done, the button switches to the ghost sprite.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotDisplay : MonoBehaviour
{
    public Sprite buttonSprite = null;
    public Sprite ghostButtonSprite = null;

    private GameObject mButton;
    private Vector3 mPositionVisible = Constant.Vector3.zero;
    private Vector3 mPositionHidden = Constant.Vector3.zero;
    /// <summary>
    /// Outstanding DisableButton calls; the button slides out while this is above zero, so two
    /// hides need two EnableButton calls before it returns.
    /// </summary>
    private int mHideCounter;
    /// <summary>
    /// Running movement coroutine, or null when idle, so MoveButton never starts a second one.
    /// </summary>
    private IEnumerator mMoveAction;

    public void SetGhostCameraMode(bool ghost)
    {
        if (mButton != null)
        {
            SpriteRenderer sr = mButton.GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                if (ghost)
                {
                    sr.sprite = ghostButtonSprite;
                }
                else
                {
                    sr.sprite = buttonSprite;
                }
            }
        }
    }

    void Start()
    {
        GlobalGameObjects.StateHandler.OnStateChanged += OnStateChanged;

        Sprite sprite = buttonSprite;

        mButton = BasicButton.CreateButton("ScreenshotButton", sprite, TakeScreenshot, transform);
        mButton.AddComponent<MoveCamera>();
        // Scales the button by the device density, which ScreenData clamps to 0.75–1.0.
        mButton.transform.localScale = Constant.Vector3.one * 0.3f * ScreenData.densityScale;
        
        GamePadButtonHint gamePadButtonHint = mButton.AddComponent<GamePadButtonHint>();
        gamePadButtonHint.button = GamePadButton.kButtonLeftShoulderUpper;
        gamePadButtonHint.spriteOffset = new Vector3(-0.35f, -0.5f, -0.20f);
        gamePadButtonHint.scale = Constant.Vector3.one * 0.8f;
        gamePadButtonHint = mButton.AddComponent<GamePadButtonHint>();
        gamePadButtonHint.button = GamePadButton.kButtonRightShoulderUpper;
        gamePadButtonHint.spriteOffset = new Vector3(0.35f, -0.5f, -0.20f);
        gamePadButtonHint.scale = Constant.Vector3.one * 0.8f;

        Vector3 lowerLeftCorner = ScreenHelper.GetScreenLowerLeftCorner(true);
        Vector3 upperRightCorner = ScreenHelper.GetScreenUpperRightCorner(true, true);

        SpriteRenderer spriteRenderer = mButton.GetComponent<SpriteRenderer>();

        mPositionVisible = new Vector3(upperRightCorner.x, lowerLeftCorner.y, 3f);
        // Moves the centre inward by the sprite's half-size plus a small margin so the whole
        // sprite stays on screen.
        mPositionVisible.x -= (spriteRenderer.bounds.extents.x + 0.025f);
        mPositionVisible.y += (spriteRenderer.bounds.extents.y + 0.08f);
        mButton.transform.position = mPositionVisible;

        mPositionHidden = mPositionVisible;
        // Places the hidden x beyond the right edge by the half-width plus 0.25, so the sprite is
        // fully out of view.
        mPositionHidden.x = ScreenHelper.GetScreenUpperRightCorner(false, true).x + spriteRenderer.bounds.extents.x + 0.25f;
    }

    void TakeScreenshot()
    {
        GlobalGameObjects.ScreenshotManager.TakeScreenshot(Camera.main.pixelWidth, Camera.main.pixelHeight, Camera.main);
    }

    public void EnableButton()
    {
        // Clamped at zero so surplus EnableButton calls can't cancel a later hide.
        mHideCounter = Mathf.Max(mHideCounter - 1, 0);
        MoveButton();
    }

    public void DisableButton()
    {
        ++mHideCounter;
        MoveButton();
    }

    private void MoveButton()
    {
        // A running coroutine rereads mHideCounter every frame, so it follows the new count
        // without being restarted.
        if (mMoveAction == null)
        {
            mMoveAction = UpdateVisibility();
            StartCoroutine(mMoveAction);
        }
    }

    public GameObject GetButton()
    {
        return mButton;
    }

    IEnumerator UpdateVisibility()
    {
        float speed = 1.5f;

        // The loop ends only when x sits exactly on an end point, which the snapping below
        // guarantees; with the counter at zero and the button already visible, one pass moves it
        // left, snaps it back and exits.
        do
        {
            yield return null;

            if (mHideCounter > 0)
            {
                // Moves right at 1.5 units per second of RealTimesystem.RealDeltaTime, clamping to
                // the hidden position on overshoot.
                mButton.transform.position += Constant.Vector3.right * RealTimesystem.RealDeltaTime * speed;
                if (mButton.transform.position.x > mPositionHidden.x)
                {
                    mButton.transform.position = mPositionHidden;
                }
            }
            else
            {
                mButton.transform.position += Constant.Vector3.left * RealTimesystem.RealDeltaTime * speed;
                if (mButton.transform.position.x < mPositionVisible.x)
                {
                    mButton.transform.position = mPositionVisible;
                }
            }
        }
        while (mButton.transform.position.x > mPositionVisible.x && mButton.transform.position.x < mPositionHidden.x);
        mMoveAction = null;
    }

    void OnStateChanged(StateHandler.State oldState, StateHandler.State newState)
    {
        if (newState == StateHandler.State.Transition)
        {
            Tutorial.TutorialState state = TutorialSystem.GetInstance().GetTutorialState<AdventureGhostHunt>();
            if (state == Tutorial.TutorialState.kStateActive || state == Tutorial.TutorialState.kStateDone)
            {
                SetGhostCameraMode(true);
            }
        }
    }
}
