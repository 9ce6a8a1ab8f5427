using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs of the popups: a popup opens through the queue, is tapped or backed out of and closes, its
// callbacks fire once; queued popups follow one another by priority.
public class PopupTests : IDisposable
{
	public PopupTests()
	{
		Engine.Reset();
		PopupQueue.Reset();
		BuildScene();
	}

	public void Dispose()
	{
		PopupQueue.Reset();
		Input.ResetInputState();
		Engine.Reset();
	}

	#region Scene

	// The few objects that popups find in the loading scene: cameras, input, managers and the HUD.
	static void BuildScene()
	{
		Make("Config", null, typeof(Config));
		Make("WorldConstraints", null, typeof(WorldConstraints));
		Make("PopupConfiguration", null, typeof(PopupConfiguration));
		Make("Services", null, typeof(PopupManager), typeof(PopupProvider), typeof(MessageSystem), typeof(StateHandler),
			typeof(PauseHandler), typeof(Cheats), typeof(FlockManager));
		GlobalGameObjects.MessageSystem.displayDuration = 2f;
		GlobalGameObjects.MessageSystem.fadeDuration = 0.2f;
		Make("CameraController", null, typeof(Camera), typeof(CameraController)).tag = "MainCamera";
		// The HUD camera sees the popups that sit behind its plane, as in the scene.
		Camera uiCamera = Make("UI_Camera", null, typeof(Camera)).GetComponent<Camera>();
		uiCamera.tag = "UI_Camera";
		uiCamera.orthographic = true;
		uiCamera.orthographicSize = 1f;
		uiCamera.nearClipPlane = -10f;
		uiCamera.transform.position = new Vector3(0f, 0f, -10f);
		GameObject background = Make("Background", null, typeof(ModularInputHandler));
		Make("InputMaster", null, typeof(InputMaster)).GetComponent<InputMaster>().defaultGameObject = background;
		Make("OnScreenWindowManager", null, typeof(OnScreenWindowManager), typeof(OnScreenInputModule));
		Transform hud = Make("Hud", uiCamera.transform).transform;
		ResourceDisplay resources = Make("ResourceDisplay", hud).AddComponent<ResourceDisplay>();
		resources.resourceGraphics = new ResourceDisplay.ResourceGraphics[5];
		for (int i = 0; i < resources.resourceGraphics.Length; i++)
		{
			resources.resourceGraphics[i] = (ResourceDisplay.ResourceGraphics)Fill(new ResourceDisplay.ResourceGraphics { type = (Resource)i });
		}
		Fill(resources);
		foreach (Type type in new[] { typeof(ShopHud), typeof(ExperienceDisplay), typeof(FlockSizeDisplay),
			typeof(PauseButtonController), typeof(ScreenshotDisplay), typeof(AdventureDisplay) })
		{
			Make(type.Name, hud, type);
		}
		Engine.Run(2);
	}

	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		foreach (Type type in components)
		{
			Fill(go.AddComponent(type));
		}
		return go;
	}

	// Gives the art fields that the scene file sets a blank placeholder, nested settings included.
	static object Fill(object target)
	{
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = field.FieldType;
				if (field.GetValue(target) != null || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))))
				{
					continue;
				}
				if (type == typeof(Sprite))
				{
					field.SetValue(target, Resources.Load<Sprite>("Art/" + field.Name));
				}
				else if (type == typeof(Material))
				{
					field.SetValue(target, new Material(Shader.Find("Sprites/Default")) { name = field.Name });
				}
				else if (type == typeof(GameObject))
				{
					field.SetValue(target, Engine.CreatePrefab(field.Name));
				}
				else if (type == typeof(Sprite[]))
				{
					Sprite[] sprites = new Sprite[4];
					for (int i = 0; i < sprites.Length; i++)
					{
						sprites[i] = Resources.Load<Sprite>("Art/" + field.Name + i);
					}
					field.SetValue(target, sprites);
				}
				else if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type)
					&& type.GetConstructor(Type.EmptyTypes) != null)
				{
					field.SetValue(target, Fill(Activator.CreateInstance(type)));
				}
			}
		}
		return target;
	}

	#endregion

	#region The player

	// Opens a popup the way the game does and waits until it has faded in.
	static T Open<T>(PopupQueue.PopupParameters parameters) where T : Popup
	{
		PopupQueue.CreatePopup<T>(parameters);
		Engine.Run(15);
		T popup = (T)PopupQueue.GetCurrentPopup();
		Assert.True(popup.CanProcessInputs());
		return popup;
	}

	// Taps a part of the open popup (found by name) with the mouse, then lets it fade out.
	static void Tap(string name)
	{
		GameObject button = FindInPopup(name);
		Input.SetMousePosition(GlobalGameObjects.UICamera.WorldToScreenPoint(button.transform.position));
		Input.SetMouseButton(0, true);
		Engine.Run(1);
		Input.SetMouseButton(0, false);
		Engine.Run(20);
	}

	static GameObject FindInPopup(string name)
	{
		foreach (Transform t in PopupQueue.GetCurrentPopup().transform.root.GetComponentsInChildren<Transform>())
		{
			if (t.name == name)
			{
				return t.gameObject;
			}
		}
		throw new ArgumentException("The popup has no " + name);
	}

	static void PressBack()
	{
		Input.SetKey(KeyCode.Escape, true);
		Engine.Run(1);
		Input.SetKey(KeyCode.Escape, false);
		Engine.Run(20);
	}

	static void AssertNoPopupOpen()
	{
		Assert.Null(PopupQueue.GetCurrentPopup());
		Assert.False(GlobalGameObjects.PopupManager.IsPopupOpen());
	}

	#endregion

	[Fact]
	public void OkPopupConfirmsThroughItsButtonAndCloses()
	{
		int confirmed = 0;
		Open<PopupOK>(new PopupQueue.PopupOKParameters { Title = "T_OK", CallbackConfirm = () => confirmed++ });
		Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());
		Assert.Equal(0f, Time.timeScale);

		Tap("ButtonYes");

		Assert.Equal(1, confirmed);
		AssertNoPopupOpen();
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void YesNoPopupCancelsOnceWhetherTappedOrBackedOutOf()
	{
		int confirmed = 0;
		int cancelled = 0;
		Open<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SURE", CallbackConfirm = () => confirmed++, CallbackCancel = () => cancelled++ });
		Tap("ButtonNo");
		Assert.Equal(1, cancelled);
		AssertNoPopupOpen();

		Open<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "T_SURE", CallbackConfirm = () => confirmed++, CallbackCancel = () => cancelled++ });
		PressBack();
		Assert.Equal(2, cancelled);
		Assert.Equal(0, confirmed);
		AssertNoPopupOpen();
	}

	[Fact]
	public void QueuedPopupsOpenOneAfterAnotherByPriority()
	{
		List<string> opened = new List<string>();
		PopupQueue.PopupDelegate onOpened = popup => opened.Add(PopupQueue.currentlyOpenPopupParameters.Title);
		PopupQueue.OnPopupOpened += onOpened;
		try
		{
			PopupQueue.CreatePopup<PopupOK>(new PopupQueue.PopupOKParameters { Title = "first", AddBackgroundPlane = true });
			PopupQueue.CreatePopup<PopupOK>(new PopupQueue.PopupOKParameters { Title = "low" });
			PopupQueue.CreatePopup<PopupYesNo>(new PopupQueue.PopupYesNoParameters { Title = "high", PopupPriority = 5, CallbackConfirm = () => { } });
			Engine.Run(15);

			Assert.Equal(new[] { "first" }, opened);
			Assert.True(PopupQueue.PopupAlreadyInQueue(new PopupQueue.PopupYesNoParameters()));
			Assert.Equal("high", PopupQueue.GetNextPopupParameters().Title);

			Tap("ButtonYes");
			Engine.Run(15);
			Assert.Equal(new[] { "first", "high" }, opened);
			Assert.True(PopupQueue.PopupCurrentlyActive<PopupYesNo>());
			Assert.Equal("first", PopupQueue.GetLastPopupParameters().Title);
			Assert.True(GlobalGameObjects.PopupManager.IsPopupOpen());

			Tap("ButtonYes");
			Engine.Run(15);
			Assert.Equal(new[] { "first", "high", "low" }, opened);
			Assert.Null(PopupQueue.GetNextPopupParameters());

			Tap("ButtonYes");
			AssertNoPopupOpen();
		}
		finally
		{
			PopupQueue.OnPopupOpened -= onOpened;
		}
	}

	[Fact]
	public void PopupManagerCountsOpenPopupsAndRefusesAnUnpairedClose()
	{
		PopupManager manager = GlobalGameObjects.PopupManager;
		Assert.Throws<InvalidOperationException>(() => manager.PopupClosed());

		manager.PopupOpened();
		manager.PopupOpened();
		manager.PopupClosed();
		Assert.True(manager.IsPopupOpen());
		manager.PopupClosed();
		Assert.False(manager.IsPopupOpen());
	}

	[Fact]
	public void SettingsAndInfoFireTheirCloseCallbackOnce()
	{
		int closed = 0;
		GameObject pauseButton = GlobalGameObjects.PauseButtonController.gameObject;
		Open<PopupSettings>(new PopupQueue.PopupSettingsParameters { Target = pauseButton, CallbackClose = () => closed++ });
		Tap("Back-Button");
		Assert.Equal(1, closed);
		AssertNoPopupOpen();

		Open<PopupInfo>(new PopupQueue.PopupInfoParameters { Target = pauseButton, Headline = "T_INFO_TITLE", Text = "T_INFO", CallbackClose = () => closed++ });
		PressBack();
		PressBack();
		Assert.Equal(2, closed);
		AssertNoPopupOpen();
	}
}
