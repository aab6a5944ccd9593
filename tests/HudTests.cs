using System.IO;
using UnityEngine;
using Xunit;

public class HudTests
{
	// Opens the HUD's settings drawer and clicks one of its buttons.
	static void ClickInDrawer(string button)
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		Game.Run(0.5f);
		BottomLeftPanel hud = GUIManager.Instance.BottomHudPanel.LeftPanel;
		hud.m_SettingsButton.gameObject.SendMessage("OnClick");
		Assert.True(hud.m_SettingsPanel.IsOpened);
		hud.m_SettingsPanel.transform.Find(button).gameObject.SendMessage("OnClick");
		Assert.False(hud.m_SettingsPanel.IsOpened);
		for (int i = 0; i < 30 && WindowsManager.Instance.ActiveWindow == null; i++) Game.Run(0.1f);
	}

	[Fact]
	public void TheSettingsWindowOpensFromTheDrawerAndItsSlidersSetTheVolumes()
	{
		ClickInDrawer("SettingsButton");
		var window = Assert.IsType<UISettingsWindow>(WindowsManager.Instance.ActiveWindow);
		Assert.Equal(PlayerProfileManager.Instance.UserId, window.transform.Find("UserInfo/UserIdLabel").GetComponent<UILabel>().text);
		float music = SoundManager.Instance.MusicVolume, sounds = SoundManager.Instance.SoundsVolume;
		window.transform.Find("MusicSlider").GetComponent<UISlider>().sliderValue = 0.5f;
		window.transform.Find("SoundSlider").GetComponent<UISlider>().sliderValue = 0.5f;
		Assert.Equal(0.075f, SoundManager.Instance.MusicVolume, 4);
		Assert.Equal(0.3f, SoundManager.Instance.SoundsVolume, 4);
		window.transform.Find("CloseButton").gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		Assert.Null(WindowsManager.Instance.ActiveWindow);
		SoundManager.Instance.MusicVolume = music;
		SoundManager.Instance.SoundsVolume = sounds;
	}

	[Fact]
	public void AScreenshotFromTheDrawerIsSavedAsAJpegOfTheScreen()
	{
		string path = Application.persistentDataPath + "/screenshot.jpg";
		File.Delete(path);
		ClickInDrawer("ScreenshotButton");
		var window = Assert.IsType<UIScreenshotWindow>(WindowsManager.Instance.ActiveWindow);
		window.transform.Find("SaveToGalleryButton").gameObject.SendMessage("OnClick");
		Game.Run(0.5f);
		Assert.Null(WindowsManager.Instance.ActiveWindow);
		var picture = new Texture2D(1, 1);
		Assert.True(picture.LoadImage(File.ReadAllBytes(path)));
		Assert.Equal(Screen.width, picture.width);
		Assert.Equal(Screen.height, picture.height);
	}

	[Fact]
	public void TheContractsButtonWithoutAControlCentreOffersToBuildIt()
	{
		TutorialTests.FinishTutorials();
		WindowsManager.Instance.CloseAllWindows();
		Assert.False(PlayerProfileManager.Instance.ControlCenterBuilded);
		GUIManager.Instance.BottomHudPanel.RightPanel.m_ContractsButton.gameObject.SendMessage("OnClick");
		Game.Run(1);
		var window = Assert.IsType<UIInfoWindowEx>(WindowsManager.Instance.ActiveWindow);
		Assert.Contains(window.GetComponentsInChildren<UILabel>(), l => l.text == "Needs a control centre");
		Assert.Contains(window.GetComponentsInChildren<UILabel>(), l => l.text == "Build");
		WindowsManager.Instance.CloseAllWindows();
	}
}
