using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenvoDor.Tests
{
    /// <summary>
    /// Runs each test in the real game on one thread: MonoGame takes the thread that made the
    /// game as the only one allowed to touch graphics. The game is made once, as its sound
    /// system starts only once a process, and each test begins at the start screen.
    /// </summary>
    static class GameThread
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static GameHarness harness;

        static GameThread()
        {
            Thread thread = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action<GameHarness> test)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try
                    {
                        if (harness == null)
                            harness = new GameHarness();
                        harness.Restart();
                        test(harness);
                    }
                    catch (Exception e)
                    {
                        error = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }
    }

    /// <summary>
    /// The started game. Frames step the screen manager with the fixed 60 Hz time the game
    /// runs at; keys are held in the list that MonoGame's keyboard reads, and each frame first
    /// runs the platform's SDL event loop, where MonoGame finds pads and reads their buttons.
    /// </summary>
    class GameHarness
    {
        public readonly global::ZenvoDor.ZenvoDor Game;
        public readonly ScreenManager Screens;
        readonly List<Keys> keys;
        readonly object platform;
        readonly MethodInfo sdlRunLoop;
        TimeSpan total;
        int frame;

        public GameHarness()
        {
            Game = new global::ZenvoDor.ZenvoDor();
            Screens = Game.Components.OfType<ScreenManager>().Single();
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            sdlRunLoop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            // The first frame makes the device and loads the content.
            Game.RunOneFrame();
        }

        /// <summary>
        /// Back to the game as it starts: trial, the default settings, the start screen and no
        /// pad ever seen.
        /// </summary>
        public void Restart()
        {
            Guide.SimulateTrialMode = true;
            keys.Clear();
            Array.Clear(Field<InputState>(Screens, "input").GamePadWasConnected);
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
            Screens.SetSettings(new BeerPongSettings());
            Screens.AddScreen(new BackgroundScreen(), null);
            Screens.AddScreen(new StartScreen(), null);
            Frames(1);
        }
        public void Frames(int count)
        {
            TimeSpan step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
            for (int i = 0; i < count; i++)
            {
                total += step;
                GameTime time = new GameTime(total, step);
                sdlRunLoop.Invoke(platform, null);
                Screens.Update(time);
                // Every eighth frame is drawn, as drawing takes longest under software GL.
                if (++frame % 8 == 0)
                    Screens.Draw(time);
            }
        }

        public void Hold(int frames, params Keys[] pressed)
        {
            keys.AddRange(pressed);
            Frames(frames);
            keys.RemoveAll(pressed.Contains);
            Frames(1);
        }

        public void Press(params Keys[] pressed)
        {
            foreach (Keys key in pressed)
                Hold(1, key);
        }

        /// <summary>
        /// Steps until the condition holds, failing after the given number of frames.
        /// </summary>
        public void Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Frames(1);
            Assert.True(condition(), "the game did not get there in " + maxFrames + " frames");
        }

        public GameScreen Top
        {
            get { return Screens.GetScreens().Last(); }
        }

        public T Find<T>() where T : GameScreen
        {
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// Reads a private field, declared by the object's class or a base class.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
        }
    }
}
