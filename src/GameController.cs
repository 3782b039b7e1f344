/*
 * Runs the game as a state machine of GameHandler objects. SetState ends the active handler,
 * fetches or creates the handler for the new state, begins it and raises StateChanged. Update and
 * FixedUpdate forward to whichever handler is active, and FixedUpdate also pumps the session
 * connection's events each physics step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ValsaNor;
using static ValsaNor.CallBackUtil;

public class GameController : MonoBehaviour
{
    public static GameController instance;

    public GameEvent StateChanged = new GameEvent();

    public enum GameState
    {
        Splash,
        Loading,
        Garden,
        DressRoom,
        Minigame,
        Party,
        Visit,
        VisitToGarden,
    }
    /// <summary>
    /// Handlers are created once per state and reused, so any fields they keep survive leaving and
    /// re-entering that state.
    /// </summary>
    Dictionary<GameState, GameHandler> handlerDict = new Dictionary<GameState, GameHandler>();
    GameHandler currentHandler;
    GameState state;

    public void SetState(GameState state)
    {
        this.state = state;
        //结束当前流程
        if (currentHandler != null)
        {
            currentHandler.End();
        }
        currentHandler = null;
        //查找流程（先查找已有流程，如果没有再新建）
        handlerDict.TryGetValue(state, out currentHandler);
        if (currentHandler == null)
        {
            // The class is found by name, so GameState.Visit resolves to GameVisitHandler.
            // Type.GetType with an unqualified name searches only the calling assembly and
            // mscorlib. If no class matches, no handler runs, but StateChanged still fires.
            string name = string.Concat("Game", state.ToString(), "Handler");
            Type type = Type.GetType(name);
            if (type != null)
            {
                currentHandler = Activator.CreateInstance(type) as GameHandler;
                currentHandler.Init(this);
                handlerDict.Add(state, currentHandler);
            }
        }
        //正式开始流程
        if (currentHandler != null)
        {
            currentHandler.Begin();
        }
        StateChanged.Invoke();
    }
    public GameState GetState()
    {
        return this.state;
    }

    void Start()
    {
        instance = this;
        Debuger.EnableLog = true;
        SetState(GameState.Splash);
    }

    void Update()
    {
        if (currentHandler != null)
        {
            currentHandler.HandleUpdate();
        }
    }
    void FixedUpdate()
    {
        if (currentHandler != null)
        {
            currentHandler.HandleFixedUpdate();
        }
        Session.connection.ProcessEvents();
    }
}
