// This file is a stand-in for a physical gamepad (an Xbox-style controller) on machines that have none.
// Loaded into the game with DOTNET_STARTUP_HOOKS, it attaches SDL2 virtual joysticks to the SDL library the
// game has already loaded, and sets their buttons, sticks and triggers from text commands, one per line.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Gives an unmodified MonoGame DesktopGL game up to four Xbox-style pads through SDL2 virtual joysticks.
/// </summary>
/// <remarks>
/// Settings: VIRTUALPAD_PADS is how many pads are connected at start (default 1); VIRTUALPAD_COMMANDS is
/// the path of a FIFO or plain file of commands. Commands, one per line, case-insensitive:
/// <c>connect N</c>, <c>disconnect N</c>, <c>pad N CONTROL=VALUE ...</c> and <c>wait MS</c>.
/// Buttons (0 or 1): A B X Y Back Start LS RS LB RB Up Down Left Right.
/// Sticks (-1..1, +Y is up): LX LY RX RY. Triggers (0..1): LT RT.
/// </remarks>
public unsafe class StartupHook
{
    #region Constants and tables

    const int RTLD_LAZY = 0x1;
    const int RTLD_NOLOAD = 0x4;
    const uint SDL_INIT_GAMECONTROLLER = 0x2000;
    const int SDL_JOYSTICK_TYPE_GAMECONTROLLER = 1;
    const int AxisCount = 6;
    const int ButtonCount = 15;
    const int MaxPads = 4;

    /// <summary>The virtual button numbers, which SDL maps in SDL_GameControllerButton order.</summary>
    static readonly Dictionary<string, int> ButtonNumbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
    {
        { "A", 0 }, { "B", 1 }, { "X", 2 }, { "Y", 3 }, { "Back", 4 }, { "Start", 6 },
        { "LS", 7 }, { "RS", 8 }, { "LB", 9 }, { "RB", 10 },
        { "Up", 11 }, { "Down", 12 }, { "Left", 13 }, { "Right", 14 },
    };

    /// <summary>The virtual axis numbers, which SDL maps in SDL_GameControllerAxis order.</summary>
    static readonly Dictionary<string, int> AxisNumbers = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
    {
        { "LX", 0 }, { "LY", 1 }, { "RX", 2 }, { "RY", 3 }, { "LT", 4 }, { "RT", 5 },
    };

    /// <summary>One control of a <c>pad</c> command, checked and converted to SDL's units.</summary>
    struct Setting
    {
        public bool IsAxis;
        public int Number;
        public short Value;
    }

    #endregion

    #region State

    /// <summary>Guards the pad table and the binding; held around every command but never while sleeping.</summary>
    static readonly object Sync = new object();

    /// <summary>The SDL_Joystick handle of pads 1..4 (index 0 unused), or zero when not connected.</summary>
    static readonly IntPtr[] Handles = new IntPtr[MaxPads + 1];

    /// <summary>The SDL instance id of pads 1..4, valid while the handle is not zero.</summary>
    static readonly int[] InstanceIds = new int[MaxPads + 1];

    #endregion

    #region SDL binding

    [DllImport("libc.so.6")] static extern IntPtr dlopen(string file, int mode);
    [DllImport("libc.so.6")] static extern IntPtr dlsym(IntPtr handle, string name);

    static delegate* unmanaged[Cdecl]<uint, uint> SDL_WasInit;
    static delegate* unmanaged[Cdecl]<IntPtr> SDL_GetError;
    static delegate* unmanaged[Cdecl]<void> SDL_LockJoysticks;
    static delegate* unmanaged[Cdecl]<void> SDL_UnlockJoysticks;
    static delegate* unmanaged[Cdecl]<int> SDL_NumJoysticks;
    static delegate* unmanaged[Cdecl]<int, int> SDL_JoystickGetDeviceInstanceID;
    static delegate* unmanaged[Cdecl]<int, int, int, int, int> SDL_JoystickAttachVirtual;
    static delegate* unmanaged[Cdecl]<int, int> SDL_JoystickDetachVirtual;
    static delegate* unmanaged[Cdecl]<int, IntPtr> SDL_JoystickOpen;
    static delegate* unmanaged[Cdecl]<IntPtr, void> SDL_JoystickClose;
    static delegate* unmanaged[Cdecl]<IntPtr, int> SDL_JoystickInstanceID;
    static delegate* unmanaged[Cdecl]<IntPtr, int, short, int> SDL_JoystickSetVirtualAxis;
    static delegate* unmanaged[Cdecl]<IntPtr, int, byte, int> SDL_JoystickSetVirtualButton;
    static delegate* unmanaged[Cdecl]<int, IntPtr> SDL_GameControllerFromInstanceID;

    /// <summary>Finds one SDL function, or throws if this SDL lacks it (virtual joysticks need 2.0.14).</summary>
    static IntPtr Symbol(IntPtr library, string name)
    {
        IntPtr address = dlsym(library, name);
        if (address == IntPtr.Zero)
            throw new EntryPointNotFoundException("SDL2 lacks " + name);
        return address;
    }

    /// <summary>
    /// Binds to the SDL2 library the game has already loaded. Returns false while it is not loaded.
    /// Call with <see cref="Sync"/> held.
    /// </summary>
    static bool Bind()
    {
        if (SDL_WasInit != null)
            return true;
        IntPtr library = dlopen("libSDL2-2.0.so.0", RTLD_LAZY | RTLD_NOLOAD);
        if (library == IntPtr.Zero)
            return false;
        SDL_GetError = (delegate* unmanaged[Cdecl]<IntPtr>)Symbol(library, "SDL_GetError");
        SDL_LockJoysticks = (delegate* unmanaged[Cdecl]<void>)Symbol(library, "SDL_LockJoysticks");
        SDL_UnlockJoysticks = (delegate* unmanaged[Cdecl]<void>)Symbol(library, "SDL_UnlockJoysticks");
        SDL_NumJoysticks = (delegate* unmanaged[Cdecl]<int>)Symbol(library, "SDL_NumJoysticks");
        SDL_JoystickGetDeviceInstanceID = (delegate* unmanaged[Cdecl]<int, int>)Symbol(library, "SDL_JoystickGetDeviceInstanceID");
        SDL_JoystickAttachVirtual = (delegate* unmanaged[Cdecl]<int, int, int, int, int>)Symbol(library, "SDL_JoystickAttachVirtual");
        SDL_JoystickDetachVirtual = (delegate* unmanaged[Cdecl]<int, int>)Symbol(library, "SDL_JoystickDetachVirtual");
        SDL_JoystickOpen = (delegate* unmanaged[Cdecl]<int, IntPtr>)Symbol(library, "SDL_JoystickOpen");
        SDL_JoystickClose = (delegate* unmanaged[Cdecl]<IntPtr, void>)Symbol(library, "SDL_JoystickClose");
        SDL_JoystickInstanceID = (delegate* unmanaged[Cdecl]<IntPtr, int>)Symbol(library, "SDL_JoystickInstanceID");
        SDL_JoystickSetVirtualAxis = (delegate* unmanaged[Cdecl]<IntPtr, int, short, int>)Symbol(library, "SDL_JoystickSetVirtualAxis");
        SDL_JoystickSetVirtualButton = (delegate* unmanaged[Cdecl]<IntPtr, int, byte, int>)Symbol(library, "SDL_JoystickSetVirtualButton");
        SDL_GameControllerFromInstanceID = (delegate* unmanaged[Cdecl]<int, IntPtr>)Symbol(library, "SDL_GameControllerFromInstanceID");
        // Set last: a non-null SDL_WasInit means every function is bound.
        SDL_WasInit = (delegate* unmanaged[Cdecl]<uint, uint>)Symbol(library, "SDL_WasInit");
        return true;
    }

    /// <summary>True when SDL is bound and its game controller subsystem is running. Call with Sync held.</summary>
    static bool SdlReady()
    {
        return Bind() && SDL_WasInit(SDL_INIT_GAMECONTROLLER) != 0;
    }

    static string LastError()
    {
        return Marshal.PtrToStringUTF8(SDL_GetError());
    }

    #endregion

    #region Startup hook

    /// <summary>
    /// Called by the .NET runtime before the game's Main (DOTNET_STARTUP_HOOKS). Starts the background
    /// thread that connects the pads and reads the commands, and returns at once.
    /// </summary>
    public static void Initialize()
    {
        Thread thread = new Thread(Run);
        thread.IsBackground = true;
        thread.Name = "VirtualPad";
        thread.Start();
    }

    /// <summary>Waits for the game's SDL, connects the starting pads, then runs the command file.</summary>
    static void Run()
    {
        try
        {
            WaitForSdl();

            int padCount = 1;
            string pads = Environment.GetEnvironmentVariable("VIRTUALPAD_PADS");
            if (!string.IsNullOrWhiteSpace(pads) &&
                (!int.TryParse(pads.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out padCount) || padCount > MaxPads))
            {
                Report("VIRTUALPAD_PADS must be 0 to " + MaxPads, pads);
                padCount = 1;
            }
            for (int pad = 1; pad <= padCount; pad++)
                Command("connect " + pad, true);

            string path = Environment.GetEnvironmentVariable("VIRTUALPAD_COMMANDS");
            if (!string.IsNullOrEmpty(path))
                ReadCommands(path);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("virtualpad: stopped: " + e.Message);
        }
    }

    /// <summary>Polls until the game has loaded SDL2 and started its game controller subsystem.</summary>
    static void WaitForSdl()
    {
        while (true)
        {
            lock (Sync)
            {
                if (SdlReady())
                    return;
            }
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Runs the commands in a FIFO or plain file. A FIFO is opened again each time its writer closes it;
    /// a plain file is read to its end once.
    /// </summary>
    static void ReadCommands(string path)
    {
        while (true)
        {
            bool isPlainFile;
            // Opening a FIFO waits here until a writer opens it.
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (StreamReader reader = new StreamReader(stream))
            {
                isPlainFile = stream.CanSeek;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    WaitForSdl();
                    Command(line, true);
                }
            }
            if (isPlainFile)
                return;
        }
    }

    #endregion

    #region Commands

    /// <summary>
    /// Runs one command line at once, for tests that drive the game from its own Update. SDL must already
    /// be initialised. A <c>wait</c> line sleeps. Returns false, and reports on stderr, for a bad line.
    /// </summary>
    public static bool Execute(string line)
    {
        return Command(line, false);
    }

    /// <summary>
    /// Runs one command line. From the hook thread (<paramref name="waitForGame"/>), a connect or
    /// disconnect also waits until the game has seen it.
    /// </summary>
    static bool Command(string line, bool waitForGame)
    {
        string[] words = (line ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return true;

        string keyword = words[0].ToLowerInvariant();
        if (keyword == "wait")
        {
            int milliseconds;
            if (words.Length != 2 || !int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out milliseconds))
                return Report("bad wait time", line);
            Thread.Sleep(milliseconds);
            return true;
        }
        if (keyword != "connect" && keyword != "disconnect" && keyword != "pad")
            return Report("unknown keyword", line);

        int pad;
        if (words.Length < 2 || !int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out pad) || pad < 1 || pad > MaxPads)
            return Report("bad pad number", line);
        if (keyword != "pad" && words.Length != 2)
            return Report("unexpected text after the pad number", line);
        if (keyword == "pad" && words.Length == 2)
            return Report("no controls given", line);

        // Check every control before touching SDL, so that a bad line changes nothing.
        List<Setting> settings = new List<Setting>();
        for (int i = 2; i < words.Length; i++)
        {
            string reason = ParseSetting(words[i], settings);
            if (reason != null)
                return Report(reason, line);
        }

        string error;
        int instanceId;
        lock (Sync)
        {
            if (!SdlReady())
                return Report("SDL is not initialised", line);
            // Held for the whole command, so one line lands whole in one frame of the game.
            SDL_LockJoysticks();
            try
            {
                error = Apply(keyword, pad, settings);
            }
            finally
            {
                SDL_UnlockJoysticks();
            }
            instanceId = InstanceIds[pad];
        }
        if (error != null)
            return Report(error, line);
        if (waitForGame && keyword != "pad")
            WaitForGame(instanceId, keyword == "connect", line);
        return true;
    }

    /// <summary>
    /// Waits, up to 10 seconds, until the game's SDL event loop has opened (or closed) its game controller
    /// for a joystick that was just connected (or disconnected). Until then the game does not see the
    /// pad, and SDL's device indexes could shift under events the game has not handled yet.
    /// </summary>
    static void WaitForGame(int instanceId, bool connected, string line)
    {
        for (int waited = 0; waited < 10000; waited += 20)
        {
            lock (Sync)
            {
                if (!SdlReady() || (SDL_GameControllerFromInstanceID(instanceId) != IntPtr.Zero) == connected)
                    return;
            }
            Thread.Sleep(20);
        }
        Report("the game has not seen this within 10 s", line);
    }

    /// <summary>Checks one CONTROL=VALUE word and adds it, in SDL's units, to the list. Returns why it is bad, or null.</summary>
    static string ParseSetting(string word, List<Setting> settings)
    {
        int equals = word.IndexOf('=');
        if (equals <= 0)
            return "expected CONTROL=VALUE";
        string name = word.Substring(0, equals);
        double value;
        if (!double.TryParse(word.Substring(equals + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value) || double.IsNaN(value))
            return "bad value";

        Setting setting = new Setting();
        if (ButtonNumbers.TryGetValue(name, out setting.Number))
        {
            if (value != 0 && value != 1)
                return "button value must be 0 or 1";
            setting.Value = (short)value;
        }
        else if (AxisNumbers.TryGetValue(name, out setting.Number))
        {
            setting.IsAxis = true;
            bool isTrigger = setting.Number >= 4;
            if (value < (isTrigger ? 0 : -1) || value > 1)
                return isTrigger ? "trigger value must be 0 to 1" : "stick value must be -1 to 1";
            // XNA's stick Y points up, SDL's points down.
            if (setting.Number == 1 || setting.Number == 3)
                value = -value;
            // A stick maps -1..1 onto -32768..32767, so both ends come through exactly. SDL reads a
            // virtual trigger's whole axis, -32768 (released, where it starts) to 32767, as 0..1.
            if (isTrigger)
                setting.Value = (short)Math.Round(value * 65535 - 32768);
            else
                setting.Value = (short)Math.Round(value < 0 ? value * 32768 : value * 32767);
        }
        else
        {
            return "unknown control";
        }
        settings.Add(setting);
        return null;
    }

    /// <summary>Applies one checked command. Call with SDL's joystick lock held. Returns why it failed, or null.</summary>
    static string Apply(string keyword, int pad, List<Setting> settings)
    {
        if (keyword == "connect")
        {
            if (Handles[pad] != IntPtr.Zero)
                return "pad already connected";
            int device = SDL_JoystickAttachVirtual(SDL_JOYSTICK_TYPE_GAMECONTROLLER, AxisCount, ButtonCount, 0);
            if (device < 0)
                return "SDL_JoystickAttachVirtual failed (" + LastError() + ")";
            IntPtr handle = SDL_JoystickOpen(device);
            if (handle == IntPtr.Zero)
            {
                string reason = "SDL_JoystickOpen failed (" + LastError() + ")";
                SDL_JoystickDetachVirtual(device);
                return reason;
            }
            Handles[pad] = handle;
            InstanceIds[pad] = SDL_JoystickInstanceID(handle);
            return null;
        }

        if (Handles[pad] == IntPtr.Zero)
            return "pad not connected";

        if (keyword == "disconnect")
        {
            // Device indexes shift as joysticks come and go, so look this one up by its instance id.
            int device = DeviceIndexOf(InstanceIds[pad]);
            SDL_JoystickClose(Handles[pad]);
            Handles[pad] = IntPtr.Zero;
            if (device >= 0 && SDL_JoystickDetachVirtual(device) < 0)
                return "SDL_JoystickDetachVirtual failed (" + LastError() + ")";
            return null;
        }

        foreach (Setting setting in settings)
        {
            int result = setting.IsAxis
                ? SDL_JoystickSetVirtualAxis(Handles[pad], setting.Number, setting.Value)
                : SDL_JoystickSetVirtualButton(Handles[pad], setting.Number, (byte)setting.Value);
            if (result < 0)
                return "SDL_JoystickSetVirtual" + (setting.IsAxis ? "Axis" : "Button") + " failed (" + LastError() + ")";
        }
        return null;
    }

    /// <summary>The current device index of a joystick instance, or -1.</summary>
    static int DeviceIndexOf(int instanceId)
    {
        int count = SDL_NumJoysticks();
        for (int device = 0; device < count; device++)
        {
            if (SDL_JoystickGetDeviceInstanceID(device) == instanceId)
                return device;
        }
        return -1;
    }

    /// <summary>Reports a bad line on stderr as "virtualpad: reason: line". Returns false.</summary>
    static bool Report(string reason, string line)
    {
        Console.Error.WriteLine("virtualpad: " + reason + ": " + line);
        return false;
    }

    #endregion
}
