/*
 * Shows a message object that slides from a hidden to a visible position, stays for a set time,
 * slides back and destroys itself. A subclass calls Initialize with the MessageSystem, may call
 * AddInputComponents to make the object tappable, then calls StartMessage. StartMessage chains
 * three coroutines: FadeIn, then UpdateMessage counting the visible time down, then FadeOut, which
 * ends in RemoveMessage. mIsFading is true only while a slide runs, and OnTapped checks it so a
 * tap can cut the visible time short but never interrupts a slide.
 */
using UnityEngine;
using System.Collections;

public class ImportantMessage : MonoBehaviour
{
    #region Constants


    private const float TIME_TO_FADE_MESSAGE = 0.33f;


    #endregion

    #region Local Vars


    protected MessageSystem mMessageSystem;

    private Vector3 mHiddenPosition = Constant.Vector3.zero;
    private Vector3 mVisiblePosition = Constant.Vector3.zero;

    private float mTimeVisible = 0.0f;
    private bool mIsFading = false;


    #endregion

    #region Public Functions


    public virtual void Initialize(MessageSystem messageSystem)
    {
        mMessageSystem = messageSystem;
    }


    #endregion

    #region Protected Functions


    /// <summary>
    /// Puts the object on the layer named UI, adds the input handlers and a BoxCollider of the
    /// given size, and routes the end of a tap to OnTapped.
    /// </summary>
    protected void AddInputComponents(Vector3 size)
    {
        gameObject.layer = LayerMask.NameToLayer("UI");
        ModularInputHandler modularInputHandler = gameObject.AddComponent<ModularInputHandler>();
        modularInputHandler.SetPriority(13000.0f);
        ButtonInputHandler buttonInputHandler = gameObject.AddComponent<ButtonInputHandler>();
        buttonInputHandler.OnInputEnd += OnTapped;
        buttonInputHandler.ShouldBounce(false);
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.size = size;
    }

    /// <summary>
    /// Ends the visible time so the message fades out.
    /// </summary>
    protected virtual void OnTapped()
    {
        // Zeroing the remaining time lets UpdateMessage's loop exit on its next check and start
        // FadeOut; a tap during either slide changes nothing.
        if (!mIsFading)
        {
            mTimeVisible = 0.0f;
        }
    }


    #endregion

    #region Private Functions


    protected void StartMessage(Vector3 hiddenPosition, Vector3 visiblePosition, float timeVisible)
    {
        mHiddenPosition = hiddenPosition;
        mVisiblePosition = visiblePosition;
        mTimeVisible = timeVisible;
        StartCoroutine(FadeIn());
    }

    /// <summary>
    /// Fades the message in.
    /// </summary>
    private IEnumerator FadeIn()
    {
        mIsFading = true;
        float timer = 0.0f;
        while (timer < TIME_TO_FADE_MESSAGE)
        {
            // Clamping makes the last step land exactly on 1: with 0.33 s and 0.1 s frames the
            // values are about 0.30, 0.61, 0.91, then 1.0.
            timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, TIME_TO_FADE_MESSAGE);
            float value = timer/TIME_TO_FADE_MESSAGE;
            transform.position = Vector3.Lerp(mHiddenPosition, mVisiblePosition, value);
            yield return null;
        }
        mIsFading = false;
        StartCoroutine(UpdateMessage());
    }

    /// <summary>
    /// Update the current message and enqueues the fade out coroutine when necessary.
    /// </summary>
    private IEnumerator UpdateMessage()
    {
        // A timeVisible of zero or less skips the wait and starts FadeOut in the same frame FadeIn
        // ends.
        while (mTimeVisible > 0.0f)
        {
            mTimeVisible -= RealTimesystem.RealDeltaTime;
            yield return null;
        }
        StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Fades the message out.
    /// </summary>
    private IEnumerator FadeOut()
    {
        mIsFading = true;
        float timer = 0.0f;
        while (timer < TIME_TO_FADE_MESSAGE)
        {
            timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, TIME_TO_FADE_MESSAGE);
            float value = timer/TIME_TO_FADE_MESSAGE;
            transform.position = Vector3.Lerp(mVisiblePosition, mHiddenPosition, value);
            yield return null;
        }
        mIsFading = false;
        RemoveMessage();
    }

    protected virtual void RemoveMessage()
    {
        StopAllCoroutines();
        Destroy(gameObject);
    }


    #endregion
}
