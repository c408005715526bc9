/*
 * Base class for level parts: each public Safe method calls a matching overridable hook and logs
 * any exception with the object's name, so a failing part does not throw back into the broadcast
 * that called it. LevelSpawnableComponent adds a spawn hook and, for objects created after
 * preparation, registers itself with LevelManager.
 */
using System;
using UnityEngine;

public class LevelComponent : MonoBehaviour
{
    public void OnPrepareLevelSafe()
    {
        try
        {
            OnPrepareLevel();
        }
        catch (Exception ex)
        {
            // Only the prepare, enable and spawn wrappers add the stack trace to the logged
            // message.
            Debug.LogError("Error in " + gameObject.name + ". OnPrepareLevel: " + ex.Message + "\n" + ex.StackTrace);
        }
    }

    public void OnLevelStartSafe()
    {
        try
        {
            OnLevelStart();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnLevelStart: " + ex.Message);
        }
    }

    public void OnLevelLostSafe()
    {
        try
        {
            OnLevelLost();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnLevelLost: " + ex.Message);
        }
    }

    public void OnLevelFinishSafe()
    {
        try
        {
            OnLevelFinish();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnLevelFinish: " + ex.Message);
        }
    }

    public void OnPauseToggleSafe(bool paused)
    {
        try
        {
            OnPauseToggle(paused);
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnPauseToggle: " + ex.Message);
        }
    }

    /// <summary>
    /// Not tied to a level message; LevelPrefabManager calls it on every LevelComponent under a
    /// prefab when that prefab is switched on.
    /// </summary>
    public void OnEnableSafe()
    {
        try
        {
            OnComponentEnable();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnEnable: " + ex.Message + "\n" + ex.StackTrace);
        }
    }

    #region Overridable callbacks

    protected virtual void OnPrepareLevel()
    {
    }

    protected virtual void OnLevelStart()
    {
    }

    protected virtual void OnLevelLost()
    {
    }

    protected virtual void OnLevelFinish()
    {
    }

    protected virtual void OnPauseToggle(bool paused)
    {
    }

    protected virtual void OnComponentEnable()
    {
    }

    #endregion
}

public class LevelSpawnableComponent : LevelComponent
{
    private void Start()
    {
        // Before LevelManager has sent LM_PrepareLevel this does nothing; LevelManager's scan of
        // the scene subscribes such components at that point.
        if (LevelManager.instance.IsPostPrepareLevel)
        {
            LevelManager.instance.Register(this);
            OnSpawn();
        }
    }

    public void OnSpawnSafe()
    {
        try
        {
            OnSpawn();
        }
        catch (Exception ex)
        {
            Debug.LogError("Error in " + gameObject.name + ". OnSpawn: " + ex.Message + "\n" + ex.StackTrace);
        }
    }

    #region Oveeridable callbacks

    /// <summary>
    /// Called once the component has been registered after preparation.
    /// </summary>
    protected virtual void OnSpawn()
    {
    }

    #endregion
}
