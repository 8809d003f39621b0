/*
 * Loads one asset bundle from the AssetBundles folder under the data path and, if that succeeds,
 * opens the scene named sceneName.
 */
using UnityEngine;
using System.Collections;

public class LoadScenes : MonoBehaviour {
	public string sceneAssetBundle;
	public string sceneName;
	// Use this for initialization
	IEnumerator Start () {
		string path = "file://"+Application.dataPath + "/AssetBundles/" + sceneAssetBundle;
		print (path);
		WWW www = WWW.LoadFromCacheOrDownload(path, 0);
		yield return www;

		if (www.error == null) {
			AssetBundle sceneBundle = www.assetBundle;
			yield return Application.LoadLevelAsync (sceneName);
		} else {
			Debug.Log (www.error);
		}
	}
}
