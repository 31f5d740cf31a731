using UnityEngine;
using Valve.VR;

/// <summary>
/// Escape quits the application when a gp.lock file sits next to the data folder; otherwise it
/// loads the menu scene.
/// </summary>
public class QuitManager : MonoBehaviour
{
	public int menuSceneIndex;

	private bool _isGPLockFound = false;

	// Use an action instead of an event to guarantee availability on app quit
	// Will not trigger for non-GP apps
	public UnityEngine.Events.UnityEvent BeforeApplicationQuit;

	// Use this for initialization
	void Start()
	{
		// Checked only once, at start, so creating or removing the file later has no effect.
		_isGPLockFound = System.IO.File.Exists(Application.dataPath + "/../gp.lock");
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Quit();
		}
	}

	public void Quit()
	{
		if (_isGPLockFound)
		{
			// Quit application
			UnityEngine.Application.Quit();
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(menuSceneIndex);
		}
	}
	private void OnApplicationQuit()
	{
		if (_isGPLockFound)
		{
			// Invoked only when the lock file was found, so listeners do not run in other builds.
			BeforeApplicationQuit.Invoke();
		}
	}
}
