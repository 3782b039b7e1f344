/*
 * Base handler whose virtual Deal does nothing unless a subclass overrides it.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class MessageHandler
{
    public virtual void Deal(Message msg)
    {

    }


}
