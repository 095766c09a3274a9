/*
 * Wraps small device chores for the rest of the app: toggling the taskbar window through coredll
 * calls, appending timestamped error lines to a file beside the executable, hashing and
 * re-encoding text, right-padding strings, copying a string grid into a DataTable, opening files
 * relative to the app folder and reading the first IPv4 address. All members are static and share
 * no mutable state. getPathOfApp anchors both the error log and openFile. openFile reports its own
 * failures through LogError, so both file helpers depend on the executable's folder.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Windows.Forms;



namespace eBorne.Outils
{
    static class Tools
    {
        #region "Constantes"
        /// <summary>
        /// ShowWindow command values: 0 hides the window, 5 shows it at its current size and
        /// position.
        /// </summary>
        const int SW_HIDE = 0;
        const int SW_SHOW = 5;
        #endregion

        #region "Pinvokes"
        [DllImport("coredll.dll", SetLastError = true)]
        private static extern IntPtr FindWindowW(
            string lpClassName,
            string lpWindowName
        );

        [DllImport("coredll.dll")]
        static extern int ShowWindow(IntPtr hwnd, int nTaskShow);
        #endregion

        public static void HideTaskBar()
        {
            // Looks up the top-level window of class HHTaskBar; if none is found nothing happens,
            // otherwise it stays hidden until ShowTaskBar is called.
            IntPtr hTaskBar = FindWindowW("HHTaskBar", string.Empty);
            if (hTaskBar != IntPtr.Zero)
            {
                ShowWindow(hTaskBar, SW_HIDE);
            }
        }

        public static void ShowTaskBar()
        {
            IntPtr hTaskBar = FindWindowW("HHTaskBar", string.Empty);
            if (hTaskBar != IntPtr.Zero)
            {
                ShowWindow(hTaskBar, SW_SHOW);
            }
        }

        #region "Methodes"

        public static string getPathOfApp()
        {
            // Location is the full path of the running assembly's file (CodeBase is a URI outside
            // Windows CE), so the directory part is the folder that holds the executable, without
            // a trailing separator.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Appends one line per call, e.g. code 9 gives "date time (9) : message"; any exception,
        /// such as an unwritable folder, is swallowed so logging never throws to the caller.
        /// </summary>
        public static void LogError(int code, string message)
        {
            StreamWriter sw = null;
            try
            {
                DateTime d = DateTime.Now;
                string chemin = getPathOfApp() + "\\erreurs.txt";
                sw = new StreamWriter(chemin, true);
                sw.WriteLine(d.ToShortDateString() + " " + d.ToShortTimeString() + " (" + code.ToString() + ") : " + message);
                sw.Close();
            }
            catch { if (sw != null) sw.Close(); }
        }

        #region "Encodage"

        public static string encodeMD5(string input)
        {
            // Empty input short-circuits to an empty string instead of the hash of zero bytes;
            // null is not caught here.
            if (input == "")
            {
                return "";
            }
            else
            {
                MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
                byte[] bs = System.Text.Encoding.UTF8.GetBytes(input);
                bs = x.ComputeHash(bs);
                System.Text.StringBuilder s = new System.Text.StringBuilder();
                foreach (byte b in bs)
                {
                    // Each of the 16 hash bytes becomes two lowercase hex digits, so a non-empty
                    // input always yields 32 characters, e.g. byte 10 gives "0a".
                    s.Append(b.ToString("x2"));
                }
                return s.ToString();
            }
        }

        public static byte[] EncodeTo64(string toEncode)
        {
            // Returns the ASCII bytes of the text; the ASCII encoding replaces characters outside
            // that range with '?'.
            return Encoding.ASCII.GetBytes(toEncode);
        }

        public static byte[] EncodeTo64UTF8(string toEncode)
        {            
            return Encoding.UTF8.GetBytes(toEncode);
        }

        public static string DecodeFrom64(byte[] encodedData)
        {
            // Reads the bytes as UTF-16 little-endian.
            return Encoding.Unicode.GetString(encodedData, 0, encodedData.Length);
        }

        public static string DecodeServeur(byte[] retourServeur)
        {
            // Re-encodes the bytes from code page 0 to UTF-8 and decodes those, so the returned
            // text is what code page 0 would read from the input.
            byte[] retourConvert = Encoding.Convert(Encoding.GetEncoding(0), Encoding.UTF8, retourServeur);
            return Encoding.UTF8.GetString(retourConvert, 0, retourConvert.Length);
        }

        public static string EncodeServeur(string value)
        {
            // The text is first reduced to ASCII, so any accented character reaches the conversion
            // as '?'.
            byte[] retourConvert = Encoding.Convert(Encoding.GetEncoding(0), Encoding.UTF8, Encoding.ASCII.GetBytes(value));
            return Encoding.UTF8.GetString(retourConvert, 0, retourConvert.Length);
        }
    #endregion

        /// <summary>
        /// Permet de compléter une chaine de caractère avec des 0 à droite.
        /// </summary>
        /// <param name="chaine">chaine cible</param>
        /// <param name="longueur">longueur final</param>
        /// <returns></returns>
        public static string CompleteWithZero(string chaine, int longueur)
        {
            // For example ("12", 5) gives "12000"; a string already at or past the length comes
            // back unchanged.
            return chaine.PadRight(longueur, '0');
        }

        public static DataTable TriTableau2Dim(string[,] myArray, string colonne)
        {
            DataTable Tableau = new DataTable();

            // One untyped column per array column, named c0, c1 and so on; untyped DataColumns
            // hold strings.
            for (int i = 0; i < myArray.GetLength(1); i++)
            {
                Tableau.Columns.Add("c" + i);
            }

            // Copying starts at index 1, so array row 0 never becomes a data row.
            for (int i = 1; i < myArray.GetLength(0); i++)
            {
                DataRow r2 = Tableau.NewRow();
                for (int j = 0; j < myArray.GetLength(1); j++)
                { r2[j] = myArray[i, j]; }
                Tableau.Rows.Add(r2);
            }
            DataTable trie = Tableau.Clone();
            foreach (DataRow r in Tableau.Select("", colonne))
                trie.ImportRow(r);
            return trie;
        }

        public static StreamReader openFile(string nomLocal)
        {
            return openFile(nomLocal, null);
        }

        public static StreamReader openFile(string nomLocal, Encoding encodage)
        {
            // Resolves the name against the app folder and returns a reader, or null when the file
            // is missing or opening fails (logged with code 9); callers must test for null and
            // close the reader themselves.
            string chemin = getPathOfApp() + "\\" + nomLocal;
            StreamReader sR = null;

            if (File.Exists(chemin))
            {
                try
                {
                    if (encodage != null)
                    {
                        sR = new StreamReader(chemin, encodage);
                    }
                    else
                    {
                        sR = new StreamReader(chemin);
                    }
                }
                catch (Exception ex)
                {
                    LogError(9, "Ouverture fichier '" + chemin + "'. Message:" + ex.Message);
                    if (sR != null) sR.Close();
                }
            }
            return sR;
        }

        public static void formToWMVersion(Form frm)
        {
            // The device's full-screen kiosk window, as Main's designer makes it: no border, at
            // the screen's top-left.
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.StartPosition = FormStartPosition.Manual;
            frm.Location = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// Permet de récupèrer l'adresse Ip IPv4 du poste Chauffeur.
        /// </summary>
        /// <returns></returns>
        public static string GetLocalIPAdress()
        {
            IPHostEntry IPHost;
            try
            {
                IPHost = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ip in IPHost.AddressList)
                {
                    // Returns the first address of the InterNetwork (IPv4) family in the host's
                    // list; IPv6 entries are skipped.
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
            }
            catch { }
            // Reached when no IPv4 address exists or the DNS lookup throws, so callers get an
            // empty string rather than an exception.
            return "";
        }
        #endregion
    }


}
