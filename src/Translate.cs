/*
 * Loads display strings from Ressources\lang.txt under the application path into the public static
 * string fields below. Each "Name=value" line is matched to a field by name through reflection.
 * The method then appends a "Name=value" line with the current default for every field the file
 * did not set, so the file gains an entry for each new string. Read and write failures are logged
 * under codes 11 and 12 and do not stop the method. Until this runs, the fields hold their French
 * defaults.
 */
using System;
using System.IO;
using System.Text;
using eBorne.Outils;

namespace eBorne
{
    static class Translate
    {
        public static void LoadTraduction ()
        {
            // Charge la traduction si un fichier :
            string fileTranslate = ";";
            try
            {
                if (File.Exists(Tools.getPathOfApp() + @"\Ressources\lang.txt"))
                {
                    System.IO.StreamReader sr = new System.IO.StreamReader(Tools.getPathOfApp() + @"\Ressources\lang.txt", System.Text.Encoding.Default);
                    Type t = typeof(Translate);
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        // Only the first '=' splits a line, so "Hello=a=b" sets Hello to "a=b".
                        // Lines with no '=', lines starting with '=', and names with no matching
                        // public field are skipped.
                        int i = line.IndexOf('=');
                        if (i > 0)
                        {
                            System.Reflection.FieldInfo field = t.GetField(line.Substring(0, i));
                            if (field != null)
                            {
                                field.SetValue(null, line.Substring(i + 1));
                                fileTranslate += field.Name + ';'; 
                            }
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                // If reading fails partway through, the names already recorded are kept, so the
                // write step below appends only the remaining fields.
                Tools.LogError(11, "Lecture du fichier de traduction. Message :" + e.Message);
            }

            // Ecriture du fichier lang avec les chaines pas encore déclarée
            try
            {
                 // The file is opened in append mode, which creates it if it is absent. In that
                 // case every field is written with its default value.
                 StreamWriter sw = new StreamWriter(Tools.getPathOfApp() + @"\Ressources\lang.txt", true, Encoding.Default);
                Type t1 = typeof(Translate);
                System.Reflection.FieldInfo[] fields = t1.GetFields();
                for (int i1 = 0; i1 < fields.Length; i1++)
                {
                    
                    if (fileTranslate.IndexOf(';' + fields[i1].Name + ';') == -1)
                    {
                        // The cast relies on every public field of this class being a String, as
                        // all the fields below are.
                        String val = (String)fields[i1].GetValue(null);
                        sw.WriteLine(fields[i1].Name + '=' + val);
                    }

                }
                sw.Close();

            }
            catch(Exception e)
            {
                Tools.LogError(12, "Ecriture du fichier de traduction. Message :" + e.Message);
            }
        }

        // Toutes les chaines affichées par le package
        public static String Main = "Scannez un article ou votre carte de fidélité";
        public static String WeAreLookingForCardInformation = "Nous recherchons les informations de votre carte...";
        public static String CardNotFound = "Carte non trouvée";
        public static String Hello = "Bonjour";
        public static String YourCardContain = "Votre carte contient";
        public static String Points = "points";
        public static String WeAreLookingForArticleInformation = "Nous recherchons les informations de cet article...";
        public static String ArticleNotFound = "Article non trouvé";
        public static String PriceBefore = "au lieu de";
        public static String InStock = "en stock";
        public static String CheckLicence = "Vérifiez la licence";
        public static String PleaseWait = "Veuillez patienter...";
        public static String ServerConnecting = "Connexion au serveur en cours...";
        public static String Wait = "Patientez";
        public static String UnableToInitScanner = "Impossible d'initialiser le scanner";
        public static String TryToReboot = "Essayer de redémarrer l'appareil";
        
    }
}
