/*
 * Builds a corner widget with a sheep icon, a flock count with a shadow, and a progress bar of
 * count over maxSheep, all under one root scaled by screen density. Start creates the parts,
 * subscribes to the flock manager's amount event and to both ad toggles, and then places the root.
 * Minigames call DisableFlocksizeDisplay and EnableFlocksizeDisplay in pairs, and a counter
 * records how many still want the widget hidden. A single coroutine slides the root between an
 * on-screen position and one off screen to the right, reading the counter again on every frame.
 */
using UnityEngine;
using System.Collections;

public class FlockSizeDisplay : MonoBehaviour {
	public Sprite icon;
	public Material textMaterial;
	public Material textShadowMaterial;

	public Sprite progressbarForegroundA;
	public Sprite progressbarForegroundB;
	public Sprite progressbarBackground;
	public Material progressbarMaterial;

	private const float HEIGHT = 0.22f;
	private static readonly Vector2 PROGRESSBAR_SIZE = new Vector2(0.525f, 0.088f);

	/// <summary>
	/// Parent of the bar, icon and text. Placing and sliding move only this object.
	/// </summary>
	private GameObject mRoot;
	private CCText mSheepAmountDisplay;
	private CCText mSheepAmountDisplayShadow;
	private ProgressBar mProgressbar;
	private FlockManager mFlock;

	// Anzeige des Icons
	private SpriteRenderer mIconRenderer;

	private Vector3 mPositionVisible = Constant.Vector3.zero;
	private Vector3 mPositionHidden = Constant.Vector3.zero;

	// Zeigt an wieviele anderen Minigames diese Anzeige bereits versteckt haben
	private int mHideCounter = 0;

	// Laufende Bewegungsaktion
	private IEnumerator mMoveAction;

	void Start () {
		// Root erzeugen
		mRoot = new GameObject("FlockDisplayRoot");
		
		// Fortschrittsbalken erzeugen
		
		mProgressbar = ProgressBar.Create(mRoot.transform.position, PROGRESSBAR_SIZE, progressbarBackground, progressbarForegroundA, progressbarForegroundB, 
		                                  0, 1, 0.5f, progressbarMaterial, false, false, new Vector3(0, 0.007f, 0), new Vector3());
		mProgressbar.transform.parent = mRoot.transform;
		mProgressbar.transform.localPosition = Constant.Vector3.zero;
		mProgressbar.SetLayer(LayerID.UI);
		mProgressbar.SetDepth(0.0f, 0.1f, 0.05f);
		
		// Icon erstellen
		GameObject iconGameObject = new GameObject("FlockSizeIcon");
		iconGameObject.layer = LayerID.UI;
		
		mIconRenderer = iconGameObject.AddComponent<SpriteRenderer>();
		mIconRenderer.sprite = icon;
		iconGameObject.transform.parent = mRoot.transform;
		// Scales the sprite to HEIGHT (0.22) units tall before the root's density scale is
		// applied. A sprite 1.1 units high gets scale 0.2.
		iconGameObject.transform.localScale = Constant.Vector3.one * (HEIGHT / icon.bounds.size.y);
		// Centers the icon on the bar's left end, placed in front of the bar on z.
		iconGameObject.transform.localPosition = new Vector3(-PROGRESSBAR_SIZE.x * 0.5f, 0, -0.1f);
		
		// Erstelle Text
		GameObject textGameObject = new GameObject("FlockSize_Text");
		
		mSheepAmountDisplay = Helper.CreateText(textGameObject, textMaterial, "0");
		mSheepAmountDisplay.Alignment = CCText.AlignmentMode.Center;
		mSheepAmountDisplay.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		
		mSheepAmountDisplay.transform.localScale = Constant.Vector3.one * 0.15f;
		textGameObject.layer = LayerID.UI;
		textGameObject.transform.parent = mRoot.transform;
		textGameObject.transform.localPosition = new Vector3(0, 0.01f, -0.2f);
		
		// Schatten
		GameObject shadowGameObject = Helper.CreateTextShadow(textGameObject, textShadowMaterial, new Vector2(0, -0.02f), 0);
		mSheepAmountDisplayShadow = shadowGameObject.GetComponent<CCText>();
		
		// Scaling the root also scales every child offset set above by the same factor.
		mRoot.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
		   	
		// Anzeige mit der derzeitigen Herdengröße updaten
		mFlock = GlobalGameObjects.FlockManager;
		// The text and the bar show the current count now and refresh on every
		// OnSheepAmountChanged.
		mFlock.OnSheepAmountChanged += OnSheepAmountChanged;
		OnSheepAmountChanged();
		
		UpdateTargetPosition();
		
		// Each ad toggle recomputes both positions and snaps the root to whichever one the counter
		// selects.
		Config.OnAdsDisabled += UpdateTargetPosition;
		Config.OnAdsEnabled += UpdateTargetPosition;
		
	}
	
	/// <summary>
	/// Aktualisiert die Zielposition für sichtbar/unsichtbar.
	/// </summary>
	private void UpdateTargetPosition() {
		
		var upperRight = ScreenHelper.GetScreenUpperRightCorner(true, false);
		var upperRightOutside = ScreenHelper.GetScreenUpperRightCorner(false, true);

		// The visible x puts the bar's right end 0.05 density-scaled units inside the right
		// corner. The y lowers the root by half the icon's world height plus 0.08.
		mPositionVisible = new Vector3(upperRight.x - (PROGRESSBAR_SIZE.x * 0.5f + 0.05f) * ScreenData.densityScale,
		                               upperRight.y - mIconRenderer.bounds.extents.y - 0.08f,
		                               -0.25f);
		// The hidden x lies past the outside corner by half the bar, the icon width and 0.05, all
		// density-scaled. It uses the same y as the visible position, so sliding is purely
		// horizontal.
		mPositionHidden = new Vector3(upperRightOutside.x + (PROGRESSBAR_SIZE.x * 0.5f + mIconRenderer.bounds.size.x + 0.05f) * ScreenData.densityScale,
		                              upperRight.y - mIconRenderer.bounds.extents.y - 0.08f,
		                              -0.25f);
	
		// Bewege direkt zur Zielposition.
		if(mHideCounter == 0) {
			// Snaps without animation.
			mRoot.transform.position = mPositionVisible;
		} else {
			mRoot.transform.position = mPositionHidden;
		}
	}
	
	void OnDestroy() {
		// The null check covers a destroy before Start ran. Unsubscribing stops the flock and
		// Config from calling into a destroyed display.
		if (mFlock != null) mFlock.OnSheepAmountChanged -= OnSheepAmountChanged;
		
		Config.OnAdsDisabled -= UpdateTargetPosition;
		Config.OnAdsEnabled -= UpdateTargetPosition;
	}
	
	void OnSheepAmountChanged() {		
		string newText = mFlock.GetSheepCount().ToString();
		mSheepAmountDisplay.Text = newText;
		mSheepAmountDisplayShadow.Text = newText;

		// Float division. For example, 30 sheep out of 120 gives 0.25.
		mProgressbar.SetValue((float)mFlock.GetSheepCount() / (float)mFlock.maxSheep);
	}

	public float GetHeight() {
		// Returns a fixed 0.11, independent of HEIGHT and of the density scale.
		return 0.11f;
	}

	/// <summary>
	/// Aktiviert die Anzeige. Zeigt sie wenn noch kein anderes Minigame dies mit DisableFlocksizeDisplay() unterbunden hat.
	/// </summary>
	public void EnableFlocksizeDisplay() {
		// Never drops below zero, so an extra Enable cannot cancel a later Disable in advance.
		mHideCounter = Mathf.Max(mHideCounter - 1, 0);

		MoveDisplay();
	}
	
	/// <summary>
	/// Versteckt die Flocksizeanzeige und blockiert sie für andere Minigames.
	/// </summary>
	public void DisableFlocksizeDisplay() {
		mHideCounter++;
		
		MoveDisplay();
	}

	private void MoveDisplay() {
		// Starts a slide only if none is running. A running slide reads mHideCounter every frame,
		// so it turns around by itself.
		if(mMoveAction == null) {
			mMoveAction = UpdateVisibility();
			StartCoroutine(mMoveAction);
		}
	}

	private IEnumerator UpdateVisibility() {
		float speed = 2f;
		
		do {
			yield return null;
			
			// nach außen fahren
			if(mHideCounter > 0) {
				// Moves speed (2) units per second of RealTimesystem time, then clamps at the
				// hidden x.
				mRoot.transform.position += Constant.Vector3.right * RealTimesystem.RealDeltaTime * speed;
				
				if(mRoot.transform.position.x > mPositionHidden.x) {
					mRoot.transform.position = mPositionHidden;
				}
			}
			// nach innen fahren
			else {
				mRoot.transform.position += Constant.Vector3.left * RealTimesystem.RealDeltaTime * speed;
				
				if(mRoot.transform.position.x < mPositionVisible.x) {
					mRoot.transform.position = mPositionVisible;
				}
			}
			
		} while(mRoot.transform.position.x >  mPositionVisible.x && mRoot.transform.position.x < mPositionHidden.x);
		
		// remove this action
		mMoveAction = null;
	}
}
