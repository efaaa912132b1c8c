/*
 * A component kept across scenes that, on returning to the menu, notifies its own components and
 * children.
 */
using UnityEngine;

namespace Game.Utils
{

	/// <summary>
	/// Object will not die in ingame, and can be useful for keeping music between levels
	/// and doing other stuff like help menus etc.
	/// </summary>
	public class Persistent : InGamePersistent
	{
		protected override void OnMenuEntered()
		{
			// This is needed on all objects that are persistent.
			// This is because it need to know so that it can minimize
			BroadcastMessage("OnMenuLoaded", SendMessageOptions.DontRequireReceiver);
		}
	}

}
