// Stand-in for the gamepads: two SDL virtual game controllers (pads One and Two) attached to the
// SDL that MonoGame loaded, so GamePad.GetState reads them as real pads. Each frame pad One also
// takes the keyboard: Enter Start, Escape Back, A/B/X/Y the face buttons, Q and E the shoulders,
// the arrow keys the left stick, I/K/J/L the D-pad. Tests hold buttons and the left stick of
// either pad through Hold, Release and SetLeftStick; what a test holds and what the keyboard
// holds both count.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace norviNix.Stubs
{
    public sealed unsafe class VirtualGamePads : GameComponent
    {
        // SDL_GameControllerButton order.
        static readonly Buttons[] ButtonOrder =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static readonly Dictionary<Keys, Buttons> KeyMap = new Dictionary<Keys, Buttons>
        {
            { Keys.Enter, Buttons.Start }, { Keys.Escape, Buttons.Back },
            { Keys.A, Buttons.A }, { Keys.B, Buttons.B }, { Keys.X, Buttons.X }, { Keys.Y, Buttons.Y },
            { Keys.Q, Buttons.LeftShoulder }, { Keys.E, Buttons.RightShoulder },
            { Keys.I, Buttons.DPadUp }, { Keys.K, Buttons.DPadDown },
            { Keys.J, Buttons.DPadLeft }, { Keys.L, Buttons.DPadRight }
        };

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version, type, naxes, nbuttons, nhats, vendor_id, product_id, padding;
            public uint button_mask, axis_mask;
            public IntPtr name, userdata, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLED, SendEffect;
        }

        static readonly Buttons[] held = new Buttons[2];
        static readonly Vector2[] leftStick = new Vector2[2];

        readonly IntPtr[] joysticks = new IntPtr[2];
        readonly delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> setButton;
        readonly delegate* unmanaged[Cdecl]<IntPtr, int, short, int> setAxis;

        public VirtualGamePads(Game game) : base(game)
        {
            IntPtr sdl = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            var attach = (delegate* unmanaged[Cdecl]<VirtualJoystickDesc*, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickAttachVirtualEx");
            var open = (delegate* unmanaged[Cdecl]<int, IntPtr>)NativeLibrary.GetExport(sdl, "SDL_JoystickOpen");
            setButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualButton");
            setAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)NativeLibrary.GetExport(sdl, "SDL_JoystickSetVirtualAxis");
            for (int pad = 0; pad < 2; pad++)
            {
                VirtualJoystickDesc desc = new VirtualJoystickDesc
                {
                    version = 1, type = 1, naxes = 6, nbuttons = 15,
                    button_mask = 0x7fff, axis_mask = 0x3f,
                    name = Marshal.StringToHGlobalAnsi("Virtual pad " + (pad + 1))
                };
                joysticks[pad] = open(attach(&desc));
            }
        }

        /// <summary>Holds buttons of a pad until Release.</summary>
        public static void Hold(PlayerIndex pad, Buttons buttons)
        {
            held[(int)pad] |= buttons;
        }

        public static void Release(PlayerIndex pad, Buttons buttons)
        {
            held[(int)pad] &= ~buttons;
        }

        /// <summary>Sets the left stick of a pad, each axis from -1 to 1, up positive.</summary>
        public static void SetLeftStick(PlayerIndex pad, Vector2 stick)
        {
            leftStick[(int)pad] = stick;
        }

        /// <summary>Lets go of every button and stick.</summary>
        public static void ReleaseAll()
        {
            Array.Clear(held);
            Array.Clear(leftStick);
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState keys = Keyboard.GetState();
            for (int pad = 0; pad < 2; pad++)
            {
                Buttons buttons = held[pad];
                Vector2 stick = leftStick[pad];
                if (pad == 0)
                {
                    foreach (KeyValuePair<Keys, Buttons> key in KeyMap)
                    {
                        if (keys.IsKeyDown(key.Key))
                        {
                            buttons |= key.Value;
                        }
                    }
                    stick.X += (keys.IsKeyDown(Keys.Right) ? 1 : 0) - (keys.IsKeyDown(Keys.Left) ? 1 : 0);
                    stick.Y += (keys.IsKeyDown(Keys.Up) ? 1 : 0) - (keys.IsKeyDown(Keys.Down) ? 1 : 0);
                }
                for (int i = 0; i < ButtonOrder.Length; i++)
                {
                    setButton(joysticks[pad], i, (byte)((buttons & ButtonOrder[i]) != 0 ? 1 : 0));
                }
                setAxis(joysticks[pad], 0, (short)(MathHelper.Clamp(stick.X, -1, 1) * short.MaxValue));
                setAxis(joysticks[pad], 1, (short)(MathHelper.Clamp(-stick.Y, -1, 1) * short.MaxValue));
            }
            base.Update(gameTime);
        }
    }
}
