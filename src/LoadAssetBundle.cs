/*
 * On start, a coroutine downloads an asset bundle from url plus assetBundleName, logs and stops on
 * a download error, and otherwise stores the bundle's "texture.jpg" in myTexture and instantiates
 * the GameObject named assetName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadAssetBundle : MonoBehaviour
{

	public string url;
    public int version;
    public string assetName;
    public string assetBundleName;
    public Material material1;
    public Texture2D myTexture;
    public string manifestName;
    // Use this for initialization
    void Start()
    {
        StartCoroutine(LoadAssetBundleAsObject());
    }

    void InitializeAssetBundlePath()
    {
        // The trailing slash matters because the bundle name is appended directly to url.
        url = Application.streamingAssetsPath + "/AssetBundles/Android/";
        manifestName = "Android";
    }

 
    public IEnumerator LoadAssetBundleAsObject()
    {

        WWW www = new WWW(url + assetBundleName );
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
            // Nothing is loaded after a failed download.
            yield break;
        }

        AssetBundle ab = www.assetBundle;

        myTexture = ab.LoadAsset("texture.jpg") as Texture2D;
        // The as cast gives null when the asset is missing or is not a GameObject.
        GameObject gobj = ab.LoadAsset(assetName) as GameObject;
        Instantiate(gobj);

    }
}
