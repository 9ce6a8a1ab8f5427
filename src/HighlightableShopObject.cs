using System.Collections;
using UnityEngine;

/// <summary>
/// A bunch of caused that are common to all shop objects such as the steroids and the tutorial arrow.
/// </summary>
public abstract class HighlightableShopObject : MonoBehaviour
{
	/// <summary>
	/// Non-null means a gamepad cursor exists; AddHighlight reuses it instead of creating another.
	/// </summary>
	protected GameObject mHighlightEffect;							//!< trigger for highlight coroutine

	protected IEnumerator mRunningCoroutine;						//!< Keeps a reference to the running bounce corouting

	protected Vector3 mDefaultScale;								//!< The default scale of the object to be animated on bounces

	private string mShouldStartCoroutine = null;					//!< activate highlight

	private Coroutine mHighlightCoroutine;							//!< highlight coroutine

	private bool mIsScaledUp; 										//!< Is this scaled up?

	private const float BOUNCE_FACTOR = 1.1f; 						//!< Bounce a little bit bigger

	/// <summary>
	/// Subclasses give the world-size box that the cursor corners and badge are placed against.
	/// </summary>
	public abstract Vector3 GetAbsoluteSize ();

	public virtual void Start()
	{
		// Captured once; a zero scale means not yet captured, and the bounce methods fall back to
		// the current scale.
		mDefaultScale = this.transform.localScale;
	}

	/// <summary>
	/// Adds the highlight effect. Highlight effect is a cursor when a gamepad is active, otherwise a continuous bounce
	/// </summary>
	public void AddHighlight()
	{
		// Any connected gamepad switches the highlight from bouncing to a corner cursor.
		bool gamePadActive = GamePadController.GetActiveGamePads().Count > 0;

		if( gamePadActive )
		{
			if( mHighlightEffect != null )
			{
				// StartCoroutine fails on an inactive object, so every start is guarded by the
				// active checks.
				if( gameObject.activeInHierarchy && gameObject.activeSelf )
				{
					StartCoroutine( "UpdateHighlightScale" );
				}
				return;
			}

			GameObject cursor = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs","GamepadCursor");
			mHighlightEffect = (GameObject)Instantiate( cursor, Constant.Vector3.zero, Constant.Quaternion.identity );

			mHighlightEffect.transform.parent = this.transform;

			mHighlightEffect.layer = LayerID.UI;
			// A tiny negative z draws the cursor just in front of the object.
			mHighlightEffect.transform.localPosition = new Vector3( 0, 0, -0.00002f );
			mHighlightEffect.transform.localScale = Constant.Vector3.one;
			mHighlightEffect.transform.localRotation = Constant.Quaternion.identity;

			if( isActiveAndEnabled )
			{
				mHighlightCoroutine = StartCoroutine( CursorInputHandler.Wobble( mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true), false ) );
			}

			if( gameObject.activeInHierarchy && gameObject.activeSelf )
			{
				StartCoroutine( "UpdateHighlightScale" );
			}
			else
			{
				// When inactive, the corners are placed once without the coroutine so the cursor
				// is correct when shown.
				SpriteRenderer[] sr = mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true);
				Transform[] children = new Transform[sr.Length];
				for( int i = 0; i < sr.Length; ++i )
				{
					children[i] = sr[i].transform;
				}

				ScaleHighlightChildren( children );
			}
		}
		else
		{
			if( gameObject.activeInHierarchy && gameObject.activeSelf )
			{
				StartCoroutine( "ContinuallyBounce" );
			}
			else
			{
				// Deferred: Update starts the bounce once the object is active and updating.
				mShouldStartCoroutine = "ContinuallyBounce";
			}
		}
	}

	protected virtual void Update()
	{
		if( !string.IsNullOrEmpty( mShouldStartCoroutine ) )
		{
			StartCoroutine( mShouldStartCoroutine );
			// Set to empty rather than null; IsNullOrEmpty treats both as nothing pending.
			mShouldStartCoroutine = string.Empty;
		}
	}

	protected virtual void OnEnable()
	{
		// Enabling drops all running bounces and, below, restarts the cursor animations and resets
		// the scale.
		StopAllCoroutines();

		if( mHighlightEffect != null )
		{
			StartCoroutine( "UpdateHighlightScale" );
			mHighlightCoroutine = StartCoroutine( CursorInputHandler.Wobble( mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true), false ) );
		}

		if( mDefaultScale.sqrMagnitude > 0 )
		{
			transform.localScale = mDefaultScale;
		}
	}

	protected virtual void OnDestroy()
	{
		// Reset highlight - next update we want to make a new highlight decision
		if( !Config.applicationHasQuit &&
			GlobalGameObjects.ShopHud != null &&
			GlobalGameObjects.ShopHud.GetGamePadInputHandler() != null )
		{
			GlobalGameObjects.ShopHud.GetGamePadInputHandler().ResetHighlights();
		}
	}

	protected IEnumerator UpdateHighlightScale( )
	{
		// Re-places the corners every frame for half a second so they follow size changes while
		// the layout settles.
		float timer = 0f;
		// Run for a period only, because it might be weird late
		float duration = 0.5f;
		SpriteRenderer[] sr = mHighlightEffect.GetComponentsInChildren<SpriteRenderer>(true);
		Transform[] children = new Transform[sr.Length];
		for( int i = 0; i < sr.Length; ++i )
		{
			children[i] = sr[i].transform;
		}

		while( timer < duration )
		{
			ScaleHighlightChildren( children );

			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}

	private void ScaleHighlightChildren( Transform[] children )
	{
		for( int i = 0; i < children.Length; ++i )
		{
			Transform child = children[i];
			Vector3 size = GetAbsoluteSize();
			// The first four sprites become the four corners; any extra sprite is hidden.
			switch( i )
			{
			case 0:
				child.localPosition = Constant.Vector3.up * size.y / 2 + Constant.Vector3.right * size.x / 2;
                break;
			case 1:
				child.localPosition = Constant.Vector3.down * size.y / 2 + Constant.Vector3.left * size.x / 2;
				break;
			case 2:
				child.localPosition = Constant.Vector3.down * size.y / 2 + Constant.Vector3.right * size.x / 2;
				break;
			case 3:
				child.localPosition = Constant.Vector3.up * size.y / 2 + Constant.Vector3.left * size.x / 2;
				break;
			default:
				child.gameObject.SetActive( false );
				break;
			}
			// Divided by the cursor's own scale so the corners stay on the object's edges.
			child.localPosition = child.localPosition / mHighlightEffect.transform.localScale.x;
			// Keeps corner sprites a fixed world size; skipped when the scale is zero to avoid
			// dividing by it.
			if( transform.lossyScale.y > 0f )
			{
				child.localScale = Constant.Vector3.one * 0.25f / transform.lossyScale.y;
			}
		}
	}

    /// <summary>
    /// Removes the highlight effect and stops the continuous bounce
    /// </summary>
    public void RemoveHighlight()
    {
        if (mHighlightEffect != null)
        {
            StopCoroutine("UpdateHighlightScale");
            if (mHighlightCoroutine != null)
            {
                StopCoroutine(mHighlightCoroutine);
            }
            Destroy(mHighlightEffect);
            mHighlightEffect = null;
        }

        StopCoroutine("ContinuallyBounce");

        // Restores the size captured before bouncing; skipped if it was never captured.
        if (mDefaultScale.sqrMagnitude > 0)
        {
            transform.localScale = mDefaultScale;
        }
    }

    /// <summary>
    /// Continuously bounce the scale of this object
    /// </summary>
    private IEnumerator ContinuallyBounce()
    {
        if (mDefaultScale.sqrMagnitude <= 0)
        {
            mDefaultScale = transform.localScale;
        }
        float time = 0.0f;
        float duration = 0.5f;

        Vector3 targetScale = mDefaultScale * BOUNCE_FACTOR;

        while (true)
        {
            time += Time.deltaTime;
            // Goes between default and 110% with a 1-second cycle; it starts at the midpoint since
            // sin(0) = 0.
            transform.localScale = Vector3.Lerp(mDefaultScale, targetScale, 0.5f + 0.5f * Mathf.Sin(time / duration * Mathf.PI));

            yield return null;
        }
    }

    /// <summary>
    /// Bounce up!
    /// </summary>
    public void BounceUp()
    {
        mIsScaledUp = true;
        if (mDefaultScale.sqrMagnitude <= 0)
        {
            mDefaultScale = transform.localScale;
        }

        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }

        // When inactive no coroutine can run, so the final scale is set at once.
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            mRunningCoroutine = BounceRoutine(true);
            StartCoroutine(mRunningCoroutine);
        }
        else
        {
            // If we are inactive though, the coroutine might not run, so just set the scale
            transform.localScale = mDefaultScale * BOUNCE_FACTOR;
        }
    }

    public void BounceDown()
    {
        mIsScaledUp = false;
        if (mDefaultScale.sqrMagnitude <= 0)
        {
            mDefaultScale = transform.localScale;
        }

        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }
        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            mRunningCoroutine = BounceRoutine(false);
            StartCoroutine(mRunningCoroutine);
        }
        else
        {
            // If we are inactive though, the coroutine might not run, so just set the scale
            transform.localScale = mDefaultScale;
        }
    }

    public bool IsScaledUp()
    {
        return mIsScaledUp;
    }

    /// <summary>
    /// Start the scaling from the default scale to the bounce scale, and back.
    /// </summary>
    public void Bounce()
    {
        // Stops any running up or down step so two lerps never fight over the scale.
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }

        if (gameObject.activeInHierarchy && gameObject.activeSelf)
        {
            StartCoroutine(BounceUpAndDown());
        }
    }

    /// <summary>
    /// Actual coroutine for the bouncing Up and Down.
    /// </summary>
    private IEnumerator BounceUpAndDown()
    {
        if (mRunningCoroutine != null)
        {
            StopCoroutine(mRunningCoroutine);
        }

        // Stored so a later BounceUp, BounceDown or Bounce can stop whichever step is running.
        mRunningCoroutine = BounceRoutine(true);
        yield return StartCoroutine(mRunningCoroutine);
        mRunningCoroutine = BounceRoutine(false);
        yield return StartCoroutine(mRunningCoroutine);
    }

    /// <summary>
    /// Bounce the scaling of this object up or down.
    /// </summary>
    /// <param name="up">If true, scale up, otherwise scale down.</param>
    private IEnumerator BounceRoutine(bool up, float dur = 0.1f, bool useSine = false)
    {
        // Default is 0.1 s. useSine is never read. The final line lands on the exact end scale
        // past any overshoot of the last frame.
        float time = 0;
        float duration = dur;

        Vector3 targetScale = mDefaultScale * BOUNCE_FACTOR;

        if (up)
        {
            while (time < duration)
            {
                time += Time.deltaTime;
                transform.localScale = Vector3.Lerp(mDefaultScale, targetScale, time / duration);
                yield return null;
            }
        }
        else
        {
            while (time < duration)
            {
                time += Time.deltaTime;
                transform.localScale = Vector3.Lerp(targetScale, mDefaultScale, time / duration);
                yield return null;
            }
        }

        transform.localScale = up ? targetScale : mDefaultScale;
    }
}
