using UnityEngine;


	/// <summary>
	/// Be aware this will not prevent a non singleton constructor
	///   such as `T myT = new T();`
	/// To prevent that, add `protected T () {}` to your singleton class.
	/// 
	/// As a note, this is made as MonoBehaviour because we need Coroutines.
	/// </summary>
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		private static T _instance;

	    public static T Instance
		{
			get
			{
				// This first looks for an existing T in the scene. If none is found, it creates a
				// GameObject holding T. Init runs only on instances created this way.
				if(_instance == null)
				{
					_instance = FindObjectOfType(typeof (T)) as T;
				    if (_instance == null)
				    {
				        _instance = new GameObject("Singleton of " + typeof (T).ToString(), typeof (T))
				            .GetComponent<T>();
                        _instance.Init();
				    }
				}

				return _instance;
			}
		}

        

        public virtual void Init()
        {
            
        }

	    private void OnApplicationQuit()
		{
			// Cleared on quit, so the next Instance access looks up or creates a T again.
			_instance = null;
		}
	}
