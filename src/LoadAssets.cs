/*
 * Loads the scene asset bundle and every dependency named in a local asset-bundle manifest under
 * StreamingAssets, then opens the cloud-recognition scene. It follows the same steps as the remote
 * loader but always uses cache version 0.
 */
using UnityEngine;
using System.Collections;

public class LoadAssets : MonoBehaviour {
	/// <summary>
	/// Names the manifest bundle file in the iOS bundle folder. Its AssetBundleManifest asset
	/// supplies the dependency list.
	/// </summary>
	public string manifestName = "IOS";
	public string assetBundleName = "scene.unity3d";
	// Use this for initialization
	IEnumerator Start () {
		string assetBundlePath = "file://" + Application.streamingAssetsPath + "/AssetBundles/iOS/";
		 
		string manifestPath = assetBundlePath + manifestName;
		WWW wwwManifest = WWW.LoadFromCacheOrDownload (manifestPath, 0);
		yield return wwwManifest;
		if (wwwManifest.error == null) {
			AssetBundle manifestBundle = wwwManifest.assetBundle;
			AssetBundleManifest manifest = (AssetBundleManifest)manifestBundle.LoadAsset ("AssetBundleManifest"); 
			manifestBundle.Unload(false);
		    string[] dependentAssetBundles = manifest.GetAllDependencies(assetBundleName);
			AssetBundle[] abs = new AssetBundle[dependentAssetBundles.Length];
			// Dependencies load one at a time in manifest order. The first error logs and ends the
			// coroutine without loading the scene.
			for (int i = 0; i < dependentAssetBundles.Length; i++) {
				WWW www = WWW.LoadFromCacheOrDownload(assetBundlePath + dependentAssetBundles[i], 0);
				yield return www;
				if (www.error == null) {
					abs[i] = www.assetBundle;
				} else {
					Debug.Log (www.error);
					yield break;
				}
			}
			WWW wwwScene = WWW.LoadFromCacheOrDownload(assetBundlePath + assetBundleName, 0);
			yield return wwwScene; 
			if (wwwScene.error == null) {
				AssetBundle sceneBundle = wwwScene.assetBundle;
				yield return Application.LoadLevelAsync ("Vuforia-3-CloudRecognition");
			} else {
				Debug.Log (wwwScene.error);
			}
		} else {
			Debug.Log (wwwManifest.error);
		}
	}
}
