/*
 * Drives the scanner screen on top of a Vuforia camera. It covers a cycling title, a photo or
 * video capture mode, PNG screenshots, ShareREC recording with an on-screen timer, camera
 * direction, flash torch, mute and a sliding panel. It also resets or repositions the model held
 * by the CloudRecoTrackableEventHandler on CloudRecoTarget. Button handlers flip the flags
 * SelectPho, isRecording, isFlashing, isMuting, isLine and cameraBack. OnGUI reads SelectPho and
 * isRecording on every GUI event to show or hide the recording widgets.
 */
using UnityEngine;
using Vuforia;
using System.IO;
using System;
using cn.sharerec;
using UnityEngine.UI;

public class ScanerUIManagement : MonoBehaviour
{
	//Draw Animation title
	public string[] titles;
	public Text titleText;
	public RawImage madeRawImage;
	public RawImage phoRawImage;
	public RawImage recRawImage;
	public Texture2D madeTexture;
	public Texture2D madingTexture;
	public Texture2D phoTexture;
	public Texture2D recTexture;
	public Texture2D madeTextureOther;
	public Texture2D phoTextureOther;
	public Texture2D recTextureOther;

	public RawImage flashRawImage;
	public Texture2D flashingTexture;
	public Texture2D flashedTexture;
	public RawImage muteRawImage;
	public Texture2D mutingTexture;
	public Texture2D mutedTexture;
	public Text timeText;
	public RawImage zhushuiRawImage;
	public GameObject DisUpShow;
	public GameObject DisMidelShow;
	public GameObject DisDownShow;
	public Animator ShowPanelAnim;

	/// <summary>
	/// True in photo mode and false in video mode. UIMade reads it to choose between a screenshot
	/// and recording.
	/// </summary>
	private bool SelectPho = false;
	private float VideoTime;
	private float fps = 1.0f;
	private bool isLine = false;
	/// <summary>
	/// 0 while the back camera is in use, 1 for the front camera.
	/// </summary>
	private int cameraBack = 0;
	private bool isFlashing = false; 
	private bool isMuting = false;
	private float temY = 0.037f;

	void Start ()
	{

	}

	void Update ()
	{
		DrawAnimation (titles);

	}


	private float time = 0.0f;
	private int nowFrame = 0;
	private bool isRecording = false;
	private float nowTime;
	public RawImage SouluRawImage;
	void OnGUI ()
	{
		if (isRecording) {
			VideoTime = Time.time - nowTime;
			madeRawImage.texture = madingTexture;
			zhushuiRawImage.enabled = true;
			GameObject.Find ("VideoShowRawImage").GetComponent<RawImage> ().enabled = true;
			GameObject.Find ("TimeRawImage").GetComponent<RawImage> ().enabled = true;
			GameObject.Find ("TimeText").GetComponent<Text> ().enabled = true; 
			// Scrolls the strip by temY per second: uv y is 0.2 at 0 s, -0.17 at 10 s and about
			// -0.91 at 30 s.
			zhushuiRawImage.uvRect = new Rect (zhushuiRawImage.uvRect.x, 0.2f - VideoTime * temY, 1f, 1f);
			timeText.text = string.Empty + VideoTime;
			if (VideoTime > 5f) {
				Debug.Log ("Video 5 s ");
				// Recording stops by itself at 30 seconds. Unlike a manual stop through
				// RecFunction, this path takes no screenshot.
				if (VideoTime >= 30f) {
					Debug.Log ("Video OK "); 
					isRecording = false;
					ShareREC.StopRecorder ();
				}
			}
			DisUpShow.SetActive (false);
			DisMidelShow.SetActive (false);
			DisDownShow.SetActive (false);
		} else { 
			// In photo mode nothing changes here, so the widgets keep whatever state they already
			// had.
			if (!SelectPho) {
				madeRawImage.texture = madeTexture;
				zhushuiRawImage.enabled = false;
				GameObject.Find ("VideoShowRawImage").GetComponent<RawImage> ().enabled = false;
				GameObject.Find ("TimeRawImage").GetComponent<RawImage> ().enabled = false;
				GameObject.Find ("TimeText").GetComponent<Text> ().enabled = false;
				DisUpShow.SetActive (true);
				DisMidelShow.SetActive (true);
				DisDownShow.SetActive (true);
			}
		}
	} 


	public void UISelectPho ()
	{
		Debug.Log ("SelectPho"); 
		// Acts only on a real mode change, switching all three button textures to the photo set.
		if (!SelectPho) {
			SelectPho = true;
			madeRawImage.texture = madeTextureOther;
			phoRawImage.texture = phoTexture;
			recRawImage.texture = recTextureOther;
		} 
	}

	public void UISelectRec ()
	{
		Debug.Log ("SelectRec");
		if (SelectPho) {
			SelectPho = false;
			madeRawImage.texture = madeTexture;
			phoRawImage.texture = phoTextureOther;
			recRawImage.texture = recTexture;
		}

	}

	public void UIMade ()
	{ 
		print ("Made");
		if (SelectPho) {
			Debug.Log ("MadePho");
			MyCaptureFunction (Camera.main, new Rect (0, 0, Screen.width, Screen.height));

		} else {
			Debug.Log ("MadeRec");
			RecFunction ();
		}

	}

	public void UISwitchShowPanel ()
	{ 
		// Flips the Animator's isShow bool, so successive calls show and hide the panel in turn.
		ShowPanelAnim.SetBool ("isShow", !ShowPanelAnim.GetBool ("isShow"));
	}

	public void UIBack ()
	{
		//goto Main Scene
		//home, Unity Activity is kill ,you Huawei Phone is not killProcess,But unity Onpause.
		AndroidJNI.AttachCurrentThread ();
		// The thread is attached to the Java VM first. The app's utility class then navigates
		// through its static gotoMain. UIShoulu and UIHelp follow the same pattern with gotoShare
		// and gotoHelp.
		using (AndroidJavaClass jc= new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass utilClass = new AndroidJavaClass ("com.Fensabex.GiftMarkeyNew.TelteRaUtil");
				utilClass.CallStatic ("gotoMain");
			}
		}
	}

	public void UISwitchCamera ()
	{   
		// The running camera is stopped and deinitialised, then initialised for the other
		// direction and started again.
		if (cameraBack == 0) {
			cameraBack = 1;
			CameraDevice.Instance.Stop ();
			CameraDevice.Instance.Deinit ();
			CameraDevice.Instance.Init (CameraDevice.CameraDirection.CAMERA_FRONT);
			CameraDevice.Instance.Start ();




			print ("front");
		} else {
			cameraBack = 0;
			CameraDevice.Instance.Stop ();
			CameraDevice.Instance.Deinit ();
			CameraDevice.Instance.Init (CameraDevice.CameraDirection.CAMERA_BACK);
			CameraDevice.Instance.Start ();
			print ("back");
		}


	}

	public void UIShoulu ()
	{
		//goto Share
		AndroidJNI.AttachCurrentThread ();
		using (AndroidJavaClass jc= new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass utilClass = new AndroidJavaClass ("com.Fensabex.GiftMarkeyNew.TelteRaUtil");
				utilClass.CallStatic ("gotoShare");
			}
		}
	}

	public void UIHelp ()
	{
		//goto /help
		AndroidJNI.AttachCurrentThread ();
		using (AndroidJavaClass jc= new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject> ("currentActivity")) {
				AndroidJavaClass utilClass = new AndroidJavaClass ("com.Fensabex.GiftMarkeyNew.TelteRaUtil");
				utilClass.CallStatic ("gotoHelp");

			}
		}
	}


	public void UISwitchFlashing ()
	{
		// isFlashing true means the torch is on. Each call switches the torch to the opposite
		// state and shows the matching icon.
		if (isFlashing) { 
			flashRawImage.texture = flashingTexture;
			CameraDevice.Instance.SetFlashTorchMode (false);
		} else {
			flashRawImage.texture = flashedTexture;
			CameraDevice.Instance.SetFlashTorchMode (true);
		}
		isFlashing = !isFlashing;
	}

	public void UISwitchMute ()
	{
		if (isMuting) {
			muteRawImage.texture = mutingTexture;
			// Only AudioSources on active objects found at this moment are changed. Sources
			// created later keep their own mute setting.
			foreach (AudioSource audio in FindObjectsOfType<AudioSource>()) {
				audio.mute = false;
			}
		} else {

			muteRawImage.texture = mutedTexture;
			foreach (AudioSource audio in FindObjectsOfType<AudioSource>()) {
				audio.mute = true;
			}
		}
		isMuting = !isMuting;
	}




	public void UIRest ()
	{ 
		titleText.enabled = true;
		// CloudRecoTarget must exist and carry CloudRecoTrackableEventHandler, or these calls
		// throw.
		GameObject cloudRecoTarget = GameObject.Find ("CloudRecoTarget");
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().isAnimation = false;
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().valuTime = 0f;
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().bodyMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().clothMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().boxMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().bataiMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().cake_01Material.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().cake_02Material.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().cake_03Material.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().chair_01Material.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().chair_02Material.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().catMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().catEyeMaterial.SetFloat ("_node_5719", 0f);
		cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().CardMaterial.SetFloat ("_node_5719", 0f);

		// When a model has been placed, the colliders on TargetGirl and TargetCat are re-enabled
		// and the model object is destroyed.
		if (cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().Modelobj != null) {
			cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().TargetGirl.GetComponent<Collider> ().enabled = true;
			cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().TargetCat.GetComponent<Collider> ().enabled = true;
			Destroy (cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().Modelobj.gameObject);
		}



		InputWords.startTyping = false;
	}

	private void myRest ()
	{ 

	} 

	public void UISwitchView ()
	{
		GameObject cloudRecoTarget = GameObject.Find ("CloudRecoTarget");
		GameObject Modelobj = cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().Modelobj;
		// Returning before isLine flips keeps the flag in step with the model's pose when no model
		// exists.
		if (Modelobj == null) {
			return;
		}
		isLine = !isLine;
		// Line view rotates the model 90 degrees about X and moves it to local (0, 0.475, -0.71).
		// The video gift, or failing that an object named PhotoGift, gets a matching world
		// position.
		if (isLine) {
			Modelobj.transform.localRotation = Quaternion.Euler (90f, 0f, 0f);
			Modelobj.transform.localPosition = new Vector3 (0f, 0.475f, -0.71f);
			if (cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().VideoGiftObj != null) {
				cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().VideoGiftObj.transform.position = new Vector3 (0, 0.67f, 0.67f);
			} else if (GameObject.Find ("PhotoGift") != null) {
				GameObject.Find ("PhotoGift").transform.position = new Vector3 (0, 0.705f, 0.45f);
			}
		} else {
			Modelobj.transform.localRotation = Quaternion.Euler (0f, 0f, 0f);
			Modelobj.transform.localPosition = new Vector3 (0f, 0f, 0f);
			if (cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().VideoGiftObj != null) {
				cloudRecoTarget.GetComponent<CloudRecoTrackableEventHandler> ().VideoGiftObj.transform.position = new Vector3 (0, 0.3f, 0f);
			} else if (GameObject.Find ("PhotoGift") != null) {
				GameObject.Find ("PhotoGift").transform.position = new Vector3 (0f, 0.705f, 0.15f);
			}
		}
	}

	void DrawAnimation (string[] title)
	{
		time += Time.deltaTime;
		//计时器的时间+上两帧的时间
		if (time >= 1f / fps) { 
			nowFrame ++; 
			time = 0;
			//重置时间，这很重要，因为下次要重新计算是否过了1秒钟  
			if (nowFrame >= title.Length) {
				//当记录的当前帧大于等于总帧数,说明动画播放完了  
				nowFrame = 0; 
			}
		} 
		titleText.text = title [nowFrame]; 
	}

	void RecFunction ()
	{
		// Each call toggles recording. nowTime is reset on both start and stop, and OnGUI measures
		// VideoTime from it.
		isRecording = !isRecording;
		nowTime = Time.time;
		if (isRecording) {
			ShareREC.StartRecorder ();
		} else {
			// A manual stop saves a screenshot before the recorder is stopped.
			MyCaptureFunction (Camera.main, new Rect (0, 0, Screen.width, Screen.height));
			ShareREC.StopRecorder ();
		}

	}

	/// <summary>
	/// 截图一张照片，保存到文件中
	/// </summary>
	/// <param name="camera">Camera</param>
	/// <param name="rect">范围，比如 new Rect(0,0,512,512)</param>
	private void MyCaptureFunction (Camera camera, Rect rect)
	{
		// Renders only the given camera into an off-screen texture sized from rect, with a 24-bit
		// depth buffer.
		RenderTexture rt = new RenderTexture ((int)rect.width, (int)rect.height, 24);
		camera.targetTexture = rt;
		camera.Render (); 
		// ReadPixels copies from the active render texture, so it must be set before the read.
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D ((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
		// 注意这个，如果不加上这句，那么这个screenShot就没有数据；
		screenShot.ReadPixels (rect, 0, 0);
		screenShot.Apply ();
		// Setting both back to null returns the camera to on-screen rendering. The render texture
		// is then destroyed, since only the Texture2D copy is kept.
		camera.targetTexture = null;
		RenderTexture.active = null;
		Destroy (rt);
		byte[] bytes = screenShot.EncodeToPNG ();

		//存储文件到路径经试验可行。
		string filename = Application.persistentDataPath + "/Screenshot" + System.DateTime.Now.ToString ("yyyyMMddHHmmss") + ".png";
		File.WriteAllBytes (filename, bytes);
		Debug.Log (string.Format ("截屏了一张照片: {0}", filename));
		// The capture is also shown in SouluRawImage, which keeps the texture alive.
		SouluRawImage.texture = screenShot;

	} 
}
