/*
 * Creates desktop and Start-menu shortcuts that open a web panel in Microsoft Edge, then launches
 * it. Main gets the msedge.exe path from FindEdge and asks the user to confirm. It then calls
 * CreateShortcut for the Start-menu Programs folder and then the desktop, and finally starts Edge
 * directly with the same arguments. Missing Edge or any exception from those steps shows a message
 * and returns exit code 1; declining returns 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

internal static class Install
{
    private const string AppName = "MireVex Atendimento";
    /// <summary>
    /// Shared by both shortcuts and the direct launch, so every entry point opens the same URL in
    /// Edge's app-style window.
    /// </summary>
    private const string Arguments = "--app=https://mirevex.example/painel";

    /// <summary>
    /// WinForms message boxes and the WScript.Shell COM object both expect a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    private static int Main()
    {
        var edge = FindEdge();
        if (edge is null)
        {
            MessageBox.Show("Instale o Microsoft Edge para abrir o MireVex.", AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return 1;
        }

        var answer = MessageBox.Show("Criar atalhos para o MireVex na área de trabalho e no menu Iniciar?", AppName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        if (answer != DialogResult.OK)
        {
            return 0;
        }

        try
        {
            CreateShortcut(Environment.SpecialFolder.Programs, edge);
            CreateShortcut(Environment.SpecialFolder.DesktopDirectory, edge);
            Process.Start(edge, Arguments);
            return 0;
        }
        catch (Exception ex)
        {
            MessageBox.Show("Não foi possível concluir a instalação. " + ex.Message, AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }

    private static string FindEdge()
    {
        // The first existing msedge.exe wins, so the Program Files locations are tried before the
        // per-user LocalApplicationData one.
        var locations = new[]
        {
            Environment.SpecialFolder.ProgramFilesX86,
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.LocalApplicationData
        };

        foreach (var location in locations)
        {
            var root = Environment.GetFolderPath(location);
            // GetFolderPath returns an empty string for a folder absent on this system, and
            // combining with it would give a relative path.
            if (string.IsNullOrEmpty(root))
            {
                continue;
            }

            var path = Path.Combine(root, "Microsoft\\Edge\\Application\\msedge.exe");
            if (File.Exists(path))
            {
                return path;
            }
        }

        return null;
    }

    private static void CreateShortcut(Environment.SpecialFolder location, string edge)
    {
        var folder = Environment.GetFolderPath(location);
        // The thrown exception reaches Main's catch, which reports the folder path.
        if (!Directory.Exists(folder))
        {
            throw new DirectoryNotFoundException(folder);
        }

        // Passing true makes a missing ProgID throw instead of returning null.
        var shellType = Type.GetTypeFromProgID("WScript.Shell", true);
        var shell = Activator.CreateInstance(shellType);
        object shortcut = null;

        try
        {
            dynamic wsh = shell;
            shortcut = wsh.CreateShortcut(Path.Combine(folder, AppName + ".lnk"));
            dynamic link = shortcut;
            link.TargetPath = edge;
            link.Arguments = Arguments;
            link.WorkingDirectory = Path.GetDirectoryName(edge);
            link.Description = "Abrir o painel de atendimento do MireVex";
            link.Save();
        }
        finally
        {
            // Stays null when CreateShortcut itself failed, so only the shell is released then.
            if (shortcut != null)
            {
                Marshal.FinalReleaseComObject(shortcut);
            }

            Marshal.FinalReleaseComObject(shell);
        }
    }
}
