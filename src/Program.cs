/*
 * Turns on visual styles and GDI text rendering, then runs Form1's message loop until that form
 * closes.
 */
using System;
using System.Windows.Forms;

namespace TradeComExample_ZENREREX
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
