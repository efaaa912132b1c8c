/*
 * Event signatures for gadget additions and score changes, plus the key colours.
 */
using UnityEngine;

namespace Game.Gadgets
{
    // ========================================================================
    public delegate void GadgetAdded(Gadget gadget);
    public delegate void ScoreChanged(uint newscore);

    public enum KeyType
    {
        PURPLE,
        YELLOW,
        BLUE
    }
}
