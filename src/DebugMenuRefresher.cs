/*
 * Publishes EnabledMenu on enable, which marks the debug menu for rebuild, and DisabledMenu on
 * disable.
 */
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Events;

public class DebugMenuRefresher : MHBehaviour
{
  
    void OnEnable()
    {
        EventBus.Instance.Publish(new DebugChannel.EnabledMenu());
    }

    void OnDisable()
    {
        EventBus.Instance.Publish(new DebugChannel.DisabledMenu());
    }

}
