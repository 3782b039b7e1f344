/*
 * Base popup with a show and close sequence. Each raises its Will event and hook, then plays the
 * PanelShow or PanelClose animator state if the prefab has one, or calls OnPanelShown or
 * OnPanelClosed at once. Closing ends in Recycle, which destroys the object unless a subclass
 * overrides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PopUpPanel : MonoBehaviour
{
    public Text titleTxt;

    [System.NonSerialized]
    public UnityEvent WillShow = new UnityEvent(), Shown = new UnityEvent(), WillClose = new UnityEvent(), Closed = new UnityEvent();

    public virtual void Show()
    {
        WillShow.Invoke();
        OnWillShow();

        Animator animator = GetComponent<Animator>();
        // Only layer 0 is checked; with no Animator the shown step runs immediately.
        bool hasState = animator==null ? false : animator.HasState(0, Animator.StringToHash("PanelShow"));
        if(hasState)
            animator.Play("PanelShow", 0, 0);
        else
            OnPanelShown();
    }

    public virtual void Close()
    {
        WillClose.Invoke();
        OnWillClose();

        Animator animator = GetComponent<Animator>();
        bool hasState = animator == null ? false : animator.HasState(0, Animator.StringToHash("PanelClose"));
        if(hasState)
            animator.Play("PanelClose", 0, 0);
        else
            OnPanelClosed();
    }

    public virtual void OnWillShow()
    {
        
    }

    public virtual void OnPanelShown()
    {
        Shown.Invoke();
    }

    public virtual void OnWillClose()
    {
        
    }

    public virtual void OnPanelClosed()
    {
        Closed.Invoke();
        // Listeners are cleared after Closed fires, so handlers added for one showing do not stay
        // on the object.
        WillShow.RemoveAllListeners();
        Shown.RemoveAllListeners(); 
        WillClose.RemoveAllListeners();
        Closed.RemoveAllListeners();
        Recycle();
    }

    public virtual void Recycle()
    {
        Destroy(gameObject);
    }
}
