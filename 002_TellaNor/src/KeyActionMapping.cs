/*
 * Pairs a keyboard key with an InputAction and two flags, shift defaulting to true and single to
 * false, stored as given.
 */
using Microsoft.Xna.Framework.Input;

namespace TellaNor
{
    public struct KeyActionMapping
    {
        public Keys key;
        public InputAction action;
        public bool shift;
        public bool single;
        public KeyActionMapping(Keys key, InputAction action, bool shift = true, bool single = false)
        {
            this.key = key;
            this.action = action;
            this.shift = shift;
            this.single = single;
        }
    }
}
