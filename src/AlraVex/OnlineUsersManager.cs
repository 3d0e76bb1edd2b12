/*
 * Produces a displayed count of online users from module settings. OnlineUsersMHModule holds the
 * user range, the start hours of three daily bands and a per-call jitter size. OnlineUsersManager
 * disables its GameObject when the module is off. Otherwise it publishes a ProviderRequestAsync
 * carrying itself and reads the settings once in Init. GetOnlineUsers draws a base count once,
 * from the band of the local hour, then adds fresh jitter on each call and clamps the result to
 * the range.
 */
using System;
using UnityEngine;
using Jalbelio.Base;
using Jalbelio.Framework.Modules;
using Jalbelio.Events;

[System.Serializable]
public class OnlineUsersMHModule : MHModule
{
    public MHModuleProperty min_users = new MHModuleProperty("min_users", 1300);
    public MHModuleProperty max_users = new MHModuleProperty("max_users", 2400);
    public MHModuleProperty interval_1_start_hour = new MHModuleProperty("interval_1", 0);
    public MHModuleProperty interval_2_start_hour = new MHModuleProperty("interval2", 9);
    public MHModuleProperty interval_3_start_hour = new MHModuleProperty("interval_3", 18);
    public MHModuleProperty round_modifer = new MHModuleProperty("round_modifier", 70);
}

namespace AlraVex
{
    public class OnlineUsersManager : MHBehaviour
    {
        private bool onlineUsersManagerAlreadyInit = false;

        private int nightStart = -1;
        private int morningStart = -1;
        private int eveningStart = -1;

        /// <summary>
        /// These hold -1 until Init reads the module.
        /// </summary>
        private float roundModifier = -1;
        private int numberOfUsersBasedOnLocalTime = -1;

        private void Start()
        {
            base.Start();
            if(!GetMHModule<OnlineUsersMHModule>().enabled.AsBool)
            {
                this.gameObject.SetActive(false);
                return;
            }
            EventBus.Instance.Publish(new StickyChannel.ProviderRequestAsync<OnlineUsersManager>(this));
            Init();
        }

        private void OnDestroy()
        {
            onlineUsersManagerAlreadyInit = false;
            EventBus.Instance.RemoveAllListeners(this);
        }

        public void Init()
        {
            if (onlineUsersManagerAlreadyInit) return;

            roundModifier = GetMHModule<OnlineUsersMHModule>().round_modifer.AsInt;
            nightStart = GetMHModule<OnlineUsersMHModule>().interval_1_start_hour.AsInt;
            morningStart = GetMHModule<OnlineUsersMHModule>().interval_2_start_hour.AsInt;
            eveningStart = GetMHModule<OnlineUsersMHModule>().interval_3_start_hour.AsInt;
            onlineUsersManagerAlreadyInit = true;
        }

        public int GetOnlineUsers()
        {
            int usersBasedOnLocalTimeMIN = GetMHModule<OnlineUsersMHModule>().min_users.AsInt;
            int usersBasedOnLocalTimeMAX = GetMHModule<OnlineUsersMHModule>().max_users.AsInt;
            int modifier = GetCountModifierPerRound();
            // The base is drawn only while the cached value is 0 or less, so later calls reuse it
            // and only the jitter changes. Example: a base of 2380 plus 50 gives 2430, clamped to
            // 2400 with the defaults.
            numberOfUsersBasedOnLocalTime = (numberOfUsersBasedOnLocalTime <= 0) ? GetUsersBasedOnLocalTime(usersBasedOnLocalTimeMIN, usersBasedOnLocalTimeMAX) : numberOfUsersBasedOnLocalTime;

            return Mathf.Max(usersBasedOnLocalTimeMIN, Mathf.Min(
                usersBasedOnLocalTimeMAX,
                numberOfUsersBasedOnLocalTime + modifier)
             );
        }

        private int GetUsersBasedOnLocalTime(int minOnlineUsers, int maxOnlineUsers)
        {
            Logger.Info("online users getting users based on local time from " + minOnlineUsers + " to " + maxOnlineUsers);

            // With the defaults 1300 and 2400, integer division gives an average of 1850 and a
            // range of 366.
            int average = (minOnlineUsers + maxOnlineUsers) / 2;
            int range = (maxOnlineUsers - minOnlineUsers) / 3;
            int currentOnlineUsers = UnityEngine.Random.Range(minOnlineUsers, maxOnlineUsers);

            if (currentOnlineUsers == 0)
            {
                Debug.LogError("currentOnlineUsers is 0 minOnlineUsers, maxOnlineUsers");
                return maxOnlineUsers;
            }

            DateTime now = System.DateTime.Now;

            // Bands are tested in order, and a later match overwrites an earlier one. Integer
            // Random.Range excludes its maximum, so with default hours 0, 9 and 18, night gives
            // 1300-1849, morning 1666-2033 and evening 1850-2399. An hour in no band keeps the
            // first draw.
            if (now.Hour >= eveningStart)
            {
                currentOnlineUsers = UnityEngine.Random.Range(average, maxOnlineUsers);
            }

            if (now.Hour >= nightStart && now.Hour < morningStart)
            {
                currentOnlineUsers = UnityEngine.Random.Range(minOnlineUsers, average);
            }

            if (now.Hour >= morningStart && now.Hour < eveningStart)
            {
                currentOnlineUsers = UnityEngine.Random.Range(minOnlineUsers + range, maxOnlineUsers - range);
            }

            if (currentOnlineUsers == 0)
            {
                Debug.LogError("onlineUsers is 0 (time range)");
                return maxOnlineUsers;
            }

            return currentOnlineUsers;
        }

        private int GetCountModifierPerRound()
        {
            // Float Random.Range includes both ends and the cast truncates toward zero, giving -70
            // to 70 for the default.
            return (int)UnityEngine.Random.Range(-roundModifier, roundModifier);
        }
    }

}
