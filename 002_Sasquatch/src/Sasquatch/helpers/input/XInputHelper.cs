/*
 * Holds one GamePads instance for the whole program and passes each Update call, with its keyboard
 * state, on to it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Sasquatch.helpers.input {
    public static class XInputHelper {
        static GamePads gamePads = new GamePads();
        public static GamePads GamePads { get { return gamePads; } }


        public static void Update(Game game, KeyboardState keyState) {

            gamePads.Update(game, keyState);
        }


    }
}
