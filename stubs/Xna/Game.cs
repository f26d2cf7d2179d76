// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework): game loop, components, graphics device manager.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        /// <summary>
        /// The two real-time arguments are dropped; XNA 3.1's GameTime keeps them as TotalRealTime
        /// and ElapsedRealTime.
        /// </summary>
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalGameTime = totalGameTime; ElapsedGameTime = elapsedGameTime;
        }
        public TimeSpan TotalGameTime { get; private set; }
        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class GameWindow
    {
        public string Title { get; set; }
    }

    public class GameServiceContainer : IServiceProvider
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
        public void AddService(Type type, object provider) { services[type] = provider; }
        public object GetService(Type type) { object o; services.TryGetValue(type, out o); return o; }
    }

    public interface IGameComponent { void Initialize(); }

    public class GameComponentCollection : System.Collections.ObjectModel.Collection<IGameComponent>
    {
        internal Game Owner;
        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            Owner.ComponentAdded(item);
        }
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        public GameComponent(Game game) { Game = game; Enabled = true; }
        public Game Game { get; private set; }
        public bool Enabled { get; set; }
        public virtual void Initialize() { }
        public virtual void Update(GameTime gameTime) { }
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        bool initialized;
        public DrawableGameComponent(Game game) : base(game) { Visible = true; }
        public bool Visible { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }
        public override void Initialize()
        {
            if (initialized) return;
            initialized = true;
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        public virtual void Draw(GameTime gameTime) { }
        protected override void Dispose(bool disposing) { if (disposing && initialized) UnloadContent(); }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsManager = this;
            game.Services.AddService(typeof(GraphicsDeviceManager), this);
        }
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        public bool IsFullScreen { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        internal void CreateDevice()
        {
            if (GraphicsDevice == null) GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsManager;
        readonly List<IGameComponent> notYetInitialized = new List<IGameComponent>();
        bool initialized, initDone, exitRequested;
        readonly Stopwatch clock = new Stopwatch();
        TimeSpan totalGame, lastReal;

        public Game()
        {
            Components = new GameComponentCollection { Owner = this };
            Services = new GameServiceContainer();
            Content = new ContentManager(Services);
            Window = new GameWindow();
            IsFixedTimeStep = true;
            TargetElapsedTime = TimeSpan.FromTicks(166667);
        }

        public GameComponentCollection Components { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public ContentManager Content { get; set; }
        public GameWindow Window { get; private set; }
        public bool IsFixedTimeStep { get; set; }
        public TimeSpan TargetElapsedTime { get; set; }
        public GraphicsDevice GraphicsDevice { get { return graphicsManager == null ? null : graphicsManager.GraphicsDevice; } }

        /// <summary>Test hook: true once Exit() was called.</summary>
        public bool HasExited { get { return exitRequested; } }

        public void Exit() { exitRequested = true; }

        protected virtual void Initialize()
        {
            if (graphicsManager != null) graphicsManager.CreateDevice();
            while (notYetInitialized.Count > 0)
            {
                notYetInitialized[0].Initialize();
                notYetInitialized.RemoveAt(0);
            }
            LoadContent();
        }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Components update in insertion order, and Draw below draws them the same way; XNA
            // sorts them by UpdateOrder and DrawOrder.
            foreach (IGameComponent c in new List<IGameComponent>(Components))
            {
                GameComponent g = c as GameComponent;
                if (g != null && g.Enabled) g.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (IGameComponent c in new List<IGameComponent>(Components))
            {
                DrawableGameComponent d = c as DrawableGameComponent;
                if (d != null && d.Visible) d.Draw(gameTime);
            }
        }

        internal void ComponentAdded(IGameComponent item)
        {
            if (initDone) item.Initialize(); else notYetInitialized.Add(item);
        }

        protected virtual void OnExiting(object sender, EventArgs args) { }

        void EnsureInitialized()
        {
            if (initialized) return;
            initialized = true;
            if (graphicsManager != null) graphicsManager.CreateDevice();
            clock.Start();
            Initialize();
            initDone = true;
        }

        /// <summary>Test/driver hook: runs exactly one frame (Update then Draw); initializes first if needed.</summary>
        public void Tick()
        {
            EnsureInitialized();
            TimeSpan real = clock.Elapsed, elapsedReal = real - lastReal;
            lastReal = real;
            TimeSpan elapsed = IsFixedTimeStep ? TargetElapsedTime : elapsedReal;
            totalGame += elapsed;
            GameTime time = new GameTime(real, elapsedReal, totalGame, elapsed);
            Update(time);
            SpriteBatch.BeginFrame();
            Draw(time);
            SpriteBatch.EndFrame();
        }

        public void Run()
        {
            StdinPads.Start();
            EnsureInitialized();
            Stopwatch sw = Stopwatch.StartNew();
            TimeSpan next = TimeSpan.Zero;
            while (!exitRequested)
            {
                if (StdinPads.NextFrame()) { Exit(); break; }
                Tick();
                next += TargetElapsedTime;
                // Each pass runs exactly one Update and one Draw. When the loop falls more than
                // 250 ms behind, it resets the schedule instead of catching up. With a fixed time
                // step, XNA runs extra Updates to catch up and sets IsRunningSlowly.
                TimeSpan wait = next - sw.Elapsed;
                if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                else if (wait < -TimeSpan.FromMilliseconds(250)) next = sw.Elapsed;
            }
            OnExiting(this, EventArgs.Empty);
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            UnloadContent();
            foreach (IGameComponent c in new List<IGameComponent>(Components))
            {
                IDisposable d = c as IDisposable;
                if (d != null) d.Dispose();
            }
        }
    }
}
