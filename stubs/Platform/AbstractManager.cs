// Stand-in for the studio's platform kit (manager base): one instance per service, its delegates, its module and backend data.
using System;
using System.Collections.Generic;

namespace miberen
{
	/// <summary>
	/// Base of every service manager. The stand-in has one local module per service (its connector),
	/// which answers to any module identifier the game names.
	/// </summary>
	public abstract class AbstractManager<TManager, TConnector, TDelegate> : IManager
		where TManager : AbstractManager<TManager, TConnector, TDelegate>, new()
		where TConnector : Connector, new()
	{
		private static TManager sInstance;

		protected readonly TConnector mConnector = new TConnector();
		protected readonly List<TDelegate> mDelegates = new List<TDelegate>();

		public static TManager Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = new TManager();
					galrerel.PluginRegistry.Register(typeof(TManager).Name, sInstance.mConnector);
				}
				return sInstance;
			}
		}

		public bool IsInitialized
		{
			get { return mConnector.IsInitialized; }
		}

		public void AddDelegate(TDelegate listener)
		{
			if (listener != null && !mDelegates.Contains(listener))
			{
				mDelegates.Add(listener);
			}
		}

		public virtual void Init()
		{
			mConnector.Init();
		}

		public string GetModuleType(string moduleIdentifier)
		{
			return mConnector.ModuleType;
		}

		public TConnector GetModule(string moduleIdentifier)
		{
			return mConnector;
		}

		public void SetBackendData(string moduleIdentifier, string key, string value)
		{
			mConnector.SetBackendData(moduleIdentifier, key, value);
		}

		/// <summary>
		/// Drops the instance and its delegates; the next Instance starts afresh.
		/// </summary>
		public virtual void Dispose()
		{
			mDelegates.Clear();
			galrerel.PluginRegistry.Unregister(typeof(TManager).Name);
			if (sInstance == this)
			{
				sInstance = null;
			}
		}

		/// <summary>
		/// Hands an answer to every delegate on the next frame.
		/// </summary>
		protected void Answer(Action<TDelegate> answer)
		{
			galrerel.PlatformCallbacks.Post(() =>
			{
				TDelegate[] listeners = mDelegates.ToArray();
				for (int i = 0; i < listeners.Length; i++)
				{
					answer(listeners[i]);
				}
			});
		}
	}
}
