/*
 * Loads targetScene on Start when goOnStart is set, either at once or asynchronously. The async
 * path holds scene activation until loadSec seconds have passed, or allows it immediately when
 * loadSec is 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class O_Load : MonoBehaviour {
	public string targetScene;
	public bool isAsync;
	public float loadSec;

	AsyncOperation async;
	public bool goOnStart = true;

	void Start () {
		if (goOnStart) {
			if (isAsync) {
				StartCoroutine (loadSceneAsync ());
			} else {
				Application.LoadLevel (targetScene);
			}
		}
	}

	IEnumerator loadSceneAsync() {
		async = Application.LoadLevelAsync(targetScene);
		async.allowSceneActivation = false;

		if (!loadSec.Equals(0)) {
			yield return new WaitForSeconds (loadSec);
			async.allowSceneActivation = true;
		} else {
			async.allowSceneActivation = true;
		}
	}
}
