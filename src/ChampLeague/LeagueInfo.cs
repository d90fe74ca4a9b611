/*
 * Tracks the current league's remaining time in seconds and whether joining is allowed. Initialize
 * loads both from a league check reply and starts a LifeManager timer whose OnTick counts the time
 * down. Each change is reported through OnReaminTimeChange, and OnLeagueTimeOver fires and the
 * timer is stopped once the count reaches zero or below. IsLeagueOn only reads the count, so it
 * turns false as soon as the countdown runs out.
 */
using System;
using UnityEngine;

namespace ChampLeague
{
    [Serializable]
    public class LeagueInfo
    {
        int remain_time; //초 단위. 

        bool joinable;

        Coroutine coroutineTimer;

        public Action<int> OnReaminTimeChange = null;
        public Action OnLeagueTimeOver = null;

        public LeagueInfo()
        {
            remain_time = 0;
            joinable = false;
        }

        public void Initialize(ref NetworkManager.ChampCheckResult rawData)
        {
            SetRemainTime(rawData.remain_time);
            Debug.LogFormat("[CHAMP] DM Set RemainTime : {0}", remain_time);

            // Only the exact string "Y" makes the league joinable; anything else, null included,
            // reads as not joinable.
            joinable = rawData.join_available == "Y";

            // A timer from an earlier Initialize is stopped first, so only one countdown runs.
            if (coroutineTimer != null)
                Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);

            coroutineTimer = Singleton<LifeManager>.Instance.CreateTimer(OnTick);
        }

        void OnTick(int sec)
        {
            // Example: starting from 90 seconds, three ticks of 30 give 60, 30 and 0, and the
            // third tick ends the league.
            remain_time -= sec;

            if (OnReaminTimeChange != null)
            {
                OnReaminTimeChange(remain_time);
            }

            if (remain_time <= 0)
            {
                Debug.Log("[CHAMP] DM RemainTime over!!!!!!! ");

                if (OnLeagueTimeOver != null) OnLeagueTimeOver(); ;

                //시간 다 되었으면 죽인다
                if (coroutineTimer != null) Singleton<LifeManager>.Instance.KillTimer(coroutineTimer);
            }
        }

        public bool IsLeagueOn()
        {
            return remain_time > 0;
        }

        public int RemainTime
        {
            get => remain_time;
        }

        public void SetRemainTime(int newValue)
        {
            Debug.LogFormat("[CHAMP] SetReaminTime prev:{0}  new:{1}", remain_time, newValue);
            remain_time = newValue;

            if(OnReaminTimeChange != null)
            {
                OnReaminTimeChange(remain_time);
            }
        }

        public bool IsLeagueJoinable()
        {
            return joinable;
        }

        public void LogStatus()
        {
            if (!Singleton<Version_TP>.Instance.isDevVersion) return;

            Debug.LogFormat("[LeagueInfo] joinable:{0} remainTime:{1}", joinable, remain_time);
        }
    }
}
