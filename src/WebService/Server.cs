using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using eBorne.Outils;
using eBorne.WebService.Interfaces;
using CookComputing.XmlRpc;

namespace eBorne.WebService
{
    /// <summary>
    /// The connection to the MG server. Its settings come from params.txt in the app folder, one
    /// NAME=value a line named after the members below (ADRESSE_MG for the server's address, into
    /// constantes.ADRESSE_MG); the settings screen writes that file. Every call sends the user and
    /// the MD5 of the password; text arguments travel as bytes and text replies are decoded.
    /// </summary>
    static class Server
    {
        public class FileInfo
        {
            public string Name;
            public long Size;
        }

        private const string RETURNED_TYPE = "MG_SERVER_RETURNED_TYPE_STRING";

        public static string user = "";
        public static string password = "";
        public static string SecurityPassword = "";
        // Article field numbers, 1-based; 0 = none.
        public static int ChampsCb = 0;
        public static int ChampsRefAffichee = 0;
        public static int ChampsVisible = 0;
        public static int ChampsPromo = 0;
        public static int ChampsInfo = 0;
        public static int ChampsPhoto = 0;
        public static bool F2 = false;
        public static bool Stock = false;
        public static bool Bip = true;
        // 0: TTC or HT as the server's ARRO_TYP says, 1: TTC, 2: HT.
        public static int ForcePrix = 0;
        public static string DossierImages = "";
        public static int DelaiImages = 5000;
        // 0 = never.
        public static int ActualisationImages = 0;
        public static string FichStat = "";

        public static bool IsOperationnel = false;
        /// <summary>
        /// Field names of the section last read by getLabels, in field-number order.
        /// </summary>
        public static string[] Labels = new string[0];

        /// <summary>
        /// Reads params.txt: false when it is missing; otherwise whether the address and the user
        /// are set.
        /// </summary>
        public static bool isConfigured()
        {
            StreamReader sr = Tools.openFile("params.txt");
            if (sr == null)
                return false;
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                int i = line.IndexOf('=');
                if (i <= 0)
                    continue;
                string name = line.Substring(0, i).Trim();
                string value = line.Substring(i + 1).Trim();
                FieldInfo field = typeof(Server).GetField(name);
                if (name == "ADRESSE_MG")
                    constantes.ADRESSE_MG = value;
                else if (field == null)
                    continue;
                else if (field.FieldType == typeof(int))
                    field.SetValue(null, value.ToInt());
                else if (field.FieldType == typeof(bool))
                    field.SetValue(null, value == "1");
                else if (field.FieldType == typeof(string))
                    field.SetValue(null, value);
            }
            sr.Close();
            IsOperationnel = constantes.ADRESSE_MG != "" && user != "";
            return IsOperationnel;
        }

        /// <summary>
        /// A new proxy of the given kind, pointed at the server.
        /// </summary>
        private static T Proxy<T>() where T : XmlRpcClientProtocol, new()
        {
            T proxy = new T();
            proxy.Url = constantes.ADRESSE_MG;
            return proxy;
        }

        private static string encryptedPassword
        {
            get { return Tools.encodeMD5(password); }
        }

        public static int getInitPda(string id, int module)
        {
            return Proxy<initPda>().InitPda(user, encryptedPassword, id, module);
        }

        /// <summary>
        /// Begins mg.version; the caller ends it on the returned proxy.
        /// </summary>
        public static version getMGVersion(AsyncCallback callback, State state)
        {
            version proxy = Proxy<version>();
            proxy.BeginGetVersion(user, encryptedPassword, callback, state);
            return proxy;
        }

        public static void getLabels(string section)
        {
            XmlRpcStruct labels = PrepareMethod(10000).mgLabels(user, encryptedPassword, true);
            Labels = Array.ConvertAll((object[])labels[section], name => (string)name);
        }

        public static byte[] getFile(string name)
        {
            return Proxy<fileget>().getFile(user, encryptedPassword, Tools.EncodeTo64(name));
        }

        /// <summary>
        /// The files that a pattern such as "IMAGES\*.JPG" matches on the server.
        /// </summary>
        public static FileInfo[] existFile(string pattern)
        {
            string reply = Tools.DecodeServeur(Proxy<fileExist>().existFile(user, encryptedPassword, Tools.EncodeTo64(pattern), Tools.EncodeTo64("")));
            List<FileInfo> files = new List<FileInfo>();
            foreach (string line in reply.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = line.LastIndexOf(';');
                if (i > 0)
                    files.Add(new FileInfo { Name = line.Substring(0, i), Size = line.Substring(i + 1).ToInt() });
            }
            return files.ToArray();
        }

        /// <summary>
        /// Sends a file to the server; mode 2 adds the text as one line to it.
        /// </summary>
        public static int fileSendNow(string file, string text, int mode)
        {
            return Proxy<fileSend>().FileSend(user, encryptedPassword, Tools.EncodeTo64(file), Tools.EncodeTo64(text), mode);
        }

        public static methodHandle PrepareMethod(int timeout)
        {
            methodHandle method = Proxy<methodHandle>();
            method.Timeout = timeout;
            return method;
        }

        public static string getArticlesNow(ref methodHandle method, string parametres, string fields, int debut, int nb, string filtre)
        {
            return Tools.DecodeServeur(method.articleRead(user, encryptedPassword, Tools.EncodeTo64(parametres), Tools.EncodeTo64(fields), debut, nb, Tools.EncodeTo64(filtre), Tools.EncodeTo64(RETURNED_TYPE)));
        }

        public static string getClientsNow(ref methodHandle method, string parametres, string fields, int debut, int nb, string filtre)
        {
            return Tools.DecodeServeur(method.clientRead(user, encryptedPassword, Tools.EncodeTo64(parametres), Tools.EncodeTo64(fields), debut, nb, Tools.EncodeTo64(filtre), Tools.EncodeTo64(RETURNED_TYPE)));
        }

        /// <summary>
        /// Begins file.get; the callback ends it with method.EndGetFile.
        /// </summary>
        public static IAsyncResult getFileAsync(ref methodHandle method, string name, AsyncCallback callback, State state)
        {
            return method.BeginGetFile(user, encryptedPassword, Tools.EncodeTo64(name), callback, state);
        }
    }
}
