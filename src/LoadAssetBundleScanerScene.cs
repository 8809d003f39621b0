/*
 * Fetches a scene version number from a web service and uses it as the cache version for a chain
 * of downloads, ending with the cloud-recognition scene. The downloads are a UI asset bundle, then
 * every dependency an asset-bundle manifest lists for the scene bundle, then the scene bundle
 * itself. Start launches GetJsonText, which on success starts LoadUI, which on success starts
 * LoadUIAssets. A failure at any step logs and ends the chain. Meanwhile Update shows the UI
 * bundle's download progress as a percentage and a sliding image, and cycles the title strings.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine.UI;

public class LoadAssetBundleScanerScene : MonoBehaviour
{
	/// <summary>
	/// Set from data.version in the response before any bundle is requested. Every
	/// LoadFromCacheOrDownload here passes it, so a raised version forces fresh downloads and an
	/// unchanged one reuses the cache.
	/// </summary>
	public static int _ScanerUIversion;
	private int progress;
	public Text ProcessText;
	public Text titleText;  
	public string[] titles;
	public RawImage myImage;


	public string assetBundleName = "scene.unity3d";
	private float fps = 1.0f; 
	// Use this for initialization WWW server response 
	private string jsonText;
	WWW wwwJson;
	private IDictionary data;
	private IDictionary sceneData; 
	public static string urlUI = null;  



	private WWW wwwScene;
	public static AssetBundle abScaner;
	/// <summary>
	/// Becomes non-null only once LoadUI starts. Until then progress stays 0, and afterwards it
	/// keeps the last value read.
	/// </summary>
	private WWW wwwUICloud;


	void Awake ()
	{
	}
	// Use this for initialization
	void Start () {
		urlUI = "http://giftserver.example/Communication/GiftMarkey/Image/AR/Android/giftmarkeyscanermodels.asset"; 
		StartCoroutine (GetJsonText ("http://giftserver.example/Communication/GiftMarkey/ARHandler.ashx/ar/show?sceneId=",-2));
	}




	void Update ()
	{
		if (wwwUICloud != null) {
			// 获取加载进度
			progress = (int)(wwwUICloud.progress * 100f);
		} 
		print (string.Empty + progress);
		ProcessText.text = progress + "%";
		// Slides the image as progress grows: 0% gives x 0.5, 50% gives 0 and 100% gives -0.5.
		myImage.uvRect = new Rect (0.5f - progress * 0.01f, myImage.uvRect.y, 1f, 1f);
		DrawAnimation (titles);
	}


	IEnumerator GetJsonText (string jsonUrl,int sceneId)
	{
		wwwJson = new WWW (jsonUrl + sceneId + "&onlyversion=1");
		print (jsonUrl + sceneId + "&onlyversion=1");
		float elapsedTime = 0.0f; 
		// Waits for at most about 10 seconds of summed frame time. After that the request counts
		// as failed even if it would still finish.
		while (!wwwJson.isDone) {
			elapsedTime += Time.deltaTime;
			if (elapsedTime > 10.0f)
				break;
			yield return null;
		}
		if (!wwwJson.isDone || !string.IsNullOrEmpty (wwwJson.error)) { 
			Debug.LogError (string.Format ("Fail where! \n{0}", wwwJson.error));
			yield break;
		}
		jsonText = wwwJson.text; 
		print (jsonText);
		GetData (jsonText); 
		// Throws if the reply lacks data or data.version, or if version is not integer text, so
		// the chain stops before LoadUI.
		_ScanerUIversion = int.Parse (sceneData ["version"].ToString ());
		StartCoroutine (LoadUI ());
		 
	}

	void GetData (string response)
	{
		data = (IDictionary)Json.Deserialize (response); 
		sceneData = (IDictionary)data ["data"]; 
		print (sceneData ["version"].ToString ());
	}

	IEnumerator LoadUIAssets ()
	{
		string assetBundlePath = "http://giftserver.example/Communication/GiftMarkey/Image/AR/Android/";
		string manifestPath = assetBundlePath + "AssetBundles.ab";
		WWW wwwManifest = WWW.LoadFromCacheOrDownload (manifestPath, _ScanerUIversion);
		yield return wwwManifest;
		if (wwwManifest.error == null) {
			AssetBundle manifestBundle = wwwManifest.assetBundle;
			AssetBundleManifest manifest = (AssetBundleManifest)manifestBundle.LoadAsset ("AssetBundleManifest"); 
			// Unload(false) releases the manifest bundle while keeping the manifest object already
			// loaded from it usable.
			manifestBundle.Unload (false);
			string[] dependentAssetBundles = manifest.GetAllDependencies (assetBundleName);
			// Dependencies are kept in abs while they load. The first failed dependency ends the
			// coroutine before the scene bundle is requested.
			AssetBundle[] abs = new AssetBundle[dependentAssetBundles.Length];
			for (int i = 0; i < dependentAssetBundles.Length; i++) {
				WWW www = WWW.LoadFromCacheOrDownload (assetBundlePath + dependentAssetBundles [i], _ScanerUIversion);
				yield return www;
				if (www.error == null) {
					abs [i] = www.assetBundle;
				} else {
					Debug.Log (www.error);
					yield break;
				}
			} 
			wwwScene = WWW.LoadFromCacheOrDownload (assetBundlePath + assetBundleName, _ScanerUIversion);
			yield return wwwScene;
			if (wwwScene.error == null) {
				// Once the scene bundle is loaded, its scene can be opened by name through
				// LoadLevelAsync.
				AssetBundle sceneBundle = wwwScene.assetBundle;
				yield return Application.LoadLevelAsync ("Vuforia-3-CloudRecognition");
			} else {
				Debug.Log (wwwScene.error);
			}

		} else {
			Debug.Log (wwwManifest.error);
		}
	}
	IEnumerator LoadUI ()
	{
		wwwUICloud = WWW.LoadFromCacheOrDownload (urlUI, _ScanerUIversion);
		yield return wwwUICloud;
		if (!string.IsNullOrEmpty (wwwUICloud.error)) {
			Debug.Log (wwwUICloud.error); 
		} else {
			abScaner = wwwUICloud.assetBundle;   
			StartCoroutine (LoadUIAssets ()); 
		}  
	} 
	private float time = 0.0f;
	private int nowFrame = 0;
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
		// titles must hold at least one entry, or this index throws.
		titleText.text = title [nowFrame]; 
	}

}
