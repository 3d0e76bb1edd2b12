/*
 * Records the time of each pause and publishes ApplicationPaused. On resume it publishes
 * ApplicationResumed carrying the elapsed time since that recorded pause.
 */
using Jalbelio.Base;
using Jalbelio.Events;

public class ApplicationPause : MHBehaviour {

    public int timeAppWentToBg { get; private set; }
    public bool pauseWasSet { get; private set; }

    public ApplicationPause()
    {
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            pauseWasSet = true;
            EventBus.Instance.Publish(new ApplicationChannel.ApplicationPaused());

            timeAppWentToBg = DateTimeUtil.GetUnixTimestamp();

            Log("AppPause", "ApplicationManager OnApplication Manager Pause ");
        }
        else
        {
            pauseWasSet = false;

            // A resume is not checked against pauseWasSet, so a resume before any pause subtracts
            // zero and reports the whole current timestamp.
            EventBus.Instance.Publish(new ApplicationChannel.ApplicationResumed(DateTimeUtil.GetUnixTimestamp() - timeAppWentToBg));
        }
    }
}
