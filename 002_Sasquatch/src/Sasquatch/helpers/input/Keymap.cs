/*
 * Maps each GamePadKeys value to one keyboard key. Add replaces any earlier binding with a
 * one-element list, and Get returns that element, throwing KeyNotFoundException for a value never
 * added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers.input
{
    class Keymap
    {
        private Dictionary<GamePadKeys, List<Keys>> bindings;
        public Keymap()
        {
            bindings = new Dictionary<GamePadKeys,List<Keys>>();
        }

        public void Add(GamePadKeys gk, Keys k)
        {
            List<Keys> l= new List<Keys>();
            l.Add(k);
            if (bindings.ContainsKey(gk))
            {
                bindings.Remove(gk);
                bindings.Add(gk, l);
            }
            else
            {
                bindings.Add(gk, l);
            }
            
        }

        public Keys Get(GamePadKeys gk)
        {
            return bindings[gk][0];
        }
    }
}
