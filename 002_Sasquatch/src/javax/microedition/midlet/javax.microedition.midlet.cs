/*
 * Minimal base with a protected constructor and empty, overridable start and pause hooks for
 * subclasses.
 */
using java.util;
using javax.microedition.lcdui;
using javax.microedition.lcdui.game;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace javax.microedition.midlet
{
	internal class MIDlet
	{
		protected MIDlet (){}
		protected virtual void startApp () {
		}
		protected virtual void pauseApp () {
		}
	}
}
