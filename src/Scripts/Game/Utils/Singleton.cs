/*
 * Gives each manager type one shared instance. Instance finds an existing component or creates a
 * GameObject named after the type, and Awake keeps the first one across scene loads while
 * duplicates destroy their whole GameObject.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component
{
    #region Properties
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    GameObject gameObj = new GameObject();
                    gameObj.name = typeof(T).Name;
                    instance = gameObj.AddComponent<T>();
                }
            }
            return instance;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Subclasses overriding Awake must call base.Awake to register or discard themselves.
    /// </summary>
    virtual public void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(this.gameObject);
    }
    #endregion

    #region Fields
    private static T instance;
    #endregion
}
