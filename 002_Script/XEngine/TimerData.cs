/*
 * The state of one timer: its slot index and manager, when its count started, how long it waits,
 * whether it is paused or active, which clock it reads, and the callback to run (held weakly, so a
 * collected target ends the calls).
 */
using System;

namespace XEngine
{
    public struct TimerData
    {
        public int Index;
        public TimeManager Manager;
        public float StartTime;
        public float DelayTime;
        public bool Pause;
        public bool Active;
        public bool IgnoreTimeScale;
        public WeakDelegate ActionRef;

        public void Initialize(int iIndex, TimeManager pManager, float fStartTime, float fDelayTime, Action<object> pCallback, object pParam,
            bool bIgnoreTimeScale)
        {
            Set(iIndex, pManager, fStartTime, fDelayTime, bIgnoreTimeScale);
            ActionRef = new WeakDelegate(pCallback.Target, pCallback.Method, pParam);
        }

        public void Initialize(int iIndex, TimeManager pManager, float fStartTime, float fDelayTime, Action pCallback, bool bIgnoreTimeScale)
        {
            Set(iIndex, pManager, fStartTime, fDelayTime, bIgnoreTimeScale);
            ActionRef = new WeakDelegate(pCallback.Target, pCallback.Method);
        }

        public void Swap(ref TimerData target)
        {
            TimerData temp = target;
            target = this;
            this = temp;
        }

        private void Set(int iIndex, TimeManager pManager, float fStartTime, float fDelayTime, bool bIgnoreTimeScale)
        {
            Index = iIndex;
            Manager = pManager;
            StartTime = fStartTime;
            DelayTime = fDelayTime;
            IgnoreTimeScale = bIgnoreTimeScale;
            Pause = false;
            Active = true;
        }
    }
}
