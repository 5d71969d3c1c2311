/*
 * Runs a repeating callback on game time from a TimeManager. Initialize records the start time,
 * and Update fires once the interval has passed and then restarts the count. Pause keeps the
 * time already elapsed, and Resume counts on from it with the same interval. All state lives in pData, so
 * Initialize must come first, and as a struct each call changes only the instance it is called on.
 */
using UnityEngine;

namespace XEngine
{
    /// <summary>
    /// 重复执行的定时器。
    /// Note:与TimerDelay含义相同，只是定时器会重复运行。
    /// </summary>
    public struct TimerRepeat
    {
        /// <summary>
        /// 定时器数据实体。
        /// </summary>
        public TimerData pData;

        /// <summary>
        /// 初始化定时器数据 (Include回调action)。
        /// </summary>
        public void Initialize(int iIndex, TimeManager pManager, float fDelayTime, System.Action<object> pCallback, object pParam = null,
            bool bIgnoreTimeScale = false)
        {
            // The start time is read here, so the first callback comes one delay after this call.
            pData.Initialize(iIndex, pManager, pManager.GetClientLogicTime(bIgnoreTimeScale), fDelayTime, pCallback, pParam, bIgnoreTimeScale);
        }

        /// <summary>
        /// 初始化定时器数据 (Include回调action)。
        /// </summary>
        public void Initialize(int iIndex, TimeManager pManager, float fDelayTime, System.Action pCallback, bool bIgnoreTimeScale = false)
        {
            pData.Initialize(iIndex, pManager, pManager.GetClientLogicTime(bIgnoreTimeScale), fDelayTime, pCallback, bIgnoreTimeScale);
        }

        /// <summary>
        /// 交换定时器数据。
        /// </summary>
        public void Swap(ref TimerRepeat target)
        {
            pData.Swap(ref target.pData);
        }

        /// <summary>
        /// 定时器暂停,可以进行恢复。
        /// </summary>
        public void Pause()
        {
            // While paused, StartTime holds the time already elapsed: with start 10, delay 5 and
            // now 12 it becomes 2, and Resume counts on from it, keeping the full interval.
            if (!pData.Pause)
                pData.StartTime = _GetCurTime(pData.IgnoreTimeScale) - pData.StartTime;
            pData.Pause = true;
        }

        /// <summary>
        /// 定时器继续运行。
        /// </summary>
        public void Resume()
        {
            float fNow = _GetCurTime(pData.IgnoreTimeScale);
            pData.StartTime = pData.Pause ? fNow - pData.StartTime : fNow;
            pData.Pause = false;
        }

        /// <summary>
        /// 更新定时器,应当每次update都获得调用。
        /// </summary>
        public void Update()
        {
            if (pData.Pause)
                return;
            if (!pData.Active)
                return;
            // Fires once elapsed time reaches the delay: with start 10, delay 2 and now 12 the
            // elapsed time is 2, which is not below 2, so it fires, at most once per Update.
            if ((_GetCurTime(pData.IgnoreTimeScale) - pData.StartTime) < pData.DelayTime)
                return;
            _Invoke();
        }

        /// <summary>
        /// 执行一次定时器,调用回调。
        /// </summary>
        private void _Invoke()
        {
            pData.ActionRef.Handle();

            // Runs after the callback, so the next interval counts from the time read after it
            // returns, and any overshoot past the delay is not carried over.
            _Reset();
        }

        /// <summary>
        /// 重置设定，并设定下一次循环
        /// </summary>
        private void _Reset()
        {
            pData.StartTime = _GetCurTime(pData.IgnoreTimeScale);
        }

        /// <summary>
        /// 获得游戏时间。
        /// </summary>
        private float _GetCurTime(bool bIgnoreTimeScale)
        {
            // Needs the manager set in Initialize, and each timer picks the scaled or unscaled
            // clock.
            return pData.Manager.GetClientLogicTime(bIgnoreTimeScale);
        }

        public static bool operator ==(TimerRepeat pTimerLeft, TimerRepeat pTimerRight)
        {
            if (ReferenceEquals(pTimerLeft, null) && ReferenceEquals(pTimerRight, null))
                return true;
            return pTimerLeft.Equals(pTimerRight);
        }

        public static bool operator !=(TimerRepeat pTimerLeft, TimerRepeat pTimerRight)
        {
            return !(pTimerLeft == pTimerRight);
        }

        public bool Equals(TimerRepeat obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }
            // The callback, its parameter and the manager are not compared, so timers with the
            // same timing and index are equal even with different callbacks.
            return (pData.IgnoreTimeScale == obj.pData.IgnoreTimeScale && pData.Active == obj.pData.Active &&
                    pData.StartTime == obj.pData.StartTime &&
                    pData.Index == obj.pData.Index && pData.Pause == obj.pData.Pause &&
                    pData.DelayTime == obj.pData.DelayTime);
        }

        public override bool Equals(object pObj)
        {
            if (pObj == null || pObj.GetType() != GetType())
                return false;

            return Equals((TimerRepeat)pObj);
        }
    }
}
