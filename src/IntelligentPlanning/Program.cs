/*
 * The program's start: runs the main window.
 */
using System;
using System.Windows.Forms;

namespace IntelligentPlanning
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FrmMain());
        }
    }
}
