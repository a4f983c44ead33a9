using Quaratia.Linq;
using Quaratia.Linq.Collections;
using System;
using System.Linq;

namespace Quaratia.Constants
{
    /// <summary>
    /// Extension methods for <see cref="AxKeys" />.
    /// </summary>
    public static class AxKeysFunctions
    {
        #region Modifier Keys

        public static bool IsKeyPressed(this AxKeys keys, AxKeys key)
        {
            // True only when every bit of key is set in keys, so a combined mask such as
            // ControlShift needs all of its modifiers. Extra bits in keys do not matter, and an
            // empty key always matches.
            return (keys & key) == key;
        }

        /// <summary>
        /// Check if no modifier key is pressed.
        /// </summary>
        public static bool None(this AxKeys keys)
        {
            return keys == AxKeys.None;
        }

        /// <summary>
        /// Check if a shift is pressed. Shift may carry other pressed Modifier Keys.
        /// </summary>
        public static bool Shift(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.Shift);
        }

        /// <summary>
        /// Check if only a shift is pressed. A shift with other Modifier Keys won't count.
        /// </summary>
        public static bool ShiftOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.Shift;
        }

        /// <summary>
        /// Check if control is pressed. Control may carry other pressed Modifier Keys.
        /// </summary>
        public static bool Control(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.Control);
        }

        /// <summary>
        /// Check if only a control is pressed. A control with other Modifier Keys won't count.
        /// </summary>
        public static bool ControlOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.Control;
        }

        /// <summary>
        /// Check if an alt is pressed. Alt may carry other pressed Modifier Keys.
        /// </summary>
        public static bool Alt(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.Alt);
        }

        /// <summary>
        /// Check if only an alt is pressed. An alt with other Modifier Keys won't count.
        /// </summary>
        public static bool AltOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.Alt;
        }

        /// <summary>
        /// Check if a control and a shift are pressed. Control and Shift may carry other pressed Modifier Keys.
        /// </summary>
        public static bool ControlShift(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.ControlShift);
        }

        /// <summary>
        /// Check if ONLY a control and a shift are pressed. Control and Shift with other Modifier Keys won't count.
        /// </summary>
        public static bool ControlShiftOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.ControlShift;
        }

        /// <summary>
        /// Check if a control and an alt are pressed. Control and Alt may carry other pressed Modifier Keys.
        /// </summary>
        public static bool ControlAlt(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.ControlAlt);
        }

        /// <summary>
        /// Check if ONLY a control and an alt are pressed. Control and Alt with other Modifier Keys won't count.
        /// </summary>
        public static bool ControlAltOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.ControlAlt;
        }

        /// <summary>
        /// Check if a Shift and Alt are pressed. Shift and Alt may carry other pressed Modifier Keys.
        /// </summary>
        public static bool ShiftAlt(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.ShiftAlt);
        }

        /// <summary>
        /// Check if ONLY a Shift and Alt are pressed. Shift and Alt with other Modifier Keys won't count.
        /// </summary>
        public static bool ShiftAltOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.ShiftAlt;
        }

        /// <summary>
        /// Check if a Control, Shift and Alt are pressed. Control, Shift and Alt may carry other pressed Modifier Keys.
        /// </summary>
        public static bool ControlShiftAlt(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.ControlShiftAlt);
        }

        /// <summary>
        /// Check if ONLY a Control, Shift and Alt are pressed. Control, Shift and Alt with other Modifier Keys won't count.
        /// </summary>
        public static bool ControlShiftAltOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.ControlShiftAlt;
        }

        /// <summary>
        /// Check if left/right cmd/alt was pressed, and to differentiate it from <see cref="Control"/>.
        /// </summary>
        public static bool MacControl(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.MacControl);
        }

        /// <summary>
        /// Check if left/right cmd/alt was pressed, and to differentiate it from <see cref="ControlOnly"/>.
        /// </summary>
        public static bool MacControlOnly(this AxKeys keys)
        {
            return keys.Modifiers() == AxKeys.MacControl;
        }

        /// <summary>
        /// Check if control or cmd/alt were pressed.
        /// </summary>
        public static bool SpaceModifier(this AxKeys keys)
        {
            return keys.IsKeyPressed(AxKeys.SpaceModifier);
        }

        public static bool IsArrowKey(this AxKeys keys)
        {
            // Exact comparison, so an arrow key combined with any modifier returns false.
            return keys == AxKeys.Left || keys == AxKeys.Up || keys == AxKeys.Right || keys == AxKeys.Down;
        }

        public static bool IsBetween(this AxKeys keys, AxKeys lowerBound, AxKeys upperbound)
        {
            return lowerBound <= keys && keys <= upperbound;
        }
        #endregion

        /// <summary>
        /// Adding 40 to the enum value maps a top-row digit to its numpad key, so D0..D9 are
        /// expected to sit exactly 40 below NumPad0..NumPad9 in AxKeys. Only digit keys give a
        /// meaningful result; any other key yields whatever enum value lies 40 above.
        /// </summary>
        public static AxKeys GetNumpadEquivalent(this AxKeys digitKey)
        {
            return digitKey + 40;
        }

        /// <summary>
        /// Inverse of GetNumpadEquivalent, subtracting 40 from the enum value. Only
        /// NumPad0..NumPad9 give a meaningful result.
        /// </summary>
        public static AxKeys GetDigitKeyEquivalent(this AxKeys numPadKey)
        {
            return numPadKey - 40;
        }

        /// <summary>
        /// Get the keyCode part, without modifiers bit mask.
        /// </summary>
        public static AxKeys KeyCode(this AxKeys keys)
        {
            return keys & AxKeys.KeyCode;
        }

        /// <summary>
        /// Get the modifier bits only, with out the key code.
        /// </summary>
        public static AxKeys Modifiers(this AxKeys keys)
        {
            return keys & AxKeys.Modifiers;
        }
        
        /// <summary>
        /// Check if an instance of AxKeys represents modifier keys only, without a key code.
        /// </summary>
        public static bool IsModifier(this AxKeys keys)
        {
            // True only when the value carries modifier bits and no key code. None returns false
            // because it has neither.
            return (keys & AxKeys.KeyCode) == AxKeys.None && (keys & AxKeys.Modifiers) != AxKeys.None;
        }
        
        /// <summary>
        /// Return a copy of <see cref="AxKeys"/> with updated modifier's bit value.
        /// </summary>
        public static AxKeys SetModifier(this AxKeys keys, AxKeys modifier, bool value = true)
        {
            // Setting ORs the bits in and clearing masks them out. Either way, other bits are
            // kept.
            if (value) return keys | modifier;

            return keys & ~modifier;
        }

        /// <summary>
        /// Return whether this key code represents a modifier key.
        /// </summary>
        public static bool OnlyModifiers(this AxKeys keys)
        {
            // Only the key-code part is checked, so modifier flags are ignored. A value with no
            // key code counts as modifiers only.
            var keyCode = keys.KeyCode();
            switch (keyCode)
            {
                case AxKeys.None:
                case AxKeys.LeftCtrl:
                case AxKeys.RightCtrl:
                case AxKeys.LeftAlt:
                case AxKeys.RightAlt:
                case AxKeys.System:
                case AxKeys.LeftShift:
                case AxKeys.RightShift:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Get a human-friendly description of the key combination.
        /// </summary>
        public static string Name(this AxKeys keys)
        {
            // Formats the modifier flags and the key name as "Modifiers - KeyName". A key code
            // with no named enum member gives an empty name.
            return $"{keys.Modifiers()} - {Enum.GetName(typeof(AxKeys), keys.KeyCode())}";
        }
        #region Static Key Values

        /// <summary>
        /// Two-way map between AxKeys values and Windows virtual-key codes, used for lookup in both
        /// directions. Each key and each code must appear at most once for the reverse lookup to
        /// stay unambiguous. Shift is stored as a modifier flag, while LeftShift and RightShift
        /// have their own codes.
        /// </summary>
        private static readonly TwoWayDictionary<AxKeys, int> KEY_TO_VIRTUAL_KEY = new TwoWayDictionary<AxKeys, int> { { AxKeys.Cancel, 3 }, { AxKeys.Back, 8 }, { AxKeys.Tab, 9 }, { AxKeys.Clear, 12 }, { AxKeys.Enter, 13 }, { AxKeys.Shift, 16 }, { AxKeys.Pause, 19 }, { AxKeys.Capital, 20 }, { AxKeys.HangulMode, 21 }, { AxKeys.JunjaMode, 23 }, { AxKeys.FinalMode, 24 }, { AxKeys.HanjaMode, 25 }, { AxKeys.Escape, 27 }, { AxKeys.ImeConvert, 28 }, { AxKeys.ImeNonConvert, 29 }, { AxKeys.ImeAccept, 30 }, { AxKeys.ImeModeChange, 31 }, { AxKeys.Space, 32 }, { AxKeys.PageUp, 33 }, { AxKeys.Next, 34 }, { AxKeys.End, 35 }, { AxKeys.Home, 36 }, { AxKeys.Left, 37 }, { AxKeys.Up, 38 }, { AxKeys.Right, 39 }, { AxKeys.Down, 40 }, { AxKeys.Select, 41 }, { AxKeys.Print, 42 }, { AxKeys.Execute, 43 }, { AxKeys.PrintScreen, 44 }, { AxKeys.Insert, 45 }, { AxKeys.Delete, 46 }, { AxKeys.Help, 47 }, { AxKeys.D0, 48 }, { AxKeys.D1, 49 }, { AxKeys.D2, 50 }, { AxKeys.D3, 51 }, { AxKeys.D4, 52 }, { AxKeys.D5, 53 }, { AxKeys.D6, 54 }, { AxKeys.D7, 55 }, { AxKeys.D8, 56 }, { AxKeys.D9, 57 }, { AxKeys.A, 65 }, { AxKeys.B, 66 }, { AxKeys.C, 67 }, { AxKeys.D, 68 }, { AxKeys.E, 69 }, { AxKeys.F, 70 }, { AxKeys.G, 71 }, { AxKeys.H, 72 }, { AxKeys.I, 73 }, { AxKeys.J, 74 }, { AxKeys.K, 75 }, { AxKeys.L, 76 }, { AxKeys.M, 77 }, { AxKeys.N, 78 }, { AxKeys.O, 79 }, { AxKeys.P, 80 }, { AxKeys.Q, 81 }, { AxKeys.R, 82 }, { AxKeys.S, 83 }, { AxKeys.T, 84 }, { AxKeys.U, 85 }, { AxKeys.V, 86 }, { AxKeys.W, 87 }, { AxKeys.X, 88 }, { AxKeys.Y, 89 }, { AxKeys.Z, 90 }, { AxKeys.LWin, 91 }, { AxKeys.RWin, 92 }, { AxKeys.Apps, 93 }, { AxKeys.Sleep, 95 }, { AxKeys.NumPad0, 96 }, { AxKeys.NumPad1, 97 }, { AxKeys.NumPad2, 98 }, { AxKeys.NumPad3, 99 }, { AxKeys.NumPad4, 100 }, { AxKeys.NumPad5, 101 }, { AxKeys.NumPad6, 102 }, { AxKeys.NumPad7, 103 }, { AxKeys.NumPad8, 104 }, { AxKeys.NumPad9, 105 }, { AxKeys.Multiply, 106 }, { AxKeys.Add, 107 }, { AxKeys.Separator, 108 }, { AxKeys.Subtract, 109 }, { AxKeys.Decimal, 110 }, { AxKeys.Divide, 111 }, { AxKeys.F1, 112 }, { AxKeys.F2, 113 }, { AxKeys.F3, 114 }, { AxKeys.F4, 115 }, { AxKeys.F5, 116 }, { AxKeys.F6, 117 }, { AxKeys.F7, 118 }, { AxKeys.F8, 119 }, { AxKeys.F9, 120 }, { AxKeys.F10, 121 }, { AxKeys.F11, 122 }, { AxKeys.F12, 123 }, { AxKeys.F13, 124 }, { AxKeys.F14, 125 }, { AxKeys.F15, 126 }, { AxKeys.F16, 127 }, { AxKeys.F17, 128 }, { AxKeys.F18, 129 }, { AxKeys.F19, 130 }, { AxKeys.F20, 131 }, { AxKeys.F21, 132 }, { AxKeys.F22, 133 }, { AxKeys.F23, 134 }, { AxKeys.F24, 135 }, { AxKeys.NumLock, 144 }, { AxKeys.Scroll, 145 }, { AxKeys.LeftShift, 160 }, { AxKeys.RightShift, 161 }, { AxKeys.LeftCtrl, 162 }, { AxKeys.RightCtrl, 163 }, { AxKeys.LeftAlt, 164 }, { AxKeys.RightAlt, 165 }, { AxKeys.BrowserBack, 166 }, { AxKeys.BrowserForward, 167 }, { AxKeys.BrowserRefresh, 168 }, { AxKeys.BrowserStop, 169 }, { AxKeys.BrowserSearch, 170 }, { AxKeys.BrowserFavorites, 171 }, { AxKeys.BrowserHome, 172 }, { AxKeys.VolumeMute, 173 }, { AxKeys.VolumeDown, 174 }, { AxKeys.VolumeUp, 175 }, { AxKeys.MediaNextTrack, 176 }, { AxKeys.MediaPreviousTrack, 177 }, { AxKeys.MediaStop, 178 }, { AxKeys.MediaPlayPause, 179 }, { AxKeys.LaunchMail, 180 }, { AxKeys.SelectMedia, 181 }, { AxKeys.LaunchApplication1, 182 }, { AxKeys.LaunchApplication2, 183 }, { AxKeys.Oem1, 186 }, { AxKeys.OemPlus, 187 }, { AxKeys.OemComma, 188 }, { AxKeys.OemMinus, 189 }, { AxKeys.OemPeriod, 190 }, { AxKeys.Oem2, 191 }, { AxKeys.Oem3, 192 }, { AxKeys.AbntC1, 193 }, { AxKeys.AbntC2, 194 }, { AxKeys.Oem4, 219 }, { AxKeys.Oem5, 220 }, { AxKeys.Oem6, 221 }, { AxKeys.Oem7, 222 }, { AxKeys.Oem8, 223 }, { AxKeys.Oem102, 226 }, { AxKeys.ImeProcessed, 229 }, { AxKeys.DbeAlphanumeric, 240 }, { AxKeys.DbeKatakana, 241 }, { AxKeys.DbeHiragana, 242 }, { AxKeys.DbeSbcsChar, 243 }, { AxKeys.DbeDbcsChar, 244 }, { AxKeys.DbeRoman, 245 }, { AxKeys.Attn, 246 }, { AxKeys.CrSel, 247 }, { AxKeys.DbeEnterImeConfigureMode, 248 }, { AxKeys.DbeFlushString, 249 }, { AxKeys.DbeCodeInput, 250 }, { AxKeys.DbeNoCodeInput, 251 }, { AxKeys.DbeDetermineString, 252 }, { AxKeys.DbeEnterDialogConversionMode, 253 }, { AxKeys.OemClear, 254 }, { AxKeys.DeadCharProcessed, 0 } };

        public static int VirtualKey(this AxKeys key)
        {
            // A pure modifier combination is looked up as it stands, so Shift alone finds the
            // table entry for Shift. Any other value is stripped to its key code first, so Shift
            // plus A looks up A only.
            var matchingKeyCode = key.IsModifier() ? key : key.KeyCode();
            // Keys with no entry return 0, which is also the value stored for DeadCharProcessed,
            // so a 0 result cannot tell those two cases apart.
            return KEY_TO_VIRTUAL_KEY.ValueOrDefault(matchingKeyCode, 0);
        }

        /// <summary>
        /// Reverse lookup through the same table. What happens for a code with no entry depends on
        /// GetKeyFromValue.
        /// </summary>
        public static AxKeys FromVirtualKey(int virtualKey)
        {
            return KEY_TO_VIRTUAL_KEY.GetKeyFromValue(virtualKey);
        }

        #endregion Static Key Values
    }
}
