using System;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// The cloud save and the autosave through the started game: a signed-in player who allows the cloud uploads the save,
// a fresh install downloads it, two saves in conflict are resolved by the player's choice, and the game saves itself
// when it is left and every five minutes.
public class CloudSaveTests : IDisposable
{
	const string kPlayer = "shepherd-1";

	public CloudSaveTests()
	{
		GameStart.Fresh();
	}

	public void Dispose()
	{
		GameStart.End();
	}

	static string CloudFile
	{
		get { return Path.Combine(Application.persistentDataPath, "cloud", "cloudsandsheep2.sav.snapshot"); }
	}

	// A start of the program with the player signed in (through the social stand-in's test method), up to the menu where
	// the cloud question comes; the player leaves the switch on and taps ok.
	static void StartSignedInAndAllowTheCloud()
	{
		galrerel.SocialGamingManager.Instance.SignInLocalPlayer(kPlayer, "Shepherd");
		Program.RegisterScenes();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		WaitFor<PopupCloudStorage>();
		// The player reads the question while the loading screen and the menu fade in, and taps ok until it takes the tap.
		UntilLoaded();
		for (int i = 0; i < 20 && GameObject.Find("ok") != null; i++)
		{
			Tap(GameObject.Find("ok"));
		}
	}

	static void UntilLoaded()
	{
		for (int i = 0; i < Program.kMaxStartFrames && !GlobalGameObjects.SaveGameManager.FinishedLoading(); i++)
		{
			Engine.Run(1);
		}
		Engine.Run(Program.kTapWait);
	}

	// Runs frames until a popup of that kind is open and takes taps, answering "no" to the questions before it.
	static T WaitFor<T>() where T : Popup
	{
		for (int i = 0; i < Program.kMaxStartFrames && !(PopupQueue.GetCurrentPopup() is T); i++)
		{
			Engine.Run(1);
			if (PopupQueue.GetCurrentPopup() is PopupYesNo && !(PopupQueue.GetCurrentPopup() is T))
			{
				Tap(GameObject.Find("ButtonNo"));
			}
		}
		Assert.IsType<T>(PopupQueue.GetCurrentPopup());
		Engine.Run(Program.kTapWait * 2);
		return (T)PopupQueue.GetCurrentPopup();
	}

	// A finger taps the button at its screen point; then the game answers.
	static void Tap(GameObject button)
	{
		Input.BeginTouch(0, GlobalGameObjects.UICamera.WorldToScreenPoint(button.transform.position));
		Engine.Step();
		Input.EndTouch(0);
		Engine.Run(Program.kTapWait);
	}

	// The button of the cloud popup's column whose tap does the given thing.
	static GameObject Column(PopupCloudStorageExtended popup, string action)
	{
		ButtonInputHandler button = Array.Find(popup.GetComponentsInChildren<ButtonInputHandler>(),
			b => b.OnInputEnd != null && b.OnInputEnd.Method.Name == action);
		Assert.NotNull(button);
		return button.gameObject;
	}

	// What a snapshot says of itself: version, date, play time, sheep, gems, device, installation.
	static string[] Description(byte[] snapshot)
	{
		return Encoding.UTF8.GetString(snapshot, 4, BitConverter.ToInt32(snapshot, 0)).Split('#');
	}

	// The first device: a new game played unsigned (the player gathers wool), then a second start signed in whose save
	// goes up once the cloud is allowed. If asked, the player comes back a day later and the game syncs again by
	// itself. Returns the snapshots that the cloud held and the installation.
	static byte[][] PlayOnTheFirstDevice(bool comeBackADayLater, out string installation)
	{
		GameStart.Start(30);
		GlobalGameObjects.ResourceManager.AddResource(Resource.Wool, 42, false);
		installation = galrerel.Framework.GetUniqueInstallationID();
		Engine.SendApplicationQuit();
		Assert.False(File.Exists(CloudFile));

		GameStart.Restart();
		StartSignedInAndAllowTheCloud();
		byte[] first = File.ReadAllBytes(CloudFile);
		if (!comeBackADayLater)
		{
			return new[] { first };
		}
		GlobalGameObjects.CloudStorageManager.lastAutoSyncTime = DateTime.Now.AddHours(-25).Ticks;
		Engine.SendApplicationPause(true);
		Engine.SendApplicationPause(false);
		Engine.Run(10);
		return new[] { first, File.ReadAllBytes(CloudFile) };
	}

	// A fresh install on a second device, signed in as the same player, whose cloud holds the given snapshot: the
	// question, then the popup that sets this device's new game against the cloud's save.
	static PopupCloudStorageExtended SecondDevice(byte[] cloud)
	{
		GameStart.Fresh();
		Directory.CreateDirectory(Path.GetDirectoryName(CloudFile));
		File.WriteAllBytes(CloudFile, cloud);
		StartSignedInAndAllowTheCloud();
		PopupCloudStorageExtended popup = WaitFor<PopupCloudStorageExtended>();
		Assert.Equal(CloudStorageManager.ConflictType.Local, popup.GetConflictType());
		return popup;
	}

	[Fact]
	public void TheSaveGoesUpAndAFreshInstallTakesItDown()
	{
		string installation;
		byte[] uploaded = PlayOnTheFirstDevice(false, out installation)[0];
		string[] description = Description(uploaded);
		Assert.Equal("3", description[(int)CloudStorageManager.SavegameInfo.Sheep]);
		Assert.Equal(installation, description[(int)CloudStorageManager.SavegameInfo.InstallationID]);

		// The second device shows the cloud's save beside its own; the player takes the cloud's.
		PopupCloudStorageExtended popup = SecondDevice(uploaded);
		Assert.NotEqual(installation, galrerel.Framework.GetUniqueInstallationID());
		Tap(Column(popup, "PromptDownloadFromCloud"));
		WaitFor<PopupYesNoText>();
		Tap(GameObject.Find("ButtonYes"));

		// The game loads again from the downloaded save: the first device's wool.
		SaveGameManager before = GlobalGameObjects.SaveGameManager;
		for (int i = 0; i < Program.kMaxStartFrames && before != null; i++)
		{
			Engine.Run(1);
		}
		UntilLoaded();
		Assert.True(SaveGameManager.loadedFromSavegame);
		Assert.Equal(3, GlobalGameObjects.FlockManager.GetSheepCount());
		Assert.Equal(42, GlobalGameObjects.ResourceManager.ResourceAmounts[Resource.Wool]);
	}

	[Fact]
	public void TwoDevicesSavingOverEachOtherLetThePlayerChooseOne()
	{
		string installation;
		byte[][] cloud = PlayOnTheFirstDevice(true, out installation);
		Assert.NotEqual(cloud[0], cloud[1]);

		// The second device opened the cloud's first save; meanwhile the first device synced again. The player keeps
		// this device's save, which the cloud now holds beside the other device's newer one.
		PopupCloudStorageExtended popup = SecondDevice(cloud[0]);
		File.WriteAllBytes(CloudFile, cloud[1]);
		Tap(Column(popup, "PromptUploadToCloud"));
		WaitFor<PopupYesNoText>();
		Tap(GameObject.Find("ButtonYes"));
		popup = WaitFor<PopupCloudStorageExtended>();
		Assert.Equal(CloudStorageManager.ConflictType.Remote, popup.GetConflictType());

		// The player chooses save A, this device's: it becomes the cloud's, and the conflict is gone.
		Tap(Column(popup, "ResolveCloudConflictWithLocal"));
		Engine.Run(10);
		string[] description = Description(File.ReadAllBytes(CloudFile));
		Assert.Equal(galrerel.Framework.GetUniqueInstallationID(), description[(int)CloudStorageManager.SavegameInfo.InstallationID]);
		Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(CloudFile), "*.conflict"));
	}

	[Fact]
	public void TheGameSavesWhenItIsLeftAndEveryFiveMinutes()
	{
		GameStart.Start(30);
		string[] files = Array.ConvertAll(new[] { "Manager", "GlobalObjects", "SpecificObjects_kFarm", "Local" },
			file => Path.Combine(Application.persistentDataPath, "cns2_" + file + ".xml"));
		Action delete = () => Array.ForEach(files, File.Delete);
		Func<bool> saved = () => Array.TrueForAll(files, File.Exists);

		delete();
		Engine.SendApplicationPause(true);
		Assert.True(saved());
		Engine.SendApplicationPause(false);

		// The timer starts anew from that save; here a frame is a second of game time.
		float frame = Time.captureDeltaTime;
		delete();
		try
		{
			Time.captureDeltaTime = 1f;
			Engine.Run(290);
			Assert.False(File.Exists(files[0]));
			Engine.Run(15);
			Assert.True(saved());
		}
		finally
		{
			Time.captureDeltaTime = frame;
		}
	}
}
