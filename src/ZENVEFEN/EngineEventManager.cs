/*
 * Lazily creates one shared instance under a lock and passes each string given to ThrowEngineEvent
 * to every handler subscribed to EngineEvent.
 */
using System;

namespace ZENVEFEN
{
	public class EngineEventManager
	{
		[Serializable]
		public delegate void EngineEventHandler(string evt);

		private static EngineEventManager referance = null;

		private static readonly object padlock = new object();

		private static EngineEventManager.EngineEventHandler we;

		/// <summary>
		/// Starts with an empty handler, so raising the event never hits a null delegate, even when
		/// nothing has subscribed.
		/// </summary>
		public event EngineEventManager.EngineEventHandler EngineEvent = delegate(string a)
		{
		};

		private EngineEventManager()
		{
		}

		public void ThrowEngineEvent(string evt)
		{
			this.EngineEvent(evt);
		}

		public static EngineEventManager Instance
		{
			get
			{
				lock (EngineEventManager.padlock)
				{
					if (EngineEventManager.referance == null)
					{
						EngineEventManager.referance = new EngineEventManager();
					}
					return EngineEventManager.referance;
				}
			}
		}
	}
}
