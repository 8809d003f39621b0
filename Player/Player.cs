// The Player's scenes and commands. Each scene holds only the objects and inspector values that its scripts use;
// prefabs for inspector fields are assets, outside the scene.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the Player's scenes as Host builders and drives them. Open builds a scene, sets fields on
/// the script held in main, and runs a frame. Do turns one command line into calls on the scene's
/// objects, then runs a frame.
/// </summary>
public static class Player {
	/// <summary>
	/// At 33 ms a frame there are about 30 frames a second. The wait command sleeps this long
	/// between frames, and Program uses it as the timeout while it waits for an input line.
	/// </summary>
	public const int FrameMilliseconds = 33;
	/// <summary>
	/// The script that Open's field=value pairs go to. Each scene builder sets it while Host.Open
	/// runs it, so it always names a script of the scene just built.
	/// </summary>
	static MonoBehaviour main;

	/// <summary>
	/// Must run before Open, because Host.Open looks up the builders registered here. The screen is
	/// portrait, 1080 by 1920, so its centre is (540, 960), which Camera uses for its conversions.
	/// </summary>
	public static void Setup(string folder) {
		Application.persistentDataPath = Path.Combine(folder, "persistent");
		Application.dataPath = Path.Combine(folder, "Data");
		Application.streamingAssetsPath = Path.Combine(folder, "Data", "StreamingAssets");
		Directory.CreateDirectory(Application.persistentDataPath);
		Screen.width = 1080;
		Screen.height = 1920;
		Host.Register("PasswordScene", PasswordScene);
		Host.Register("SplashScene", SplashScene);
		// A scene marked inBundle can only be reached by Host.Load after its bundle is loaded.
		// Host.Open still builds it directly, so the Player can start in it.
		Host.Register("Vuforia-3-CloudRecognition", CloudRecognition, inBundle: true);
		Host.Register("LoadAssetBundle", () => main = Add<LoadAssetBundle>("LoadAssetBundle"));
		Host.Register("LoadAssets", () => main = Add<LoadAssets>("LoadAssets"));
		Host.Register("LoadScenes", () => main = Add<LoadScenes>("LoadScenes"));
	}

	// Opens the scene, sets public fields of its script (the inspector's values) and runs its first frame.
	public static void Open(string scene, params string[] fields) {
		// Host.Open runs the builder, which sets main. The fields are then set before any Awake or
		// Start, because those only run in the Frame below.
		Host.Open(scene);
		foreach (string pair in fields) {
			// Splitting at the first '=' lets a value hold '=': "title=a=b" sets field "title" to
			// "a=b". Program only passes arguments that contain '='.
			string[] parts = pair.Split('=', 2);
			FieldInfo field = main.GetType().GetField(parts[0]);
			// The invariant culture parses "1.5" the same on any locale. ChangeType handles
			// strings, numbers and booleans, but not arrays.
			field.SetValue(main, Convert.ChangeType(parts[1], field.FieldType, CultureInfo.InvariantCulture));
		}
		Host.Frame();
	}

	// type TEXT, click NAME, tap NAME, found, lost, wait SECONDS, show. Each command runs a frame.
	public static string Do(string line) {
		// Splitting at the first space only: "type hello world" gives the command "type" and the
		// argument "hello world".
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		string output = "";
		switch (words[0]) {
		case "type":
			// Host.Safe logs an exception, such as a missing object giving a
			// NullReferenceException, and the command still goes on to its frame.
			Host.Safe(() => Object.FindObjectOfType<InputField>().text = arg);
			break;
		case "click":
			Host.Safe(() => GameObject.Find(arg).GetComponent<Button>().onClick.Invoke());
			break;
		case "tap":
			Host.Safe(() => {
				// Example with the CloudRecognition camera at (0, 0, -10): an object at (1, 2, 0)
				// gives d = (1, 2, 10), so the screen point is (1·100+540, 2·100+960) = (640,
				// 1160).
				Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(arg).transform.position);
				// The touch is read through Input during the Update of the frame run at the end of
				// Do, and is then cleared by that frame.
				Host.touches.Add(new Touch { position = new Vector2(point.x, point.y), phase = TouchPhase.Began });
			});
			break;
		case "found":
		case "lost":
			TrackableBehaviour.Status status = words[0] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND;
			Host.Safe(() => Object.FindObjectOfType<TrackableBehaviour>().SetStatus(status));
			break;
		case "wait":
			Host.Safe(() => {
				// Runs frames in real time until the seconds pass, so "wait 2" runs about 60
				// frames. A number that can't be parsed throws, and Safe logs it.
				DateTime end = DateTime.UtcNow.AddSeconds(double.Parse(arg, CultureInfo.InvariantCulture));
				while (DateTime.UtcNow < end) {
					Host.Frame();
					Thread.Sleep(FrameMilliseconds);
				}
			});
			break;
		case "show":
			output = Show();
			break;
		// An empty line still runs one frame.
		case "":
			break;
		default:
			// An unknown command returns at once, without running a frame.
			return "unknown command: " + line + "\n";
		}
		// Every known command ends with one frame, so the effect of a click or tap has gone
		// through Update before show is asked.
		Host.Frame();
		return output;
	}

	// Each active object under its parent, with its position, rotation and what it shows.
	static string Show() {
		StringBuilder text = new StringBuilder("scene " + Host.activeScene + "\n");
		// Only live roots are listed; their children, active or not, are reached by recursion, and
		// the check in the overload below skips inactive ones.
		foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
			Show(root, "", text);
		return text.ToString();
	}

	static void Show(Transform t, string indent, StringBuilder text) {
		// An inactive object hides its whole subtree, because the recursion stops here.
		if (!t.gameObject.activeSelf)
			return;
		// For example "Main Camera (0, 0, -10) rot (0, 0, 0)": Vector3 prints at most three
		// decimals, and a Camera or Transform adds nothing through Describe.
		text.Append(indent + t.name + " " + t.localPosition + " rot " + t.localRotation.eulerAngles);
		foreach (Component c in t.gameObject.GetComponents<Component>())
			text.Append(Describe(c));
		text.AppendLine();
		foreach (Transform child in t)
			Show(child, indent + "  ", text);
	}

	static string Describe(Component c) {
		// The first matching case wins, so a case for a type must come before any case for a type
		// it derives from.
		switch (c) {
		case Text x: return " text \"" + x.text + "\"" + Off(x);
		case TextMesh x: return " text \"" + x.text + "\"";
		case InputField x: return " input \"" + x.text + "\"";
		// No texture prints "-". A texture with a null name prints its size instead, for example
		// "1x1".
		case RawImage x: return " image " + (x.texture == null ? "-" : x.texture.name ?? x.texture.width + "x" + x.texture.height) + Off(x);
		case AudioSource x: return " clip " + x.clip?.name + (x.isPlaying ? " playing" : "") + (x.mute ? " mute" : "");
		case Animator x: return " state " + x.current + " speed " + x.speed;
		// Indexing x[n] creates a state with speed 1 if none exists, giving for example " clips
		// moshu x1 playing".
		case Animation x: return " clips " + string.Join(",", x.clips.Select(n => n + " x" + x[n].speed)) + (x.isPlaying ? " playing" : "");
		case ParticleSystem x: return x.isPlaying ? " particles playing" : " particles paused";
		case Renderer x: return " renderer" + Off(x);
		case Collider x: return " collider" + Off(x);
		case VideoPlaybackBehaviour x: return " video " + x.CurrentState;
		default: return "";
		}
	}

	static string Off(Behaviour b) => b.enabled ? "" : " (off)";

	/// <summary>
	/// new GameObject joins Host.scene, so the object is live and is destroyed when the next scene
	/// is built.
	/// </summary>
	static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	/// <summary>
	/// Taking the tree out of Host.scene makes it a prefab. Find and FindObjectsOfType don't see
	/// it, its scripts never run, and scene changes don't destroy it. Instantiate puts a copy in
	/// the scene.
	/// </summary>
	static GameObject Asset(string name, params Type[] components) {
		GameObject asset = new GameObject(name);
		foreach (Type type in components)
			asset.AddComponent(type);
		Host.MakeAsset(asset);
		return asset;
	}

	// A prop with its animation clip, and a child where the prop holds one.
	static GameObject Prop(string name, string clip, string child = null) {
		GameObject prop = new GameObject(name);
		prop.AddComponent<Renderer>();
		prop.AddComponent<Animation>().clips = new[] { clip };
		if (child != null)
			new GameObject(child).transform.SetParent(prop.transform);
		// MakeAsset removes the child as well as the prop, since it walks the whole tree.
		Host.MakeAsset(prop);
		return prop;
	}

	// Gives the script's unset public objects, textures and UI components new ones, named after the field.
	static void Fill(MonoBehaviour script) {
		// Only fields holding null are filled, so values set before the call, such as titles or
		// timeText, are kept. Fields of any type other than GameObject, Texture2D or a Component
		// stay null.
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(script) == null)) {
			if (f.FieldType == typeof(GameObject))
				f.SetValue(script, new GameObject(f.Name));
			else if (f.FieldType == typeof(Texture2D))
				f.SetValue(script, new Texture2D(1, 1) { name = f.Name });
			else if (typeof(Component).IsAssignableFrom(f.FieldType))
				f.SetValue(script, new GameObject(f.Name).AddComponent(f.FieldType));
		}
	}

	static void PasswordScene() {
		Add<InputField>("InputField");
		RawImage tip = Add<RawImage>("TipRawImage");
		// The tip starts disabled, so show prints it with " (off)".
		tip.enabled = false;
		tip.gameObject.AddComponent<TipScript>();
		foreach (string button in new[] { "TestRawImage", "BackRawImage", "XRawImage" })
			Add<Button>(button);
		main = Add<PWUIManagement>("PWUIManagement");
	}

	static void SplashScene() {
		LoadAssetBundleScanerScene loader = Add<LoadAssetBundleScanerScene>("LoadAssetBundleScanerScene");
		loader.titles = new[] { "Loading", "Loading .", "Loading . ." };
		Fill(loader);
		main = loader;
	}

	static void CloudRecognition() {
		// The camera is at z = -10 and looks along +z, so objects at z = 0 are in front of it for
		// tap and ray casts.
		Add<Camera>("Main Camera").transform.localPosition = new Vector3(0, 0, -10);
		Add<EventSystem>("EventSystem");
		GameObject target = new GameObject("CloudRecoTarget");
		// The found and lost commands set the status on the first live TrackableBehaviour, which
		// is this one.
		target.AddComponent<TrackableBehaviour>().TrackableName = "card";
		CloudRecoTrackableEventHandler gift = target.AddComponent<CloudRecoTrackableEventHandler>();
		gift.GirlMoshuobjPrefab = Prop("GirlMoshu", "moshu");
		gift.CatMoshuobjPrefab = Prop("CatMoshu", "moshu");
		gift.GirlDrinkobjPrefab = Prop("GirlDrink", "drink", "beizi");
		gift.CatDrinkobjPrefab = Prop("CatDrink", "drink", "beizi");
		gift.GirlBirthobjPrefab = Prop("GirlBirth", "birthday");
		gift.CatBirthobjPrefab = Prop("CatBirth", "birthday");
		gift.MoshuCardObjPrefab = Asset("MoshuCard", typeof(Renderer), typeof(ParticleSystem));
		gift.GirlHuabanPrefab = Asset("GirlHuaban", typeof(Renderer));
		gift.CatHuabanPrefab = Asset("CatHuaban", typeof(Renderer));
		gift.GirlAixinPrefab = Asset("GirlAixin", typeof(Renderer));
		gift.CatAixinPrefab = Asset("CatAixin", typeof(Renderer));
		gift.VideoObjPrefab = Asset("VideoGift", typeof(VideoPlaybackBehaviour), typeof(Renderer));
		// Eleven clips for each character, named GirlMusic0 to GirlMusic10 and CatMusic0 to
		// CatMusic10.
		gift.AnimaAudios = Enumerable.Range(0, 11).Select(i => new AudioClip { name = "GirlMusic" + i }).ToArray();
		gift.AnimaAudiosMao = Enumerable.Range(0, 11).Select(i => new AudioClip { name = "CatMusic" + i }).ToArray();
		gift.VoiceBtnMat = new Material { name = "VoiceBtn" };
		gift.VoiceBtnTexs = Enumerable.Range(1, 3).Select(i => new Texture2D(1, 1) { name = "VoiceBtn" + i }).ToArray();
		gift.VoiceBtnDefTex = new Texture2D(1, 1) { name = "VoiceBtn0" };
		gift.PhotoMaterial = new Material { name = "Photo" };
		gift.VideoMaterial = new Material { name = "Video" };
		// The TextMesh components sit on asset objects, outside the scene, so show never lists
		// them.
		gift.PersonTextMesh = Asset("Name", typeof(TextMesh)).GetComponent<TextMesh>();
		gift.WordsTextMesh = Asset("Words", typeof(TextMesh)).GetComponent<TextMesh>();
		ScanerUIManagement ui = Add<ScanerUIManagement>("ScanerUIManagement");
		ui.titles = new[] { "Scan the card", "Scan the card ." };
		ui.timeText = Add<Text>("TimeText");
		foreach (string image in new[] { "VideoShowRawImage", "TimeRawImage", "ViewSwitchRawImage" })
			Add<RawImage>(image);
		Fill(ui);
		// Each public instance method declared on ScanerUIManagement gets a Button of the same
		// name whose click calls it. CreateDelegate to Action only accepts methods with no
		// parameters that return void.
		foreach (MethodInfo m in typeof(ScanerUIManagement).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			Add<Button>(m.Name).onClick.AddListener((Action)Delegate.CreateDelegate(typeof(Action), ui, m));
		// Open's fields go to the gift handler, not to ui.
		main = gift;
	}
}
