using UnityEngine;
using System.Collections;

/*
 * Popup for opening the pasture area.
 * */

public class PopupPastureTooSmall : PopupIncreasePasture
{
	/// <summary>
	/// Layout is the headline, then the content, then a row holding the buttons and the price. That
	/// row is as tall as the taller of the two. The popup follows param.FollowedTransform until
	/// that object is destroyed.
	/// </summary>
	public static Popup Create(PopupQueue.PopupPastureTooSmallParameters param)
	{
		if (param.ShouldPause)
			Popup.StopTimeScale();
		
		Vector2 size = DEFAULT_SIZE;
		
		//The layer
		int layer = LayerID.UI;
		
		float sectionDistances = 0.06f;
		float curHeightPosition = sectionDistances;
		
		float border = 0.4f;
		
		//The container
		GameObject popupRoot = new GameObject("PopupRoot");
		PopupPastureTooSmall popupScript = popupRoot.AddComponent<PopupPastureTooSmall>();
		popupScript.mPauseGame = param.ShouldPause;
		popupScript.mCancelCallback = param.CallbackCancel;
		popupScript.mBlockInputs = true;
		
		//The headline
		float curHeight;
		GameObject headlineRoot = CreateHeadline(size, param.Title, out curHeight);
		headlineRoot.transform.parent = popupRoot.transform;
		headlineRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1f);
		curHeightPosition += curHeight + sectionDistances;
		
		//The content
		Vector2 contentSize = new Vector2(size.x * 0.6f, 0.3f);
		GameObject contentRoot = popupScript.CreateContent(contentSize, param.FlockSizeIncrease);
		contentRoot.transform.parent = popupRoot.transform;
		curHeight = contentSize.y;
		contentRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1f);
		curHeightPosition += curHeight + sectionDistances;
        
        //Price
        float priceObjectHeight = 0f;
        GameObject priceRoot = popupScript.CreatePriceTag(param.Prices, out priceObjectHeight);
        priceRoot.transform.parent = popupRoot.transform;
        
        //Buttons
        GameObject optionRoot = popupScript.GetButtons(size, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, border);
        optionRoot.transform.parent = popupRoot.transform;
        curHeight = 0.25f;
        optionRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - Mathf.Max(curHeight, priceObjectHeight) * 0.5f, -1.1f);
        curHeightPosition += Mathf.Max(curHeight, priceObjectHeight) + sectionDistances;
        
        //Calc x position of price tag
        ButtonInputHandler[] handler = optionRoot.GetComponentsInChildren<ButtonInputHandler>();
        // The price tag sits midway between the first two buttons. This needs GetButtons to create
        // at least two ButtonInputHandlers, or an index exception is thrown. The placement happens
        // before scaling and centring, so the later shift moves it along with the rest.
        Vector3 between = (handler[0].transform.position + handler[1].transform.position) * 0.5f;
        priceRoot.transform.position = between;
        
        //Height of the popup
        curHeightPosition += sectionDistances;

		//background
		GameObject backgroundRoot = popupScript.CreateBackground(new Vector2(size.x, curHeightPosition), border);
		backgroundRoot.transform.parent = popupRoot.transform;
		backgroundRoot.transform.localPosition = new Vector3 (-size.x * 0.5f, -curHeightPosition, 0f);

        //Set Scale
        size.y = curHeightPosition;
        popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;

        //One screenheight is a unit in world space.
        popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);

		//Position roots
		PlaceInMidOfScreen(popupRoot);

        //move the content to a 0-level
        headlineRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        contentRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        optionRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        priceRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        backgroundRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);

		//set layer
		foreach (Transform renderTramsform in popupRoot.GetComponentsInChildren<Transform>()) {
			renderTramsform.gameObject.layer = layer;
		}

		popupScript.StartCoroutine(popupScript.FollowTransform(param.FollowedTransform));

		return popupScript;
	}

    protected override void Start()
    {
        base.Start();
        // If an InputPreventer exists among the root's children, tapping outside the popup closes
        // it.
        InputPreventer preventer = mRoot.GetComponentInChildren<InputPreventer>();
        if (preventer != null)
        {
            preventer.fallbackAction += OnInputBesidesPopup;
        }
    }
	
	/// <summary>
	/// Every frame, the popup is placed beside the followed object's screen position. When the
	/// object is destroyed or becomes null, the popup closes.
	/// </summary>
	IEnumerator FollowTransform(Transform trans) {
		Camera worldCam = Camera.main;
		Camera uiCam = GlobalGameObjects.UICamera;
		
		Vector3 lastPositionResource = Vector3.zero;
		Vector3 lastPositionCamera = Vector3.zero;
		
		// The popup is offset horizontally by half its width plus FONT_SIZE_TEXT, so it sits
		// beside the object rather than over it.
		Vector2 offset = new Vector2(DEFAULT_SIZE.x / 2f + FONT_SIZE_TEXT, 0f);
		float lowerScreenEdgeWorldHeight = ScreenHelper.GetScreenLowerLeftCorner(false).y;
			
		//start routine
		while (trans != null) {
			//only move with if it should
			if (lastPositionResource != trans.position || lastPositionCamera != worldCam.transform.position) {
				//calc position on screen where resource is
				Vector3 screenPosition = worldCam.WorldToScreenPoint(trans.position);
				
				//calc actual world position on the ui
				Vector3 newPosition = uiCam.ScreenToWorldPoint(screenPosition);
				
				//place it to the left or right
				if (screenPosition.x < Screen.width / 2) {
					newPosition.x += offset.x;
				} else {
					newPosition.x -= offset.x;
				}
				//move it up a little bit
				newPosition.y += offset.y;
				
				//clamp it to the center of the width and height of the screen, as the resource still may be out of the visible area
				newPosition.y = Mathf.Clamp(newPosition.y, DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight, ScreenHelper.GetScreenWorldHeight(true) - DEFAULT_SIZE.y / 2f + lowerScreenEdgeWorldHeight);
				
				//fix z-level
				newPosition.z = -3.5f;
				
				//position carrier
				this.transform.position = newPosition;
				
				//set last position
				lastPositionResource = trans.position;
				lastPositionCamera = worldCam.transform.position;
			}
			yield return null;
		}

        ClosePopup();

        yield return null;
	}

    private void OnInputBesidesPopup(){
        ClosePopup();
    }
}
