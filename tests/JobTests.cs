// One test a job of ../shared/JOBS.md, run from the Player's scenes and commands.
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using cn.sharerec;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class JobTests : Play {
	[Fact]
	public void RightPasswordIsKeptAndOpensTheSplash() {
		// Password 444444 must leave the server's reply in PlayerPrefs under responsePW, and that
		// reply names the receiver Sue. Play's constructor empties this key first.
		Player.Open("PasswordScene");
		Do("type 444444");
		Until(() => Host.activeScene == "SplashScene");
		Assert.Contains("\"toName\":\"Sue\"", PlayerPrefs.GetString("responsePW"));
	}

	[Fact]
	public void TestButtonUnlocksTheSample() {
		Player.Open("PasswordScene");
		// Without typing, the test button unlocks the sample gift, whose stored reply names Lily.
		Do("click TestRawImage");
		Until(() => Host.activeScene == "SplashScene");
		Assert.Contains("\"toName\":\"Lily\"", PlayerPrefs.GetString("responsePW"));
	}

	[Fact]
	public void XButtonClearsTheField() {
		Player.Open("PasswordScene");
		Do("type 123", "click XRawImage");
		// "123" is typed first, so an empty field shows that the X button cleared it rather than
		// that nothing was ever typed.
		Assert.Equal("", Object.FindObjectOfType<InputField>().text);
	}

	[Fact]
	public void BackShareAndHelpGoToThePhoneApp() {
		Player.Open("PasswordScene");
		Do("click BackRawImage");
		Scanner("444444");
		Do("click UIBack", "click UIShoulu", "click UIHelp");
		// Log holds only this test's output, and the regex collects every ".goto" call in order.
		// The back button on the password scene gives the first gotoMain. The scanner's back,
		// share and help buttons give the other three, in the order they were clicked.
		Assert.Equal(new[] { ".gotoMain", ".gotoMain", ".gotoShare", ".gotoHelp" },
			Regex.Matches(Log, @"\.goto\w+").Select(m => m.Value));
	}

	[Fact]
	public void SplashLoadsTheBundlesAndOpensTheScanner() {
		// A new version, so that nothing comes from the cache, and a dependency that the server lacks.
		string data = Path.Combine(System.AppContext.BaseDirectory, "data");
		string version = File.ReadAllText(Path.Combine(data, "version"));
		// The finally block puts back the bundle and the version text, so later tests see the
		// original data even if an assertion here fails.
		File.Move(Path.Combine(data, "props.unity3d"), Path.Combine(data, "props.moved"));
		File.WriteAllText(Path.Combine(data, "version"), "2");
		try {
			Player.Open("PasswordScene");
			Do("type 444444");
			// A missing dependency shows in the log as the server's 404. The extra 0.2 s then
			// shows that the splash stays up instead of going on to the scanner.
			Until(() => Log.Contains("404 Not Found"));
			Do("wait 0.2");
			Assert.Equal("SplashScene", Host.activeScene);
		} finally {
			File.Move(Path.Combine(data, "props.moved"), Path.Combine(data, "props.unity3d"));
			File.WriteAllText(Path.Combine(data, "version"), version);
		}
		// With the data restored, the same password now has to get through the splash.
		Player.Open("PasswordScene");
		Do("type 444444");
		Until(() => Host.activeScene == "SplashScene");
		// This Text is taken while the splash is up and read after the scanner opens, so it holds
		// the last percentage the splash wrote.
		Text percent = Find("ProcessText").GetComponent<Text>();
		Until(() => Host.activeScene == "Vuforia-3-CloudRecognition");
		Do("");
		Assert.Equal("100%", percent.text);
		CloudRecoTrackableEventHandler gift = Object.FindObjectOfType<CloudRecoTrackableEventHandler>();
		// The gift's body material and model prefab come from the downloaded bundles: a bundle's
		// materials are named assets, and its prefabs are built from their JSON nodes.
		Assert.Equal("body.mat", gift.bodyMaterial.name);
		Assert.Equal("TargetObj", gift.ModelobjPrefab.name);
	}

	[Fact]
	public void FoundCardPlaysTheGift() {
		// Here Scanner skips its 0.3 s wait, so the card is found while the gift's downloads may
		// still be running.
		CloudRecoTrackableEventHandler gift = Scanner("888888", downloaded: false);
		Do("found", "wait 0.3");
		// Password 888888 is the girl's drink scene, so no cat model is built.
		Assert.Null(Find("newcat@stand"));
		Assert.Equal("Drink", Find("showgirl_stand").GetComponent<Animator>().current);
		Assert.NotNull(Find("GirlDrink"));
		AudioSource music = Find("Mus").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal("GirlMusic4", music.clip.name);
		Assert.Equal("Lily", Find("PersonNameText").GetComponent<TextMesh>().text);
		// The photo's texture is the downloaded 4 by 3 image, decoded to RGBA by the WWW texture
		// getter.
		Assert.Equal((4, 3), (gift.PhotoMaterial.mainTexture.width, gift.PhotoMaterial.mainTexture.height));
		Assert.Equal("voice1.wav", Find("PhotoGift").GetComponent<AudioSource>().clip.name);
		Assert.True(Find("Lizi").GetComponent<ParticleSystem>().isPlaying);
		// Once the card is found, cloud recognition is stopped and the title text is hidden.
		Assert.False(TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder.recognising);
		Assert.False(Find("titleText").GetComponent<Text>().enabled);
		Do("wait 5.9");
		// 6.2 s after the find (0.3 plus 5.9), the cup "beizi" has been moved under the right-hand
		// bone.
		Assert.Equal("Bip001 R Hand", Find("beizi").transform.parent.name);
	}

	[Fact]
	public void TapsPauseTheCharacterAndPlayTheVoice() {
		CloudRecoTrackableEventHandler gift = Scanner("888888");
		Do("found", "tap showgirl_stand");
		Animator girl = Find("showgirl_stand").GetComponent<Animator>();
		// A tap on the character sets its Animator speed to 0, and a second tap brings it back to
		// 1.
		Assert.Equal(0, girl.speed);
		Do("tap showgirl_stand", "tap VoiceBtn");
		Assert.Equal(1, girl.speed);
		AudioSource voice = Find("PhotoGift").GetComponent<AudioSource>();
		Assert.True(voice.isPlaying);
		Do("wait 1.1");
		// After 1.1 s of voice, the button shows one of its frame textures. Tapping the button
		// again stops the voice and puts back the default texture.
		Assert.Contains(gift.VoiceBtnMat.mainTexture, gift.VoiceBtnTexs);
		Do("tap VoiceBtn", "wait 0.1");
		Assert.False(voice.isPlaying);
		Assert.Equal(gift.VoiceBtnDefTex, gift.VoiceBtnMat.mainTexture);
	}

	[Fact]
	public void FinaleFadesTurnsAndTypesTheMessage() {
		CloudRecoTrackableEventHandler gift = Scanner("444444");
		Do("found");
		Animator girl = Find("showgirl_stand").GetComponent<Animator>();
		// Frames run until the girl's Animator reaches the "finel" state; the checks after the 0.3
		// s wait look at the finale halfway through.
		Until(() => girl.current == "finel");
		Transform photo = Find("PhotoGift").transform;
		TextMesh words = Find("GfitWordsText").GetComponent<TextMesh>();
		Do("wait 0.3");
		Assert.True(Find("Huishou").activeInHierarchy);
		Assert.InRange(gift.valuTime, 0.05f, 0.9f);
		Assert.Equal(gift.valuTime, gift.bodyMaterial.GetFloat("_node_5719"), 3);
		// The photo turns as 180 minus 180 times valuTime; for example, valuTime 0.5 gives 90
		// degrees. The comparison is rounded to 2 decimals, and the one above it to 3.
		Assert.Equal(180 - 180 * gift.valuTime, photo.localRotation.eulerAngles.y, 2);
		Assert.InRange(words.text.Length, 1, "Hello!".Length - 1);
		// xUnit's StartsWith takes the expected start first, so this checks that the typed text is
		// a prefix of "Hello!". The line above makes it a proper, non-empty one.
		Assert.StartsWith(words.text, "Hello!");
		// When the animation ends, the message is complete, the photo has turned to about 0
		// degrees, the card has faded in, the girl no longer takes taps and Huishou is gone.
		Until(() => !gift.isAnimation);
		Assert.Equal("Hello!", words.text);
		Assert.InRange(photo.localRotation.eulerAngles.y, 0, 5);
		Assert.InRange(gift.CardMaterial.GetFloat("_node_5719"), 0.97f, 1);
		Assert.False(girl.GetComponent<Collider>().enabled);
		Assert.Null(Find("Huishou"));
	}

	[Fact]
	public void LostCardHidesAndPausesUntilFoundAgain() {
		Scanner("888888");
		Do("found", "tap VoiceBtn", "lost");
		GameObject girl = Find("showgirl_stand");
		// A loss hides and pauses everything: renderer, collider, animation, particles and voice.
		// It also clears the trackables and restarts recognition.
		Assert.False(girl.GetComponent<Renderer>().enabled);
		Assert.False(girl.GetComponent<Collider>().enabled);
		Assert.Equal(0, girl.GetComponent<Animator>().speed);
		Assert.False(Find("Lizi").GetComponent<ParticleSystem>().isPlaying);
		Assert.False(Find("PhotoGift").GetComponent<AudioSource>().isPlaying);
		Assert.Contains("TargetFinder: trackables cleared", Log);
		Assert.True(TrackerManager.Instance.GetTracker<ObjectTracker>().TargetFinder.recognising);
		Do("found");
		Assert.True(girl.GetComponent<Renderer>().enabled);
		Assert.Equal(1, girl.GetComponent<Animator>().speed);
		// Finding the card again resumes the same model in its Drink state instead of starting
		// over.
		Assert.Equal("Drink", girl.GetComponent<Animator>().current);
	}

	[Fact]
	public void PhotoSavesTheScreenAsPng() {
		Scanner("444444");
		Do("click UISelectPho", "click UIMade");
		// Single fails if there is no screenshot or more than one, so the file is deleted at the
		// end of the test.
		string file = Directory.GetFiles(Application.persistentDataPath, "Screenshot*.png").Single();
		// These four bytes are the PNG signature that EncodeToPNG writes at the start of the file.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
		Texture shown = Find("SouluRawImage").GetComponent<RawImage>().texture;
		Assert.Equal((1080, 1920), (shown.width, shown.height));
		File.Delete(file);
	}

	[Fact]
	public void RecordStartsWithTimerAndStopsWithScreenshot() {
		Scanner("444444");
		Do("click UIMade", "wait 0.5");
		Assert.True(ShareREC.recording);
		Assert.True(Find("TimeText").GetComponent<Text>().enabled);
		// After the 0.5 s wait, the timer text has to show an elapsed time between 0.3 and 1.
		Assert.InRange(float.Parse(Find("TimeText").GetComponent<Text>().text), 0.3f, 1);
		Do("click UIMade");
		Assert.False(ShareREC.recording);
		// Stopping a recording saves a screenshot. It is deleted here so the Single calls of other
		// tests find only their own file.
		File.Delete(Directory.GetFiles(Application.persistentDataPath, "Screenshot*.png").Single());
		Do("click UIMade");
		FieldInfo started = typeof(ScanerUIManagement).GetField("nowTime", BindingFlags.NonPublic | BindingFlags.Instance);
		// Moving the private start time 30 s back makes the next frame see 30 s of recording, and
		// by then recording has stopped.
		started.SetValue(Object.FindObjectOfType<ScanerUIManagement>(), Time.time - 30);
		Do("");
		Assert.False(ShareREC.recording);
	}

	[Fact]
	public void CameraFlashAndSoundSwitch() {
		Scanner("444444");
		Do("found", "click UISwitchCamera");
		Assert.Equal(CameraDevice.CameraDirection.CAMERA_FRONT, CameraDevice.Instance.direction);
		Do("click UISwitchCamera", "click UISwitchFlashing");
		Assert.Equal(CameraDevice.CameraDirection.CAMERA_BACK, CameraDevice.Instance.direction);
		Assert.True(CameraDevice.Instance.torch);
		Assert.Equal("flashedTexture", Find("flashRawImage").GetComponent<RawImage>().texture.name);
		Do("click UISwitchMute");
		// Mute has to reach every AudioSource in the scene, and the second click has to unmute all
		// of them again.
		Assert.All(Object.FindObjectsOfType<AudioSource>(), a => Assert.True(a.mute));
		Assert.Equal("mutedTexture", Find("muteRawImage").GetComponent<RawImage>().texture.name);
		Do("click UISwitchFlashing", "click UISwitchMute");
		Assert.False(CameraDevice.Instance.torch);
		Assert.All(Object.FindObjectsOfType<AudioSource>(), a => Assert.False(a.mute));
	}

	[Fact]
	public void ResetDestroysTheModelAndTheNextFindBuildsItAgain() {
		CloudRecoTrackableEventHandler gift = Scanner("444444");
		Do("found");
		GameObject model = gift.Modelobj;
		// The body fade and startTyping are set to non-reset values first, so the asserts below
		// show that the reset puts them back to 0 and false.
		gift.bodyMaterial.SetFloat("_node_5719", 0.5f);
		InputWords.startTyping = true;
		Do("click UIRest");
		Assert.True(model == null);
		Assert.False(gift.isAnimation);
		Assert.False(InputWords.startTyping);
		Assert.Equal(0, gift.bodyMaterial.GetFloat("_node_5719"));
		Assert.True(Find("titleText").GetComponent<Text>().enabled);
		Do("found");
		Assert.NotNull(gift.Modelobj);
		// After the reset, the next find builds a new model and starts it in the 444444 scene's
		// Qiaqia state.
		Assert.Equal("Qiaqia", Find("showgirl_stand").GetComponent<Animator>().current);
	}

	[Fact]
	public void SwitchViewLaysTheModelFlatAndBack() {
		CloudRecoTrackableEventHandler gift = Scanner("444444");
		Do("found", "click UISwitchView");
		// Switching the view turns the model 90 degrees about x, moves it and raises the photo by
		// 0.3 in z. A second click restores both.
		Assert.Equal("(90, 0, 0)", gift.Modelobj.transform.localRotation.eulerAngles.ToString());
		Assert.Equal("(0, 0.475, -0.71)", gift.Modelobj.transform.localPosition.ToString());
		Assert.Equal("(0, 0.705, 0.45)", Find("PhotoGift").transform.position.ToString());
		Do("click UISwitchView");
		Assert.Equal("(0, 0, 0)", gift.Modelobj.transform.localRotation.eulerAngles.ToString());
		Assert.Equal("(0, 0.705, 0.15)", Find("PhotoGift").transform.position.ToString());
	}

	[Fact]
	public void ShowPanelTurnsOver() {
		Scanner("444444");
		Animator panel = Find("ShowPanelAnim").GetComponent<Animator>();
		Do("click UISwitchShowPanel");
		// Each click flips the panel Animator's isShow flag.
		Assert.True(panel.GetBool("isShow"));
		Do("click UISwitchShowPanel");
		Assert.False(panel.GetBool("isShow"));
	}

	[Fact]
	public void LoadAssetBundleKeepsTheTextureAndInstantiatesTheAsset() {
		// The scene takes its server, bundle and asset names as arguments. The bundle's
		// "texture.jpg" is kept in myTexture, and the Gift prefab is instantiated.
		Player.Open("LoadAssetBundle", "url=http://giftserver.example/", "assetBundleName=props.unity3d", "assetName=Gift.prefab");
		Until(() => Find("Gift") != null);
		Assert.Equal("texture.jpg", Object.FindObjectOfType<LoadAssetBundle>().myTexture.name);
		Player.Open("LoadAssetBundle", "url=http://giftserver.example/", "assetBundleName=none.unity3d");
		// A bundle the server does not have is reported in the log as its 404.
		Until(() => Log.Contains("404 Not Found"));
	}

	[Fact]
	public void LoadAssetsLoadsTheIosBundlesThenTheScanner() {
		string folder = Path.Combine(Application.streamingAssetsPath, "AssetBundles", "iOS");
		Player.Open("LoadAssets");
		// With no iOS folder yet, the load fails, and the log names the missing manifest file
		// "IOS".
		Until(() => Log.Contains(Path.Combine(folder, "IOS") + "'"));
		Directory.CreateDirectory(folder);
		foreach (string bundle in new[] { "scene.unity3d", "characters.unity3d" })
			File.Copy(Path.Combine(System.AppContext.BaseDirectory, "data", bundle), Path.Combine(folder, bundle), true);
		// The manifest goes in under the name IOS, but props.unity3d is left out, so loading stops
		// at props and the scene stays on LoadAssets.
		File.Copy(Path.Combine(System.AppContext.BaseDirectory, "data", "AssetBundles.ab"), Path.Combine(folder, "IOS"), true);
		Player.Open("LoadAssets");
		Until(() => Log.Contains("props.unity3d'"));
		Do("wait 0.2");
		Assert.Equal("LoadAssets", Host.activeScene);
		File.Copy(Path.Combine(System.AppContext.BaseDirectory, "data", "props.unity3d"), Path.Combine(folder, "props.unity3d"), true);
		Player.Open("LoadAssets");
		// Once props.unity3d is present as well, every bundle loads and the scanner opens.
		Until(() => Host.activeScene == "Vuforia-3-CloudRecognition");
	}

	[Fact]
	public void LoadScenesLoadsTheSceneBundleThenTheScene() {
		Directory.CreateDirectory(Path.Combine(Application.dataPath, "AssetBundles"));
		// The scene bundle is read from dataPath/AssetBundles. When a bundle is parsed, the scene
		// names it lists are added to Host.loaded.
		File.Copy(Path.Combine(System.AppContext.BaseDirectory, "data", "scene.unity3d"), Path.Combine(Application.dataPath, "AssetBundles", "scene.unity3d"), true);
		Player.Open("LoadScenes", "sceneAssetBundle=missing.unity3d", "sceneName=PasswordScene");
		Until(() => Log.Contains("missing.unity3d'"));
		// A missing bundle is logged by its file name, and an existing one opens the named scene.
		Player.Open("LoadScenes", "sceneAssetBundle=scene.unity3d", "sceneName=Vuforia-3-CloudRecognition");
		Until(() => Host.activeScene == "Vuforia-3-CloudRecognition");
	}
}
