/*
 * Builds on-screen gamepad button hints, each a row of button sprites, plus signs and a localized
 * description. Init turns the serialized sprite list into a device-to-button sprite lookup and
 * locates the UI carrier object. SetHints clears old hints and lays out one row per registered
 * combination. Sprites are chosen by the name of gamepad 0. When the shop is on screen, the
 * carrier is shifted right past it, and a shop move makes it follow for five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GamePadHints : MonoBehaviour
{
	public enum deviceTypesGamePad
	{
		kSamsung,
		kPlaystation,
		kXbox,
		kDefault
	}

	/// <summary>
	/// Compares and hashes the enum by its integer value for the dictionary keys.
	/// </summary>
	public class deviceTypesGamePadComparer : IEqualityComparer<GamePadHints.deviceTypesGamePad>
	{
		public bool Equals(deviceTypesGamePad x, deviceTypesGamePad y)
		{
			return x == y;
		}
		
		public int GetHashCode(deviceTypesGamePad x)
		{
			return (int) x;
		}
	}

	public enum inputTypesGamePad
	{
		kButtonA,
		kButtonB,
		kButtonX,
		kButtonY,
		kButtonLeftShoulderUpper,
		kButtonRightShoulderUpper,
		kDPad
	}

	public class inputTypesGamePadComparer : IEqualityComparer<GamePadHints.inputTypesGamePad>
	{
		public bool Equals(inputTypesGamePad x, inputTypesGamePad y)
		{
			return x == y;
		}
		
		public int GetHashCode(inputTypesGamePad x)
		{
			return (int) x;
		}
	}

	[System.Serializable] public class InputToSprite
	{
		public inputTypesGamePad inputType;
		public Sprite sprite;
	}

	[System.Serializable] public class DeviceTypesToInputSprites
	{
		public deviceTypesGamePad deviceType;
		public List<InputToSprite> inputSprites;
	}

	/// <summary>
	/// Entries are keyed by list index cast to deviceTypesGamePad, so their order must follow the
	/// enum; the deviceType field is not read by Init.
	/// </summary>
	[HideInInspector] public List<DeviceTypesToInputSprites> spriteDatabase;
	private GameObject mGamePadHintCarrier;

	public Dictionary<deviceTypesGamePad, Dictionary<inputTypesGamePad, Sprite>> spritesForInputType;
	public Material textMaterial;
	public Material textShadowMaterial;

	private float mObjectScale;
	private Vector2 mSpriteExtents;

	/// <summary>
	/// Init runs from Start or from GetSpriteForButton, whichever comes first; the flag keeps it to
	/// once.
	/// </summary>
	private bool mInitialized = false;
	
	private void Start()
	{
		Init();
	}
	
	private void Init()
	{
		if(mInitialized)
			return;

		mInitialized = true;
		spritesForInputType = new Dictionary<deviceTypesGamePad, Dictionary<inputTypesGamePad, Sprite>>(new deviceTypesGamePadComparer());
		
		for(int i=0; i<spriteDatabase.Count; i++)
		{
			spritesForInputType.Add((deviceTypesGamePad)i, new Dictionary<inputTypesGamePad, Sprite>(new inputTypesGamePadComparer()));

			foreach(InputToSprite inputSpritePair in spriteDatabase[i].inputSprites)
			{
				// A repeated inputType within one device's list makes Add throw.
				spritesForInputType[(deviceTypesGamePad)i].Add(inputSpritePair.inputType, inputSpritePair.sprite);
			}
		}

		if(mGamePadHintCarrier != null)
			Destroy(mGamePadHintCarrier);

		// Takes the first Transform named GamePadHintCarrier under the UI camera; with none,
		// indexing the empty array throws.
		mGamePadHintCarrier =  GlobalGameObjects.UICamera.gameObject.GetComponentsInChildren<Transform>().Where(x => x.name == "GamePadHintCarrier").ToArray()[0].gameObject;

		CalculateScreenSpace();

		mObjectScale = 0.2f * ScreenData.densityScale;

		GlobalGameObjects.ShopHud.shopMoved += OnShopMoved;

		Config.OnAdsDisabled += CalculateScreenSpace;
	}
	
	private void CalculateScreenSpace()
	{
		// Half-size of the default A sprite, used as the unit for row height and plus spacing; a
		// missing kDefault or kButtonA entry throws here.
		mSpriteExtents = spritesForInputType[deviceTypesGamePad.kDefault][inputTypesGamePad.kButtonA].bounds.extents;
	}
	
	private void OnShopMoved()
	{
		StartCoroutine(UpdateGamepadHintPosition());
	}

	private IEnumerator UpdateGamepadHintPosition()
	{
		ShopHud shopHud = GlobalGameObjects.ShopHud;
		float duration = 5.0f;
		float timer = 0.0f;
		
		// Repositions every frame for five seconds after each shop move event, so the hints follow
		// the shop as it moves.
		while(timer < duration)
		{
			timer += Time.deltaTime;
			
			if(shopHud.IsShopOnScreen())
				mGamePadHintCarrier.transform.localPosition = GetHintPositions();
			else
				mGamePadHintCarrier.transform.localPosition = Constant.Vector3.zero;

			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}

	private Vector3 GetHintPositions()
	{
		ShopHud shopHud = GlobalGameObjects.ShopHud;
		// Shifts hints right by the shop width plus the chest's local x.
		return new Vector3(shopHud.GetShopWidth() + shopHud.GetChest().transform.localPosition.x, 0, 0);
	}

	public void SetHints(RegisterButtonCombination[] registeredCombis, InputHandler handler = null)
	{	
		RemoveOldHints();
		
		int j = 0;
		for(int i=0; i<registeredCombis.Length; i++)
		{
			RegisterButtonCombination combi = registeredCombis[i];
			if(combi.descriptionGetter != null && handler != null && handler is ModularInputHandler)
			{
				var getterMethod = combi.descriptionGetter;
				// The description getter is invoked on the handler's component of the type the
				// method was obtained from.
				var component = handler.GetComponent(getterMethod.ReflectedType);
				combi.CombiDescription = (string)(getterMethod.Invoke(component, null));
			}

			for(int k=0; k<combi.ButtonCombis.Length; k++)
			{
				GamePadButton button = (GamePadButton) combi.ButtonCombis[k];
				
				// A defined value is one button; any other value is split into its defined
				// single-bit values, one sprite each.
				if(System.Enum.IsDefined(typeof(GamePadButton), button))
				{					
					DisplayGamePadHint(j, combi.CombiDescription, button);
				}
				else
				{
					List<GamePadButton> buttons = new List<GamePadButton>();
					for(int l=0; l<System.Enum.GetValues(typeof(GamePadButton)).Length; l++)
					{
						// Tests bit 2^l for l from 0 up to the enum's value count minus one.
						GamePadButton and = (GamePadButton)(((int)button) & Mathf.RoundToInt(Mathf.Pow(2, l)));
						if(System.Enum.IsDefined(typeof(GamePadButton), and))
							buttons.Add(and);
					}
					DisplayGamePadHint(j, combi.CombiDescription, buttons);
				}
			}
			// j counts combinations, so every ButtonCombis entry of one combination uses the same
			// row index.
			j++;
		}

		if(GlobalGameObjects.ShopHud.IsShopOnScreen())
			mGamePadHintCarrier.transform.localPosition = GetHintPositions();
	}
	
	private void RemoveOldHints()
	{
		Transform parentTransform = null;
		if(mGamePadHintCarrier != null)
		{
			parentTransform = mGamePadHintCarrier.transform.parent;
			
			Destroy(mGamePadHintCarrier);
			// The new empty carrier keeps the old parent and local origin; nothing is rebuilt when
			// no carrier exists.
			mGamePadHintCarrier = new GameObject("GamePadHintCarrier");
			mGamePadHintCarrier.transform.parent = parentTransform;
			mGamePadHintCarrier.transform.localPosition = Constant.Vector3.zero;
		}
	}
	
	private float GetOffsetForIndex(int index)
	{
		float bottomLeftY = GlobalGameObjects.PauseButtonController.transform.position.y - GlobalGameObjects.PauseButtonController.GetComponent<Renderer>().bounds.extents.y;
		float screenTopY = ScreenHelper.GetScreenUpperRightCorner(true).y;
		
		const float spriteMargin = 0.15f;
		
		// Distance from screen top down to below the pause button, plus a 0.15 margin, plus one
		// scaled sprite height per row; DisplayGamePadHint subtracts it from the top y.
		return screenTopY - bottomLeftY + spriteMargin + (mSpriteExtents.y * mObjectScale * 2.0f * index);
	}

	CCText CreateCCText(string description, GameObject parent, CCText.HorizontalAnchorMode anchorHorizontal, CCText.AlignmentMode align, Vector2 maxTextBoxSize)
	{
		CCText cctext = parent.AddComponent<CCText>();
		
		parent.AddComponent<LocalizedCCText>();
		cctext.Alignment = align;
		cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		cctext.HorizontalAnchor = anchorHorizontal;
		cctext.Text = description;

		BitmapManager.SetupMaterial(cctext, textMaterial);
		cctext.Color = Constant.Color.white;
		cctext.LineHeight = 1.0f;

		Popup.FitTextBoxInSpace(cctext, maxTextBoxSize.x, maxTextBoxSize.y);
		// Adds a drop shadow 0.01 units below the text.
		Helper.CreateTextShadow(parent, textShadowMaterial, new Vector2(0f, -0.01f), 0f).transform.parent = cctext.gameObject.transform;

		return cctext;
	}
	
	GameObject CreateTextCarrier(GameObject carrier, string description)
	{
		GameObject textCarrier = new GameObject("textCarrier");

		textCarrier.layer = LayerID.UI;

		textCarrier.transform.parent = carrier.transform;
		textCarrier.transform.localScale = Constant.Vector3.one * mObjectScale;
		
		// Text box limit: 20 units wide and one scaled sprite height tall.
		CreateCCText(description, textCarrier, CCText.HorizontalAnchorMode.Left, CCText.AlignmentMode.Left, new Vector2(20f, mSpriteExtents.y * 2.0f * mObjectScale));

		return textCarrier;
	}
	
	GameObject CreateSpriteCarrier(GameObject carrier)
	{
		return new GameObject("spriteCarrier")
		{
			layer = LayerID.UI,
			transform =
			{ 
				parent = carrier.transform, 
				localPosition = new Vector3(0.0f, 0.0f, 0.0f), 
				localScale = Constant.Vector3.one * mObjectScale 
			}
		};
	}
	
	private void DisplayGamePadHint(int index, string description, GamePadButton button)
	{
		DisplayGamePadHint(index, description, new List<GamePadButton>{button});
	}
	
	private void DisplayGamePadHint(int index, string description, List<GamePadButton> buttons)
	{
		description = galrerel.Language.Get(description);
		
		GameObject carrier = new GameObject(description);
		carrier.transform.parent = mGamePadHintCarrier.transform;
		
		Vector3 screenLowerLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
		Vector3 screenUpper = ScreenHelper.GetScreenUpperRightCorner(true);
		carrier.transform.position = new Vector3(screenLowerLeft.x, screenUpper.y - GetOffsetForIndex(index), 0.0f);
		
		GameObject textCarrier = CreateTextCarrier(carrier, description);		
		GameObject spriteCarrier = CreateSpriteCarrier(carrier);
		
		// Each sprite is placed at its centre after offset; a plus adds one half-extent before and
		// after. With widths 1 and extent 0.5, sprites sit at 0.9 and 2.9, the plus at 1.9, and
		// offset ends at 3.4.
		float offset = 0.4f;
		
		for(int k=0; k<buttons.Count; k++)
		{
			GamePadButton b = buttons[k];
			
			GameObject displayCarrier = new GameObject("button" + k);
			displayCarrier.layer = LayerID.UI;
			
			Sprite sprite = GetSpriteForButton(b);
			displayCarrier.AddComponent<SpriteRenderer>().sprite = sprite;
			
			displayCarrier.transform.parent = spriteCarrier.transform;
			displayCarrier.transform.localPosition = new Vector3(offset + sprite.bounds.size.x / 2.0f, 0.0f, 0.0f);					
			offset += sprite.bounds.size.x;
			displayCarrier.transform.localScale = Constant.Vector3.one;
			
			if(k != buttons.Count - 1)
			{
				GameObject plus = new GameObject("plus");
				plus.layer = LayerID.UI;
				
				CreateCCText("+", plus, CCText.HorizontalAnchorMode.Center, CCText.AlignmentMode.Center, new Vector2(mSpriteExtents.x * 2.0f * mObjectScale, mSpriteExtents.y * 2.0f * mObjectScale));
				
				plus.transform.parent = spriteCarrier.transform;
				offset += mSpriteExtents.x;
				Vector3 fontOffset = new Vector3(-0.025f, 0.025f, 0.0f);
				plus.transform.localPosition = new Vector3(offset, 0.0f, 0.0f) + fontOffset;
				offset += mSpriteExtents.x;
			}
		}
		
		// The offset counts in the scaled sprite carrier, so it is multiplied by mObjectScale to
		// place the text in the unscaled carrier.
		textCarrier.transform.localPosition = new Vector3((offset + 0.2f) * mObjectScale, 0.0f, 0.0f); //margin to button sprites + transform of carrier
	}
	
	private deviceTypesGamePad GetDeviceTypeForGamepad()
	{
		// Only gamepad 0 is checked, and matches are tried in the order xbox, samsung,
		// playstation.
		string deviceNameLower = GamePadController.GetGamePad(0).GetName().ToLower();
		
        if (deviceNameLower.Contains("xbox"))
            return deviceTypesGamePad.kXbox;
		
		if(deviceNameLower.Contains("samsung"))
			return deviceTypesGamePad.kSamsung;
		
		if(deviceNameLower.Contains("playstation"))
			return deviceTypesGamePad.kPlaystation;

		return deviceTypesGamePad.kDefault;
	}

	public Sprite GetSpriteForButton(GamePadButton button)
	{
		// Init makes the lookup usable even when this is called before Start.
		Init();

		deviceTypesGamePad deviceType = GetDeviceTypeForGamepad();
		
		switch(button)
		{
		case GamePadButton.kButtonA:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonA];
		case GamePadButton.kButtonB:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonB];			
		case GamePadButton.kButtonX:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonX];
		case GamePadButton.kButtonY:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonY];			
		case GamePadButton.kButtonLeftShoulderUpper:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonLeftShoulderUpper];			
		case GamePadButton.kButtonRightShoulderUpper:
			return spritesForInputType[deviceType][inputTypesGamePad.kButtonRightShoulderUpper];			
		// Both stick presses use the kDPad sprite.
		case GamePadButton.kButtonPushAnalogLeft:
		case GamePadButton.kButtonPushAnalogRight:
			return spritesForInputType[deviceType][inputTypesGamePad.kDPad];
		}

		// Unlisted buttons get null; a device type with no database entry throws on lookup.
		return null;
	}
}
