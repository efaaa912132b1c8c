/*
 * Base for P2P messages. Each instance adds itself to a static table under a given or
 * auto-assigned ID, and ResetAll calls Reset on every registered message, as Manager does on
 * client connect.
 */
using System.Collections.Generic;
using UnityEngine.Networking;

namespace Game.Network {
	public abstract class P2PMessageCommon {
		protected static short nextMsgId = firstMsgId;
		protected static Dictionary<short, P2PMessageCommon> _msgs = new Dictionary<short, P2PMessageCommon>();
		public readonly short msgId;
		public readonly bool secure;
		protected const short firstMsgId = 67;

		protected P2PMessageCommon(bool s, short id) {
			secure = s;
			// Pre-increment makes the first auto ID firstMsgId + 1, i.e. 68. A duplicate ID makes
			// the Add below throw.
			msgId = (id == -1) ? (++nextMsgId) : id;
			_msgs.Add(msgId, this);
		}
		public virtual void Reset() { }

		/// <summary>Resets all messages to their initial state</summary>
		public static void ResetAll() {
			if (_msgs == null)
				return;
			foreach (var msg in _msgs.Values)
				msg.Reset();
		}
	}
}
