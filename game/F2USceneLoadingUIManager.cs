/*
 * Wraps a scene change in the loading overlay. LoadScene pauses the UI and fades in. When the
 * fade-in ends, the target scene is loaded, going through the intermediate loading scene if
 * Application.HasProLicense() is true and directly otherwise. When the target has loaded, the
 * overlay fades out and the UI resumes. The target name waits in _loadingSceneName between
 * callbacks, so a second LoadScene call mid-transition changes which scene is loaded.
 */
using UnityEngine;

public class F2USceneLoadingUIManager
{
	
	private static F2USceneLoadingUIManager _instance;
	private F2USceneLoadingUIManager(){ }
	
	private string _loadingSceneName;
	
	private static string LOADING_SCENE_NAME = "F2ULoadingTransitionScene";
	
	public static F2USceneLoadingUIManager Instance
	{
		get
		{
			if(_instance != null)
			{
				return _instance;
			}
			
			_instance = new F2USceneLoadingUIManager();
			return _instance;
			
		}
	}
	
	
	public void LoadScene(string sceneName)
	{	
		_loadingSceneName = sceneName;
		
		F2UUIPauseManager.Instance.PauseAll();
		F2ULoadingTransitionManager.Instance.AnimationController.GotoFadeIn(OnFadeInComplete);
	}
	
	private void OnFadeInComplete(F2ULoadingUIAnimationController sender)
	{		
		if(Application.HasProLicense())
		{
			F2USceneLoadingManager.Instance.LoadScene(LOADING_SCENE_NAME,
			                                          true,
			                                          false,
			                                          OnLoadingSceneFinished);
		}
		else
		{
			F2USceneLoadingManager.Instance.LoadScene(_loadingSceneName,
			                                          false,
			                                          false,
			                                          OnLoadingSceneFinished);
		}
		
	}
	private void OnLoadingSceneFinished(F2USceneLoadingManager sender)
	{	
		
		// One callback serves both loads; if the last loaded scene was the intermediate one, the
		// real target is loaded next and the fade-out waits for it.
		if(F2USceneLoadingManager.Instance.LastLoadedSceneName == LOADING_SCENE_NAME)
		{
			F2USceneLoadingManager.Instance.LoadScene(_loadingSceneName,
			                                          true,
			                                          false,
			                                          OnLoadingSceneFinished);
			return;
		}
		
		F2ULoadingTransitionManager.Instance.AnimationController.GotoFadeOut(OnFadeOutComplete);
	}
	
	private void OnFadeOutComplete(F2ULoadingUIAnimationController sender)
	{
		F2UUIPauseManager.Instance.ResumeAll();
	}
}
