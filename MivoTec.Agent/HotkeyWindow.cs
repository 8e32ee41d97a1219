/*
 * A hidden window that owns the agent's global hotkeys. Register calls RegisterHotKey for this
 * window; Windows then posts WM_HOTKEY with the hotkey's id, which raises HotkeyPressed on the
 * thread that created the window. A hotkey another program already holds is logged and skipped.
 * Dispose unregisters every hotkey and destroys the window.
 */
using System.Runtime.InteropServices;
using Serilog;

namespace MivoTec.Agent;

internal sealed class HotkeyWindow : NativeWindow, IDisposable
{
    private static readonly ILogger _log = Log.ForContext<HotkeyWindow>();
    private const int WmHotkey = 0x0312;
    private readonly List<int> _registered = [];

    public HotkeyWindow()
    {
        CreateHandle(new CreateParams());
    }

    public event Action<int>? HotkeyPressed;

    public void Register(int id, uint modifiers, Keys key, string description)
    {
        if (RegisterHotKey(Handle, id, modifiers, (uint)key))
            _registered.Add(id);
        else
            _log.Warning("Hotkey {Hotkey} could not be registered (error {Error}).", description, Marshal.GetLastWin32Error());
    }

    protected override void WndProc(ref Message m)
    {
        if (m.Msg == WmHotkey)
            HotkeyPressed?.Invoke((int)m.WParam);
        base.WndProc(ref m);
    }

    public void Dispose()
    {
        foreach (int id in _registered)
            UnregisterHotKey(Handle, id);
        DestroyHandle();
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
}
