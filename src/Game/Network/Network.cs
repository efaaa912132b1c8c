/*
 * Shared networking types: the states a game interrupt can report (unpaused, paused, died, unable
 * to set) and callbacks raised when a controller is added, updated or removed.
 */
using System;

namespace Game.Network
{
    // ========================================================================
    [Serializable]
    public enum GameInterrupt
    {
        UnPause,
        Pause,
        Died,
        UnableToSet
    };
    
    // ========================================================================
    public delegate void ControllerAdded(Controller newController);
    public delegate void ControllerUpdated(Controller changedController);
    public delegate void ControllerRemoved(Controller oldController);
}
