/*
 * Hands mouse and touch input that begins on this object to the InputMaster's fallback handler,
 * making it claim the button or touch. Begin handlers also register that handler with InputMaster,
 * and end handlers release both. Every callback first calls GetComponents, which fills the cached
 * handlers on first use and retries a null. ReleaseCamera releases everything the fallback handler
 * holds at once.
 */
using UnityEngine;

public class MoveCamera : IInputModule
{
    private ModularInputHandler mPropHandler;

    private InputHandler mCameraHandler;

    public override bool WantsToClaim()
    {
        return true;
    }

    /// <summary>
    /// Looks each handler up only while its cache is null, so a failed lookup is retried on the
    /// next call.
    /// </summary>
    private void GetComponents()
    {
        if (this.mPropHandler == null)
        {
            this.mPropHandler = base.GetComponent<ModularInputHandler>();
        }
        if (this.mCameraHandler == null)
        {
            this.mCameraHandler = GlobalGameObjects.InputMaster.GetFallbackInputHandler();
        }
    }

    /// <summary>
    /// Only fills the caches, then defers to the base behaviour.
    /// </summary>
    public override bool GamePadBegin(int index)
    {
        this.GetComponents();
        return base.GamePadBegin(index);
    }

    public override bool MouseBegin(int mouseBtn)
    {
        this.GetComponents();
        if (this.mCameraHandler != null)
        {
            this.mCameraHandler.ClaimMouseInput(mouseBtn);
            GlobalGameObjects.InputMaster.ClaimInputHandler(this.mCameraHandler);
        }
        return false;
    }

    public override bool TouchBegin(int fingerId)
    {
        this.GetComponents();
        Touch t;
        // Skipped if the fallback handler is missing or the finger cannot be found by id.
        if (this.mCameraHandler != null && Helper.GetTouchByFingerId(fingerId, out t))
        {
            this.mCameraHandler.ClaimTouch(t);
            GlobalGameObjects.InputMaster.ClaimInputHandler(this.mCameraHandler);
        }
        return false;
    }

    public override bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        this.GetComponents();
        this.mCameraHandler.ReleaseMouseInput(mouseBtn);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this.mCameraHandler);
        return false;
    }

    public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        this.GetComponents();
        this.mCameraHandler.ReleaseTouchInput(fingerId);
        GlobalGameObjects.InputMaster.ReleaseClaimedInput(this.mCameraHandler);
        return false;
    }

    public void ReleaseCamera()
    {
        if (this.mCameraHandler != null)
        {
            this.mCameraHandler.ReleaseAllInputs(false);
            GlobalGameObjects.InputMaster.ReleaseClaimedInput(this.mCameraHandler);
        }
    }
}
