/*
 * Empty serializable MHModule subclass that BackButtonManager looks up to read its enabled flag.
 */
using Jalbelio.Base;
using Jalbelio.Events;
using Jalbelio.UI;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BackButtonMHModule : MHModule
{
    public BackButtonMHModule()
    {
    }
}
