// Stands in for the gamepads that these machines lack: an SDL virtual game controller, attached
// through the SDL that MonoGame itself runs on. Only the tests use it. MonoGame sees a pad when
// GameHarness runs the platform's SDL event loop, and gives pads PlayerIndex One, Two, Three...
// in the order in which they are attached.

using System;
using System.Runtime.InteropServices;

namespace ZenvoDor.Tests
{
    /// <summary>
    /// SDL's game controller buttons, by their numbers in SDL; only those the tests press.
    /// </summary>
    enum PadButton
    {
        A = 0,
        DPadDown = 12,
        DPadLeft = 13,
        DPadRight = 14,
    }

    /// <summary>
    /// One plugged-in pad. Dispose unplugs it.
    /// </summary>
    class VirtualPad : IDisposable
    {
        const string Sdl = "libSDL2-2.0.so.0";
        const int GameControllerType = 1;

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)]
        static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)]
        static extern void SDL_JoystickClose(IntPtr joystick);

        readonly GameHarness harness;
        readonly int index;
        readonly IntPtr joystick;

        /// <summary>
        /// Plugs in a pad with the six axes and fifteen buttons of a game controller, and steps
        /// a frame so that the game registers it.
        /// </summary>
        public VirtualPad(GameHarness harness)
        {
            this.harness = harness;
            index = SDL_JoystickAttachVirtual(GameControllerType, 6, 15, 0);
            if (index < 0)
                throw new InvalidOperationException("SDL did not attach a virtual pad");
            joystick = SDL_JoystickOpen(index);
            harness.Frames(1);
        }

        /// <summary>
        /// Holds the buttons down for the given frames, then lets go for a frame.
        /// </summary>
        public void Hold(int frames, params PadButton[] buttons)
        {
            foreach (PadButton button in buttons)
                SDL_JoystickSetVirtualButton(joystick, (int)button, 1);
            harness.Frames(frames);
            foreach (PadButton button in buttons)
                SDL_JoystickSetVirtualButton(joystick, (int)button, 0);
            harness.Frames(1);
        }

        public void Press(params PadButton[] buttons)
        {
            foreach (PadButton button in buttons)
                Hold(1, button);
        }

        /// <summary>
        /// Unplugs the pad. SDL detaches by device index, and the indices of later pads shift
        /// down, so pads are unplugged in the reverse order of plugging, as nested usings do.
        /// </summary>
        public void Dispose()
        {
            SDL_JoystickClose(joystick);
            SDL_JoystickDetachVirtual(index);
            harness.Frames(1);
        }
    }
}
