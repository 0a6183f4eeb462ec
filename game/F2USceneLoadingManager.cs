using System;
using ValdeFen.GameBoost;
using UnityEngine;


/// <summary>
/// Class that handles the loading of scenes with asynchronous and synchronous approach.
/// </summary>
public class F2USceneLoadingManager : MonoBehaviour
{
    /// <summary>
    /// Seconds between load completion and resuming animations plus the finished callback.
    /// </summary>
    private const float DELAY_FOR_RESUME_ANIMATIONS = 0.3f;

    private AsyncOperation _asynchOperation;
    private string _loadingSceneName;
    private string _lastLoadedSceneName;
    private string _previousLoadedScene;

    public Action<F2USceneLoadingManager> _onLoadingSceneProgress;
    private Action<F2USceneLoadingManager> _onLoadingSceneFinished;

    private bool _isLoadingAsynch;
    private float _timeForResumeAnimations;
    private float _loadingProgress;
	
	private static F2USceneLoadingManager _instance = null;
	
	public static F2USceneLoadingManager Instance
	{
		get
		{
			if (_instance != null) return _instance;

            if (F2UManagers.Instance != null)
            {
                _instance = F2UManagers.Instance.CreateNewManagerInstance<F2USceneLoadingManager>();
            }

			return _instance;
		}
	}

    public string LoadingSceneName
    {
        get { return _loadingSceneName; }
    }

    public string LastLoadedSceneName
    {
        get { return _lastLoadedSceneName; }
    }

    public string PreviousLoadedScene
    {
        get { return _previousLoadedScene; }
    }

    public float LoadingProgress
    {
        get { return _loadingProgress; }
    }

    /// <summary>
    /// Async loads are completed here by polling isDone. Progress is reported only while the
    /// operation is not done.
    /// </summary>
    private void Update()
    {
        if (_asynchOperation != null)
        {
            if (_asynchOperation.isDone)
            {
                OnLoadSceneCompleted();
            }
            else
            {
                _loadingProgress = _asynchOperation.progress;

                if (_onLoadingSceneProgress != null)
                {
                    _onLoadingSceneProgress(this);
                }
            }
        }

        // Zero means no resume is pending. The check is strict, so it fires on the first frame
        // after the deadline.
        if (_timeForResumeAnimations != 0 && _timeForResumeAnimations < Time.time)
        {
            _timeForResumeAnimations = 0;
            UpdateSceneLoadingComplete();
        }
    }

    private void UpdateSceneLoadingComplete()
    {
        F2UAnimationManager.Instance.ResumeAll();

        if (_onLoadingSceneFinished != null)
        {
            // Cleared before invoking so the callback can start another LoadScene without its new
            // callback being wiped.
            Action<F2USceneLoadingManager> onLoadingSceneFinished = _onLoadingSceneFinished;
            _onLoadingSceneFinished = null;

            onLoadingSceneFinished(this);
        }
    }

    /// <summary>
    /// Loads the scene with a given scene name.
    /// Use this method if you need to display the loading percentage and transition, it will use Unity
    /// asynch approach, it's more accurate
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
	/// <param name="asynch">It specifies if the asynch or synch version of Unity Application.LoadLevel is loaded.</param>
    /// <param name="additive">It specifies if the loaded scene is loaded on top of the current scene.</param>
	/// <param name="onLoadingSceneFinished">The call back when the scene is completed infrastructure and animations.</param>
    /// <param name="onLoadingSceneProgress">The callback to get the progress of the loading scene process.</param>
    public void LoadScene(string sceneName,
                          bool asynch,
                          bool additive = false, 
						  Action<F2USceneLoadingManager> onLoadingSceneFinished = null,
						  Action<F2USceneLoadingManager> onLoadingSceneProgress = null)
    {
        // Only a pending async operation blocks a new request. Synchronous loads leave it null, so
        // they never block.
        if (_asynchOperation == null)
        {
            _onLoadingSceneFinished = onLoadingSceneFinished;
            _onLoadingSceneProgress = onLoadingSceneProgress;

            _isLoadingAsynch = asynch;

            _previousLoadedScene = Application.loadedLevelName; // Unity method to get the current scene before loading a new one

            _loadingSceneName = sceneName;

            // Resumed by UpdateSceneLoadingComplete once loading finishes and the delay has
            // passed.
            F2UAnimationManager.Instance.PauseAll();

            if (asynch)
            {
                if (additive)
                {
                    _asynchOperation = Application.LoadLevelAdditiveAsync(sceneName);
                }
                else
                {
                    _asynchOperation = Application.LoadLevelAsync(sceneName);
                }
            }
            else
            {
                if (additive)
                {
                    Application.LoadLevelAdditive(sceneName);
                }
                else
                {
                    Application.LoadLevel(sceneName);
                }
            }
        }
        else
        {
            F2ULogManager.F2ULog("Loading new scene = '" + sceneName + "' while loading the scene = " + _loadingSceneName, F2ULogManager.Type.Error, this.gameObject);
        }
    }

    /// <summary>
    /// Callback invoked when a scene is done being loaded.
    /// </summary>
    /// <param name="level">Level.</param>
    private void OnLevelWasLoaded(int level)
    {
        // Async loads complete through Update, so this is skipped for them to avoid completing
        // twice.
        if (!_isLoadingAsynch)
        {
            OnLoadSceneCompleted();
        }
    }

    private void OnLoadSceneCompleted()
    {
        _lastLoadedSceneName = _loadingSceneName;

        _loadingSceneName = null;
        _asynchOperation = null;
        // The finished callback is kept until the animations resume.
        _onLoadingSceneProgress = null;
        // Completing at Time.time 12.0 resumes on the first Update after 12.3.
        _timeForResumeAnimations = Time.time + DELAY_FOR_RESUME_ANIMATIONS;
    }
}
