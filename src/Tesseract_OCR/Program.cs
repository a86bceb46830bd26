using System;
using System.Windows.Forms;

namespace Tesseract_OCR
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // SetCompatibleTextRenderingDefault throws once any window exists, so both calls
            // precede creating Form1.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
