using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorbeVio.Setup
{
    /// <summary>Titelleiste des Fensters in der Farbe der Kopfzeile (Windows 11; sonst bleibt sie, wie sie ist).</summary>
    public static class Fensterfarbe
    {
        private const int DWMWA_CAPTION_COLOR = 35;
        private const int DWMWA_TEXT_COLOR = 36;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribut, ref int wert, int groesse);

        public static void Setzen(Form form)
        {
            try
            {
                int kopf = 0x00889600;      // COLORREF (0x00BBGGRR) von RGB 0, 150, 136
                int weiss = 0x00FFFFFF;
                DwmSetWindowAttribute(form.Handle, DWMWA_CAPTION_COLOR, ref kopf, sizeof(int));
                DwmSetWindowAttribute(form.Handle, DWMWA_TEXT_COLOR, ref weiss, sizeof(int));
            }
            catch (Exception)
            {
                // ältere Windows-Versionen bzw. kein DWM: Standardfarben
            }
        }
    }
}
