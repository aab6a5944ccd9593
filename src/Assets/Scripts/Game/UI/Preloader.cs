/*
 * Runs the loading screen: once per process it plays intro movies, then shows a localized
 * background and drives the asset-bundle content provider's initialization. Each progress report
 * from the provider becomes label text and an indicator width. If initialization fails, the screen
 * shows an error and waits for a tap, which Update turns into a new attempt; on success it loads
 * m_LevelName additively. The coroutines share m_progress, m_WaitingForRetryTap and
 * m_DebugErrorLabel with the per-frame Update and OnGUI. Two static flags make the movies and the
 * loading-time report happen only once per process.
 */
using System;
using System.Collections;
using TransportEmpire.AssetBundlesContentProvider;
using UnityEngine;

public sealed class Preloader : MonoBehaviour
{
	public bool UseAPKExpansionFiles
	{
		get
		{
			return this.m_useAPKExpansionFiles;
		}
	}

	private void Awake()
	{
		if (this.UseAPKExpansionFiles)
		{
			this.CheckOBB();
		}
		// The panel stays hidden until Start has finished its movies.
		if (this.m_Panel != null)
		{
			this.m_Panel.SetActive(false);
		}
	}

	private IEnumerator Start()
	{
		// Disabling the component stops Update and OnGUI, so no retry tap is read until setup is
		// re-enabled at the end of Start.
		base.enabled = false;
		int FirstTimeSeeIntro = PlayerPrefs.GetInt("FirstTimeSeeIntro", 0);
		float timeSpend = Time.realtimeSinceStartup;
		if (Preloader.m_FirstTimeStartApp)
		{
			Handheld.PlayFullScreenMovie("TalriTecLogo.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
			Preloader.m_FirstTimeStartApp = false;
			yield return new WaitForSeconds(0.5f);
			// Handheld movie playback pauses the game, so the elapsed time covers the logo's
			// length plus the 0.5 s wait. A logo watched for 7 s gives 7.5 > 6 and the intro
			// plays; skipping the logo after 2 s plays the intro only if it was never seen before.
			if (Time.realtimeSinceStartup - timeSpend > this.FirstMovieTime || FirstTimeSeeIntro < 1)
			{
				if (Application.systemLanguage == SystemLanguage.Russian)
				{
					Handheld.PlayFullScreenMovie("TRS-EMPRU.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
				}
				else
				{
					Handheld.PlayFullScreenMovie("TRS-EMPEN.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
				}
			}
			// The counter stops at 1, recording in saved preferences that the intro has been seen.
			if (FirstTimeSeeIntro < 1)
			{
				FirstTimeSeeIntro++;
				PlayerPrefs.SetInt("FirstTimeSeeIntro", FirstTimeSeeIntro);
				PlayerPrefs.Save();
			}
		}
		yield return new WaitForSeconds(0.1f);
		if (this.m_Panel != null)
		{
			this.m_Panel.SetActive(true);
		}
		if (this.m_Indicator != null)
		{
			// The indicator's starting width becomes its full-progress width, which UpdateProgress
			// scales.
			this.m_tileSpriteMaxSize = this.m_Indicator.dimensions.x;
		}
		if (this.m_Background != null)
		{
			string textureName = "load-window_en";
			if (Application.systemLanguage == SystemLanguage.Russian)
			{
				textureName = "load-window_ru";
			}
			// The texture is kept so HidePreloader and DestroyPreloader can unload it.
			this.m_BackgroundTexture = (Resources.Load("Textures/Preloader/" + textureName) as Texture2D);
			this.m_Background.GetComponent<Renderer>().material.mainTexture = this.m_BackgroundTexture;
		}
		base.enabled = true;
		this.UpdateProgress(0f);
		base.StartCoroutine(this.InitializeContentProvider());
		yield break;
	}

	private IEnumerator InitializeContentProvider()
	{
		// Cleared so a new attempt does not show the previous attempt's error.
		this.m_DebugErrorLabel = null;
		if (!DynamicContentProvider.Initialized)
		{
			GameObject loaderObject = new GameObject("DynamicContentProvider");
			AssetBundlesContentProvider instance = loaderObject.AddComponent<AssetBundlesContentProvider>();
			instance.IntitializationProgressReporter = new Action<IProgressReport>(this.HandleAssetBundlesContentProviderProgressReport);
			instance.InitializationErrorReporter = delegate(IErrorReport err)
			{
				this.HandleAssetBundlesContentProviderErrorReport(err);
			};
			this.m_progress = 0f;
			this.UpdateProgress(0f);
			this.m_LoadingLabel.SetColor(this.m_NormalColor);
			this.m_Indicator.color = Color.white;
			IEnumerator initialization = instance.Initialize();
			// The provider's enumerator is stepped by hand, once per frame after an initial frame,
			// until it finishes; the values it yields are not passed to Unity.
			do
			{
				yield return null;
			}
			while (initialization.MoveNext());
			// A failed attempt leaves the bar full, discards the provider object so the next
			// attempt builds a new one, and arms the tap retry that Update polls.
			if (!DynamicContentProvider.Initialized)
			{
				this.UpdateProgress(1f);
				UnityEngine.Object.Destroy(instance.gameObject);
				this.m_WaitingForRetryTap = true;
			}
			else
			{
				this.UpdateProgress(0f);
				if (!string.IsNullOrEmpty(this.m_LevelName))
				{
					yield return base.StartCoroutine(this.LoadLevelCoroutine(this.m_LevelName));
				}
			}
		}
		else
		{
			// When the provider already exists, it is reinitialized in place instead of being
			// created again.
			DynamicContentProvider.Instance.Reinitialize();
			if (!string.IsNullOrEmpty(this.m_LevelName))
			{
				yield return base.StartCoroutine(this.LoadLevelCoroutine(this.m_LevelName));
			}
		}
		yield break;
	}

	private void HandleAssetBundlesContentProviderProgressReport(IProgressReport report)
	{
		if (report is ContentListAndMetaLoadingProgress)
		{
			ContentListAndMetaLoadingProgress contentListAndMetaLoadingProgress = (ContentListAndMetaLoadingProgress)report;
			this.m_LoadingLabel.SetText(LocMan.GetConstantStr("LOADING_LIST"), true);
			this.UpdateProgress(contentListAndMetaLoadingProgress.Progress);
		}
		else if (report is LocalAssetBundleLoadingProgress)
		{
			LocalAssetBundleLoadingProgress localAssetBundleLoadingProgress = (LocalAssetBundleLoadingProgress)report;
			this.m_LoadingLabel.SetText(LocMan.GetConstantStrFormat("LOADING_FROM_CACHE", new object[]
			{
				localAssetBundleLoadingProgress.BundleIndex,
				localAssetBundleLoadingProgress.TotalBundlesNumber
			}), false);
			// Each report type picks its own label; bundle-count reports map index over total onto
			// the bar, so bundle 3 of 12 gives 0.25.
			this.UpdateProgress((float)localAssetBundleLoadingProgress.BundleIndex / (float)localAssetBundleLoadingProgress.TotalBundlesNumber);
		}
		else if (report is RemoteAssetBundleLoadingProgress)
		{
			RemoteAssetBundleLoadingProgress remoteAssetBundleLoadingProgress = (RemoteAssetBundleLoadingProgress)report;
			this.m_LoadingLabel.SetText(LocMan.GetConstantStrFormat("DOWNLOADING", new object[]
			{
				remoteAssetBundleLoadingProgress.BundleIndex,
				remoteAssetBundleLoadingProgress.TotalBundlesNumber,
				remoteAssetBundleLoadingProgress.CurrentProgressInMbs,
				remoteAssetBundleLoadingProgress.TotalMbsToDownload
			}), false);
			this.UpdateProgress(remoteAssetBundleLoadingProgress.OverallRemoteBundlesProgress);
		}
		else if (report is CachingDynamicAssetsProgress)
		{
			CachingDynamicAssetsProgress cachingDynamicAssetsProgress = (CachingDynamicAssetsProgress)report;
			this.m_LoadingLabel.SetText(LocMan.GetConstantStrFormat("CACHING", new object[]
			{
				cachingDynamicAssetsProgress.CurrentBundleIndex,
				(float)cachingDynamicAssetsProgress.TotalBundlesAmount
			}), false);
			this.UpdateProgress((float)cachingDynamicAssetsProgress.CurrentBundleIndex / (float)cachingDynamicAssetsProgress.TotalBundlesAmount);
		}
	}

	private void HandleAssetBundlesContentProviderErrorReport(IErrorReport report)
	{
		NativeLogger.LogFormat("Error during initializing AssetBundlesContentProvider: {0}", new object[]
		{
			report.ToString()
		});
		if (report is NotEnoughSpaceError)
		{
			this.m_LoadingLabel.SetText(LocMan.GetConstantStr("NO_ENOUGH_SPACE_ERROR"), false);
		}
		else
		{
			this.m_LoadingLabel.SetText(LocMan.GetConstantStr("DOWNLOAD_ERROR"), false);
		}
		this.m_LoadingLabel.SetColor(this.m_ErrorColor);
		this.m_Indicator.color = this.m_ErrorColor;
		// Only debug builds keep the report text, which OnGUI shows while a retry is pending.
		if (Debug.isDebugBuild)
		{
			this.m_DebugErrorLabel = report.ToString();
		}
	}

	private void Update()
	{
		// GetMouseButton also reads true for a touch on mobile; clearing the flag first keeps a
		// held press from starting a new attempt every frame.
		if (this.m_WaitingForRetryTap && Input.GetMouseButton(0))
		{
			this.m_WaitingForRetryTap = false;
			base.StartCoroutine(this.InitializeContentProvider());
		}
	}

	private void OnGUI()
	{
		if (Debug.isDebugBuild && this.m_WaitingForRetryTap && this.m_DebugErrorLabel != null)
		{
			Color color = GUI.color;
			GUI.color = new Color(0.7f, 0f, 0f);
			// Draws the error in dark red, centred along the top of the screen, then restores the
			// previous GUI colour.
			GUILayout.BeginArea(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height));
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.FlexibleSpace();
			GUILayout.Label("<b>" + this.m_DebugErrorLabel + "</b>", new GUILayoutOption[0]);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			GUI.color = color;
		}
	}

	private IEnumerator LoadLevelCoroutine(string levelName)
	{
		string loadingLabel = LocMan.GetConstantStr("LOADING");
		if (this.m_LoadingLabel != null)
		{
			this.m_LoadingLabel.SetText(loadingLabel, false);
		}
		// Loading time is measured only for the first game load in the process, and only when the
		// location to load is unset or the default one.
		if (!Preloader.s_FirstGameLoadingMeasured)
		{
			if (GameManager.LoadingLocationItemId == 0 || GameManager.LoadingLocationItemId == Location.DEFAULT_ITEM_ID)
			{
				this.m_GameLoadingTimer = Timer.Start();
			}
		}
		// The additive load keeps the preloader on screen while the level arrives; it goes away
		// only when HidePreloader or DestroyPreloader destroys it.
		AsyncOperation application = Application.LoadLevelAdditiveAsync(levelName);
		while (!application.isDone)
		{
			Debug.LogFormat("Level loading progress: {0}", new object[]
			{
				application.progress
			});
			// Yielding the operation resumes this coroutine once loading completes.
			yield return application;
		}
		yield break;
	}

	public void UpdateProgress(float progress)
	{
		this.m_progress = progress;
		// Only values above 1 are clamped; a negative value passes through to the width unchanged.
		if (this.m_progress > 1f)
		{
			this.m_progress = 1f;
		}
		if (this.m_Indicator != null)
		{
			this.m_Indicator.dimensions = new Vector2(this.m_progress * this.m_tileSpriteMaxSize, this.m_Indicator.dimensions.y);
		}
	}

	public void HidePreloader()
	{
		// The timer is stopped and reported only once per process, because the static flag is set
		// here.
		if (!Preloader.s_FirstGameLoadingMeasured && this.m_GameLoadingTimer != null)
		{
			float time = this.m_GameLoadingTimer.StopAndDestroy();
			this.m_GameLoadingTimer = null;
			Preloader.s_FirstGameLoadingMeasured = true;
			if (StatisticsManager.Instance != null)
			{
				StatisticsManager.Instance.ReportGameLoadingTime(time);
			}
		}
		Resources.UnloadAsset(this.m_BackgroundTexture);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private IEnumerator DestroyPreloader()
	{
		yield return new WaitForSeconds(this.m_DelayAfterLoad);
		Resources.UnloadAsset(this.m_BackgroundTexture);
		UnityEngine.Object.Destroy(base.gameObject);
		yield break;
	}

	private void CheckOBB()
	{
		// Expansion files are checked only on Android. A missing main file is fetched, while
		// missing external storage is only logged.
		if (!GooglePlayDownloader.RunningOnAndroid())
		{
			return;
		}
		string expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
		if (expansionFilePath == null)
		{
			Debug.LogError("External storage is not available!");
			return;
		}
		string mainOBBPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
		if (mainOBBPath == null)
		{
			GooglePlayDownloader.FetchOBB();
		}
	}

	public float m_IndicatorRotationSpeedFactor = 10f;

	public float m_IndicatorMinAngle = 50f;

	public float m_IndicatorMaxAngle = 170f;

	/// <summary>
	/// Seconds DestroyPreloader waits before removing the preloader.
	/// </summary>
	public float m_DelayAfterLoad = 1f;

	/// <summary>
	/// Level loaded additively once content is ready; an empty name skips loading.
	/// </summary>
	public string m_LevelName;

	public tk2dTiledSprite m_Indicator;

	public GameObject m_Background;

	public PreloaderLoadingLabel m_LoadingLabel;

	public GameObject m_Panel;

	private Color m_NormalColor = Color.white;

	private Color m_ErrorColor = new Color(0.8156863f, 0.31764707f, 0.31764707f);

	private bool m_WaitingForRetryTap;

	private string m_DebugErrorLabel;

	private Timer m_GameLoadingTimer;

	/// <summary>
	/// Static, so only the first game load in the process is timed.
	/// </summary>
	private static bool s_FirstGameLoadingMeasured;

	[SerializeField]
	private bool m_useAPKExpansionFiles;

	private float m_tileSpriteMaxSize;

	private float m_progress;

	private Texture2D m_BackgroundTexture;

	/// <summary>
	/// Seconds the logo step must exceed for the intro to play again after it has been seen once.
	/// </summary>
	private float FirstMovieTime = 6f;

	/// <summary>
	/// Static and true at startup; cleared after the first logo so later Preloaders in the same
	/// process skip the movies.
	/// </summary>
	private static bool m_FirstTimeStartApp = true;
}
