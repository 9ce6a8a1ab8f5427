/*
 * Shows a speech-bubble description box for a shop item on long press. CreateItemDescription
 * builds the box once, sizing it from the text length and the physical screen height, and
 * registers it with the shop's description manager, which calls Remove on every description shown
 * before it. The box starts at zero scale, and FadeItemDescriptionBox, started in OnEnable, waits
 * for mIsInitialized and then grows or shrinks it each frame, destroying it once fully shrunk.
 * Whether it is shown depends on mItemDescriptionVisible, which OnLongPressEnded and Remove clear,
 * and on a minimum display timer. Subclasses can override GetName and GetDescription to supply the
 * text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDescription : MonoBehaviour
{

	protected GameObject mItemDescription;

	/// <summary>
	/// Layer given only to the speech bubble nose; the box and both labels use LayerID.UI instead.
	/// </summary>
	public int layer;

	protected bool mItemDescriptionVisible;
	protected float mItemDescriptionTimer;

	/// <summary>
	/// Seconds the box stays shown after creation even if the press ends; set to 3 in
	/// CreateItemDescription and counted down in FadeItemDescriptionBox.
	/// </summary>
	protected float mDescriptionMinTimer;

	protected ShopHud mShopHud;

	/// <summary>
	/// Gates FadeItemDescriptionBox; once set by the first creation it stays true, so fades started
	/// by a later OnEnable begin without waiting.
	/// </summary>
	protected bool mIsInitialized = false;

	public string headline;

	public string description;

	public ItemDescription()
	{
	}

	void Start()
	{
		mShopHud = GlobalGameObjects.ShopHud;
	}

	public void OnLongPressEnded()
	{
		mItemDescriptionVisible = false;
	}

	void CreateItemDescription()
	{

		mItemDescriptionVisible = true;
		mShopHud.shopItemDescriptionmanager.OnDisplay( this );
		// After the box is destroyed Unity reports the reference as null, so a later long press
		// builds a new one instead of returning here.
		if (mItemDescription != null)
		{
			return;				// Already created
		}
		mDescriptionMinTimer = 3f;

		string description = GetDescription();

		// Physical screen height in inches, clamped to 2..4; a dpi of 0 divides to infinity and
		// clamps to 4.
		float safeAreaScreenHeight = Mathf.Clamp( Screen.height/Screen.dpi, 2.0f, 4.0f );

		// Taller screens get a smaller height cap: 3 inches gives t = 0.5 and a factor of 0.625,
		// so maxHeight becomes 1.25 window heights.
		float shrinkFactor = Mathf.Lerp( 1.0f, 0.25f, (safeAreaScreenHeight-2.0f)/2.0f);

		int n = description.Length;
		Vector3 aCorner  = ScreenHelper.GetScreenLowerLeftCorner( true );
		Vector3 bCorner  = ScreenHelper.GetScreenUpperRightCorner( true, true );

		float windowH = ScreenHelper.GetScreenWorldHeight( true );
		float windowW = ScreenHelper.GetScreenWorldWidth();

		float minHeight = windowH * 0.15f;
		float maxHeight = windowH * 2f * shrinkFactor;

		// Estimated height grows with text length, e.g. 100 characters give 0.75 window heights
		// before clamping; it only bounds the description's fit area, and the final box height is
		// recomputed from the laid-out text.
		float boxHeight = Mathf.Clamp( windowH * (float)n * 0.0075f, minHeight, maxHeight );
		Vector2 pos = new Vector2( windowW * 0.6f, boxHeight );

		mItemDescription = new GameObject("itemDescription");
		// Requires this object to have a grandparent; the box is attached there, so it is not a
		// child of the item itself.
		mItemDescription.transform.parent = this.transform.parent.parent;

		mItemDescription.transform.position = new Vector3( aCorner.x + (bCorner.x - aCorner.x) * 0.14f,
			aCorner.y + (bCorner.y - aCorner.y) * 0.065f / Config.GetAvailableScreenHeight(true), -1.0f );		// Set description on top of chest, height not important

		mItemDescription.transform.localScale = Constant.Vector3.one;

		GameObject speechBubble = new GameObject("speechBubbleNose");
		speechBubble.layer = layer;
		speechBubble.transform.localScale = Constant.Vector3.one * 0.2777778f;
		speechBubble.AddComponent<SpriteRenderer>().sprite = mShopHud.itemDescriptionSpeachBubble;

		string nameText = GetName();
		float titleHeight = 0f;
		float labelHeight = 0f;

		GameObject labelGameObject = null;
		CCText label = null;

		if( !string.IsNullOrEmpty( nameText ) )
		{
			labelHeight = windowH * 0.05f;
			labelGameObject = new GameObject( "LabelName" );
			label = labelGameObject.AddComponent<CCText>();
			label.Text = nameText;
			label.Color = Constant.Color.white;
			BitmapManager.SetupMaterial( label, GlobalGameObjects.PopupProvider.materialChallengeTitle );
			labelGameObject.layer = LayerID.UI;
			label.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
			label.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
			label.Alignment = CCText.AlignmentMode.Center;

			// Scales the title so its rendered height equals labelHeight, 5% of the window height,
			// before fitting it into 80% of the estimated width.
			label.transform.localScale = Constant.Vector3.one * (labelHeight / label.GetComponent<Renderer>().bounds.size.y);

			Popup.FitTextBoxInSpace( label, pos.x * 0.8f, labelHeight, 0.15f );
			label.mesh.RecalculateBounds();

			// titleHeight stores the title's rendered width, which is compared with the
			// description width to size the box.
			titleHeight = Mathf.Max( titleHeight, label.GetComponent<Renderer>().bounds.size.x );
		}

		// create label
		GameObject labelDescriptionGameObject = new GameObject("LabelDescription");
		CCText labelDescription = labelDescriptionGameObject.AddComponent<CCText>();
		labelDescription.Text = description;
		labelDescription.Color = Color.white;
		BitmapManager.SetupMaterial( labelDescription, GlobalGameObjects.PopupProvider.materialSpeechBubble );

		labelDescriptionGameObject.layer = LayerID.UI;
		labelDescription.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		labelDescription.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		labelDescription.Alignment = CCText.AlignmentMode.Center;
		// create label
		Popup.FitTextBoxInSpace( labelDescription, pos.x * 0.8f, pos.y * 0.5f, 0.1f );
		labelDescription.mesh.RecalculateBounds();


		// The final box width fits the wider of title and description plus 0.2 world units of
		// margin.
		pos.x = Mathf.Max( titleHeight, labelDescription.GetComponent<Renderer>().bounds.size.x ) + 0.2f;

		// Height calc:
		float paddingBetween = 0.03f * windowH;
		float paddingBottom = 0.05f * windowH;
		float paddingTitle = label == null ? 0.0f : 0.025f * windowH;

		// box
		StretchBox theBox = new StretchBox( pos.x,																		// Width
		                                    Mathf.Clamp( labelHeight +
		                                    					 labelDescription.GetComponent<Renderer>().bounds.size.y +
		                                    					 paddingBetween +
		                                    					 paddingBottom +
		                                    					 paddingTitle,
		                          				   minHeight, maxHeight ),											// Height
		                                    0.33f,
		                                    mShopHud.itemDescriptionBackground,
		                                    mShopHud.material );
		theBox.gameObject.name = "ItemDescriptionStretchBox";
		theBox.gameObject.layer = LayerID.UI;
		theBox.gameObject.transform.parent = mItemDescription.transform;
		theBox.gameObject.transform.localScale = Constant.Vector3.one;

		// Nose offset goes from 0.15 to 0.18 as the box height goes from its minimum to its
		// maximum; maxHeight is at least half a window height, so the divisor stays positive for a
		// positive window height.
		float bgOffset = Mathf.Lerp( 0.15f, 0.18f, (theBox.height-minHeight)/(maxHeight-minHeight) );

		speechBubble.transform.parent = theBox.gameObject.transform;
		labelDescriptionGameObject.transform.parent = theBox.gameObject.transform;

		speechBubble.transform.localPosition = Constant.Vector3.back * 0.05f + 
			Constant.Vector3.up * bgOffset +
			Constant.Vector3.left * speechBubble.GetComponent<Renderer>().bounds.size.x * 0.2f;

		float descriptionY = labelDescription.GetComponent<Renderer>().bounds.extents.y + paddingBottom;

		// Spare height left when the box was clamped taller than its content, e.g. at minHeight;
		// half of it lifts the description so it sits centred.
		float delta = (theBox.gameObject.GetComponent<Renderer>().bounds.size.y - (descriptionY + labelDescription.GetComponent<Renderer>().bounds.extents.y + labelHeight + paddingTitle + paddingBetween ));
		if( delta > 0f )
		{
			descriptionY += delta * 0.5f;
		}

		labelDescriptionGameObject.transform.localPosition = new Vector3(	pos.x * 0.5f,  descriptionY, -0.1f );

		if( labelGameObject != null )
		{
			labelGameObject.transform.parent = theBox.gameObject.transform;
			// Puts the title near the top edge of the box, a little below it by part of the
			// between-padding.
			labelGameObject.transform.localPosition = new Vector3(	pos.x * 0.5f, theBox.gameObject.GetComponent<Renderer>().bounds.size.y - labelHeight * 0.5f - paddingBetween * 0.75f, -0.1f );
		}

		theBox.gameObject.transform.localPosition = Constant.Vector3.down * bgOffset +
			Constant.Vector3.right * (speechBubble.GetComponent<Renderer>().bounds.size.x - speechBubble.transform.localPosition.x)/2 + 
			Constant.Vector3.up * speechBubble.GetComponent<Renderer>().bounds.size.y * 0.275f;

		if( label != null )
		{
			float textShadowOffset = 0.03f;
			// Two shadows are added: a tinted one offset slightly down, then a plain one offset
			// further and moved 0.01 along z.
			Helper.CreateTextShadow( label.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2( 0, -textShadowOffset*0.4f ), 0, new Color( 0.133f, 0.314f, 0.455f, 1 ) );

			// Create the text shadow
			GameObject shadow = Helper.CreateTextShadow( label.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2( 0, -textShadowOffset ), 0 );
			shadow.transform.Translate( 0, 0, 0.01f );
		}

		// Starts invisible; FadeItemDescriptionBox scales it up from zero.
		mItemDescription.transform.localScale = Constant.Vector3.zero;

		mIsInitialized = true;

		mItemDescriptionVisible = true;

		GameObject chest = mShopHud.GetChest();
		if ( chest != null) {
			Animator anim = chest.GetComponent<Animator>();
			if (anim != null) {
				anim.SetTrigger ("OpenTalk");
			}
		}
	}


	private IEnumerator FadeItemDescriptionBox()
	{
		while( !mIsInitialized )
		{
			yield return new WaitForEndOfFrame();
		}

		float visibility = 0.0f;

		while (true) 
		{
			if( (mItemDescription != null) )
			{
				// Stays shown while the press is held or until the 3-second minimum has run out,
				// whichever is later.
				bool show = mItemDescriptionVisible || mDescriptionMinTimer > 0.0f;
				if( mDescriptionMinTimer > 0.0f )
				{
					mDescriptionMinTimer -= RealTimesystem.RealDeltaTime;
				}

				float targetAlpha = show ? 1.0f : 0f;
				
				if( targetAlpha <= 0f ) 
				{
					// Visibility changes by 4 per second, so a full fade in or out takes 0.25
					// seconds.
					visibility -= RealTimesystem.RealDeltaTime * 4f;
				}

				if( targetAlpha > 0f ) 
				{
					visibility += RealTimesystem.RealDeltaTime * 4f;
				}

				visibility = Mathf.Clamp01( visibility );

				if( visibility > 0.001f )
				{
					mItemDescription.gameObject.transform.localScale = Constant.Vector3.one * visibility;
				}

				// Destroys only when fully shrunk and not requested visible; the now Unity-null
				// reference skips this block until a new box exists, and since visibility stays
				// near zero a new box grows from nothing.
				if (mItemDescription.gameObject != null && visibility <= 0.001f && !mItemDescriptionVisible)
				{
					Destroy( mItemDescription.gameObject );
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void OnDisable()
	{
		if( mItemDescription != null )
		{
			Destroy( mItemDescription );
		}

		mItemDescriptionVisible = false;

		// Stops the fade loop; OnEnable starts a fresh one.
		StopAllCoroutines();
	}

	protected void OnEnable()
	{
		StartCoroutine( FadeItemDescriptionBox() );
	}
	
	// Gesture has finished. turn off arrow and longpress blinker, emoticons next
	public void OnLongPress()
	{
		CreateItemDescription();

		// Finish the long press tutorial
		TutorialSystem.GetInstance().FinishTutorial<TutorialLongpressItem>(0);
	}


	/// <summary>
	/// Remove Itemdescription Box on destroy or start of next description show
	/// </summary>
	public void Remove()
	{
		// Zeroing the minimum timer lets the fade loop start shrinking the box on its next frame.
		mDescriptionMinTimer = 0;
		mItemDescriptionVisible = false;
		if ( mItemDescription != null )
		{
			// Hack: Force box to fade out immediately, instead of waiting for touch to complete
			mItemDescription.transform.localPosition += Vector3.forward * 0.5f;
		}
	}

	protected virtual string GetDescription ()
	{
		return description;
	}

	protected virtual string GetName ()
	{
		return headline;
	}
}
