/*
 * Navigation node for the debug modal. It is valid only in debug builds, attaches the "Modal"
 * resource to the screen, and keeps that screen in the static isOpen until it is detached.
 */
using UnityEngine;
using Jalbelio.Navigation;
using Jalbelio.Events;
using Jalbelio.Base;
using AlraVex;

namespace Jalbelio.Navigation
{
    public class DebugModalNode : Node
    {
        public static MHScreen isOpen;

        public override bool IsValid(object args)
        {
            return Debug.isDebugBuild;
        }

        public override void Attach(MHScreen screen, object args)
        {                      
            AttachModalWithCallback(GetResourceSlug("Modal"), screen);
            isOpen = screen;
        }

        public override void Deattach(MHScreen screen, object args)
        {
            isOpen = null;
        }

        public override string GetFeatureSlug()
        {
            return "DebugModal";
        }
    }
}
