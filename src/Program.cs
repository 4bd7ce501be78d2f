/*
 * Starts the WinForms application on a single-threaded apartment thread, enables visual styles and
 * runs Form1 until it closes.
 */
using System;
using System.Windows.Forms;

namespace MNET_STK_IO_Sample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
