/*
 * Gives the game one shared EventManager through a static Instance; a later copy removes its own
 * component and leaves the first one in place.
 */
using UnityEngine;
using ZennoVia;
public class M_EventManager : EventManager
{
    public static M_EventManager Instance
    {
        get { return instance; }
        set { }
    }
    private static M_EventManager instance = null;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }
}
