/*
 * Waits WaitTime seconds after Start, then loads the named scene additively in the background with
 * priority 0, letting it activate as soon as loading completes.
 */
using System.Collections;
using UnityEngine;

public class SceneAddLoader : MonoBehaviour
{
    public string SceneName = "main_additive";
    public float WaitTime = 1;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(WaitTime);
        AsyncOperation loading = Application.LoadLevelAdditiveAsync(SceneName);

        loading.priority = 0;
        loading.allowSceneActivation = true;
    }
}
