// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices): one local profile signed in on pad One; the Guide answers at once.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedIn = new SignedInGamerCollection(new SignedInGamer("Player1", PlayerIndex.One));
        public string Gamertag { get; internal set; }
        public static SignedInGamerCollection SignedInGamers { get { return signedIn; } }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(string gamertag, PlayerIndex index) { Gamertag = gamertag; PlayerIndex = index; Privileges = new GamerPrivileges(); }
        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get { return false; } }
        public bool IsGuest { get { return false; } }
        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(params SignedInGamer[] gamers) : base(gamers) { }
        public SignedInGamer this[PlayerIndex index]
        {
            get { foreach (SignedInGamer g in this) if (g.PlayerIndex == index) return g; return null; }
        }
    }

    public static class Guide
    {
        /// <summary>Test hook (also XNA API): IsTrialMode returns this; true (unpaid) unless a test sets it false.</summary>
        public static bool SimulateTrialMode { get; set; } = true;
        public static bool IsTrialMode { get { return SimulateTrialMode; } }
        public static bool IsVisible { get { return false; } }
        public static void ShowMarketplace(PlayerIndex player) { }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            // The selector finishes at once, so the callback runs before Begin returns and End
            // always gives a new device; in XNA the callback comes later, after the player has
            // chosen.
            Task t = new Task(s => { }, state);
            t.RunSynchronously();
            if (callback != null) callback(t);
            return t;
        }
        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result) { return new StorageDevice(); }
        public static int? EndShowMessageBox(IAsyncResult result) { return null; }
    }
}
