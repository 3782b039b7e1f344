using UnityEngine;
using UnityEngine.UI;

public class DGUI : MonoBehaviour
{
	/// <summary>
	/// This is the payload for the view. The virtual accessor lets subclasses react when it is set.
	/// </summary>
	private object m_Data;

    public DGUI()
    {
    }

    public virtual object data { get{ return m_Data; } set {m_Data = value;}}
}
