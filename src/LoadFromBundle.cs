/*
 * Coroutines that load an AssetBundle asynchronously from StreamingAssets/AssetBundles. One then
 * instantiates a named GameObject from it; the other loads a scene by name. Neither is started
 * within this class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class LoadFromBundle : MonoBehaviour
{
    private IEnumerator LoadAsset(string assetBundleName, string objectNameToLoad)
    {
        string path = Path.Combine(Application.streamingAssetsPath, "AssetBundles");
        path = Path.Combine(path, assetBundleName);
        AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(path);
        yield return bundleLoadRequest;

        var myLoadedAssetBundle = bundleLoadRequest.assetBundle;

        var asset = myLoadedAssetBundle.LoadAssetAsync<GameObject>(objectNameToLoad);
        yield return asset;
        Instantiate(asset.asset as GameObject);

    }

    private IEnumerator LoadScene(string assetBundleName, string objectNameToLoad)
    {
        string path = Path.Combine(Application.streamingAssetsPath, "AssetBundles");
        path = Path.Combine(path, assetBundleName);
        AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(path);
        yield return bundleLoadRequest;
        // The scene load waits for the bundle request, since a scene inside a bundle can be loaded
        // by name only once that bundle is loaded.
        SceneManager.LoadSceneAsync(objectNameToLoad);
    }
}
