/*
 * Base for state handlers: the controller calls Init once, then Begin and End on entering and
 * leaving, and the update hooks while active.
 */
using UnityEngine;

public class GameHandler
{
    protected GameController parentController;

    public void Init(GameController gameController)
    {
        parentController = gameController;
    }
    public virtual void Begin()
    {

    }
    public virtual void End()
    {

    }
    public virtual void HandleUpdate()
    {

    }
    public virtual void HandleLateUpdate()
    {

    }
    public virtual void HandleFixedUpdate()
    {

    }
}
