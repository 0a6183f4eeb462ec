using UnityEngine;

public class F2ULoadingTransitionManager : MonoBehaviour
{
	private F2ULoadingUIAnimationController _animationController;

    // singleton stuff
	private static F2ULoadingTransitionManager _instance = null;
    /// <summary>
    /// Created lazily on first access, and only when F2UManagers exists; before that this returns
    /// null.
    /// </summary>
    public static F2ULoadingTransitionManager Instance
	{
		get
		{			
			// if the instance is already created, just return it
			if(_instance != null)
			{
				return _instance;
			}
			
			// create a new instance when the manager is already started by the F2UManagers object
			if(F2UManagers.Instance != null)
			{
				// get new manager instance from F2UManagers object
				_instance =F2UManagers.Instance.CreateNewManagerInstance<F2ULoadingTransitionManager>();
				
				string prefabPath =  F2UBuildSettings.Instance.LoadingTransitionPrefabPath;
				// The fade animation controller comes from a prefab whose path is set in the build
				// settings, and it is initialized right after creation.
				_instance._animationController = F2UBaseManager.AttachPrefabToManagerInstance<F2ULoadingUIAnimationController>(_instance.gameObject,prefabPath);
				
				_instance.Initialize();
			}
			
			return _instance;
		}
	}
	
	public F2ULoadingUIAnimationController AnimationController
	{
		get { return _animationController; }
	}
	
	public void Initialize()
	{
		_animationController.Init();
	}
}
