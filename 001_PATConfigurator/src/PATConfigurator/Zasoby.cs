/*
 * Loads a language file embedded in the running assembly as an XmlDocument. LoadLang looks up the
 * manifest resource PATConfigurator.Lang.<code>.xml, falls back to the English resource if that
 * one is absent, and returns null when neither exists or any step throws.
 */
using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Resources;

namespace PATConfigurator
{
    public class Zasoby
    {
        /// <summary>
        /// Dostarczenie listy zasobów pliku startowego aplikacji
        /// </summary>
        
        private static Assembly asm;
        /// <summary>
        /// Załadowanie zasobów o nazwie i określonego języku. Jeżeli określony język nie istnieje ładowany jest angielski.
        /// </summary>
        /// <param name="langName">Kod języka</param>
        public static XmlDocument LoadLang(String langName)
        {
            try
            {
                XmlDocument doc = null;
                String adresStr = "PATConfigurator.Lang." + langName + ".xml";
                Stream resource_stream = null;
                resource_stream = asm.GetManifestResourceStream(adresStr);
                // A null stream means no resource has that name, e.g. for an unknown language
                // code; malformed XML instead throws and is caught below.
                if (resource_stream == null)
                {
                    adresStr = "PATConfigurator.Lang.EN.xml";
                    resource_stream = asm.GetManifestResourceStream(adresStr);
                }
                if (resource_stream != null)
                {
                    doc = new XmlDocument();
                    doc.Load(resource_stream);
                    resource_stream.Close();
                    resource_stream = null;
                    return doc;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        static Zasoby()
        {
            // Runs before the first LoadLang call, so asm is set whenever LoadLang reads it.
            asm = Assembly.GetExecutingAssembly();
        }
    }
}
