/*
 * LoadGame waits three seconds, then loads the scene at build index 1 asynchronously, yielding
 * each frame until the load is done. The coroutine is started by its name string, so that string
 * must match LoadingRoutine exactly.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashManager : MonoBehaviour
{
    public static SplashManager _Instance;
    void Awake()
    {
        _Instance = this;
    }

    public void LoadGame()
    {
        StartCoroutine("LoadingRoutine");
    }

    IEnumerator LoadingRoutine()
    {
        yield return new WaitForSeconds(3);
        AsyncOperation _async = SceneManager.LoadSceneAsync(1);
        while (!_async.isDone)
        {
            yield return null;
        }
    }
}
