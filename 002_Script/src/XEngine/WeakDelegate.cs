using System;
using System.Reflection;

namespace XEngine
{
	public class WeakDelegate
	{
		//this Callback will be invalid when the delegate object is gone
		private WeakReference pDelegateRef;
		//store method info
		private WeakReference pMethodRef;
		//keeps the method info alive for the lifetime of this callback
		private MethodInfo pMethod;
		//params
		private Object[] arParam;

		public WeakDelegate(Object delegateObj, MethodInfo method, Object param)
		{
			pDelegateRef = new WeakReference(delegateObj);
			pMethodRef = new WeakReference(method);
			pMethod = method;

			arParam = new Object[] { param };
		}

		public WeakDelegate(Object delegateObj, MethodInfo method)
		{
			pDelegateRef = new WeakReference(delegateObj);
			pMethodRef = new WeakReference(method);
			pMethod = method;
			arParam = null;
		}

		public void Handle()
		{
			if (pMethodRef.IsAlive && pDelegateRef.IsAlive)
			{
				((MethodInfo)pMethodRef.Target).Invoke(pDelegateRef.Target, (arParam == null) ? null : arParam);
			}
		}
	}
}
