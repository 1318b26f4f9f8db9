// Stand-in for Unity's device helpers: Handheld (movie playback, vibration), the on-screen keyboard
// (TouchScreenKeyboard) and the UnityEngine.SocialPlatforms namespace. It is a stand-in: a movie is only
// recorded; the keyboard opens as an object the host types into and closes (TouchScreenKeyboard.Current).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMovieControlMode
    {
        Full = 0,
        Minimal = 1,
        CancelOnInput = 2,
        Hidden = 3,
    }

    public enum FullScreenMovieScalingMode
    {
        None = 0,
        AspectFit = 1,
        AspectFill = 2,
        Fill = 3,
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7,
        NintendoNetworkAccount = 8,
        Social = 9,
        Search = 10,
        DecimalPad = 11,
    }

    public static class Handheld
    {
        /// <summary>Movies asked for with PlayFullScreenMovie, in order (host-readable).</summary>
        public static List<string> PlayedMovies { get; } = new List<string>();

        public static int VibrationCount { get; private set; }

        /// <summary>Records the movie and returns at once, as if the user skipped it.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            PlayedMovies.Add(path);
            return true;
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static void Vibrate()
        {
            VibrationCount++;
        }

        internal static void Hook()
        {
            EngineHost.Resetting += ResetState;
        }

        /// <summary>Host: forget the recorded movies and vibrations (EngineHost.Reset does this too).</summary>
        public static void ResetState()
        {
            PlayedMovies.Clear();
            VibrationCount = 0;
        }
    }

    /// <summary>
    /// The on-screen keyboard. Open makes one that is active and visible; the host types by setting text and
    /// ends it with Submit() or Cancel() (or by setting active to false, like the code does).
    /// </summary>
    public class TouchScreenKeyboard
    {
        public enum Status
        {
            Visible = 0,
            Done = 1,
            Canceled = 2,
            LostFocus = 3,
        }

        private bool _active;

        private TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool secure, bool multiline)
        {
            this.text = text ?? string.Empty;
            type = keyboardType;
            this.secure = secure;
            this.multiline = multiline;
            _active = true;
            status = Status.Visible;
        }

        /// <summary>True on the phone the stand-in plays; the host may set it.</summary>
        public static bool isSupported { get; set; } = true;

        /// <summary>Whether a keyboard is shown (the current one is active).</summary>
        public static bool visible { get { return Current != null && Current.active; } }

        /// <summary>Host: the keyboard opened last, or null.</summary>
        public static TouchScreenKeyboard Current { get; private set; }

        public static bool hideInput { get; set; }

        public string text { get; set; }
        public TouchScreenKeyboardType type { get; private set; }
        public bool secure { get; private set; }
        public bool multiline { get; private set; }
        public Status status { get; private set; }
        public bool done { get { return status == Status.Done; } }
        public bool wasCanceled { get { return status == Status.Canceled; } }
        public int characterLimit { get; set; }

        /// <summary>Whether the keyboard is open; setting false closes it (status LostFocus unless it ended already).</summary>
        public bool active
        {
            get { return _active; }
            set
            {
                if (value)
                {
                    _active = true;
                    status = Status.Visible;
                    Current = this;
                }
                else if (_active)
                {
                    _active = false;
                    if (status == Status.Visible)
                    {
                        status = Status.LostFocus;
                    }
                }
            }
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default,
            bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false,
            string textPlaceholder = "", int characterLimit = 0)
        {
            if (Current != null && Current._active)
            {
                Current._active = false;
                Current.status = Status.LostFocus;
            }
            Current = new TouchScreenKeyboard(text, keyboardType, secure, multiline) { characterLimit = characterLimit };
            return Current;
        }

        /// <summary>Host: the user taps Done.</summary>
        public void Submit()
        {
            if (_active)
            {
                status = Status.Done;
                _active = false;
            }
        }

        /// <summary>Host: the user dismisses the keyboard.</summary>
        public void Cancel()
        {
            if (_active)
            {
                status = Status.Canceled;
                _active = false;
            }
        }

        internal static void Hook()
        {
            EngineHost.Resetting += ResetState;
        }

        /// <summary>Host: no keyboard open, supported again (EngineHost.Reset does this too).</summary>
        public static void ResetState()
        {
            Current = null;
            isSupported = true;
            hideInput = false;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>Holds the namespace that WindCustomGroupGameObject imports; the code uses nothing from it.</summary>
    internal static class SocialPlatformsNamespace
    {
    }
}
