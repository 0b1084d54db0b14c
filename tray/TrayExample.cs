using System;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Example for src/TrayIcon.cs: makes the tray icon, checks its Exit menu, clicks Exit and checks the icon is gone.
/// </summary>
public static class TrayExample
{
    static T Field<T>(TrayIcon form, string name)
    {
        return (T)typeof(TrayIcon).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
    }

    static void Check(bool ok, string what)
    {
        if (!ok) throw new Exception(what);
        Console.WriteLine("ok: " + what);
    }

    public static int Main()
    {
        try
        {
            using (var form = new TrayIcon())
            {
                form.MakeTrayIcon();
                var icon = Field<NotifyIcon>(form, "notifyIcon1");
                var menu = Field<ContextMenu>(form, "contextMenu1");
                Check(icon != null && icon.Visible, "the tray icon is made and visible");
                Check(icon.ContextMenu == menu && menu.MenuItems.Count == 1 && menu.MenuItems[0].Text == "E&xit",
                    "its menu holds one item, E&xit");
                bool disposed = false;
                icon.Disposed += (s, e) => disposed = true;
                menu.MenuItems[0].PerformClick();
                // Mono keeps Visible set when the icon is disposed; the removal shows as its Disposed event.
                Check(disposed, "Exit removed the tray icon (disposed)");
            }
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("FAILED: " + e.Message);
            return 1;
        }
    }
}
