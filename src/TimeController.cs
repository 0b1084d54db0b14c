/*
 * Base class that passes a new time value to subclasses through OnUpdateTime, but only when it
 * differs from the stored value.
 */
using UnityEngine;

public abstract class TimeController : MonoBehaviour
{
    protected float time01;

    public void UpdateTime(float time01)
    {
        if (this.time01 != time01)
        {
            this.time01 = time01;
            OnUpdateTime(time01);
        }
    }

    protected abstract void OnUpdateTime(float time01);
}
