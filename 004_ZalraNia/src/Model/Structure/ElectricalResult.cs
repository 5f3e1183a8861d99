/*
 * Holds one named measurement of an electrical test: its Key, its text Value, and flags marking it
 * as the default result or as a limit. Basis and Subscript are unmapped display parts computed
 * from the Key's translation in the language file. The text before the first '{' becomes the
 * basis, and the braced part becomes the subscript.
 */
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZalraNia.Model.SettingsProvider;

namespace ZalraNia.Model.Structure
{
    public class ElectricalResult 
    {
        #region Constructor
        public ElectricalResult()
        {
            IsDefault = false;
            IsLimit = false;
        }
        #endregion

        #region Properties

        [Key]
        public long Id { get; set; }
        [Column("ElectricalTestId")]
        public virtual ElectricalTest Parent { get; set; }
        public string Key { get; set; }

        [NotMapped]
        public string Subscript
        {
            get
            {
              return getSubscript();                
            }
        }
        private string _value;
        public string Value
        {
            get
            {
               return _value;
            }
            set
            {
                _value = value;               
            }
        }
        public bool IsDefault { get; set; }
        public bool IsLimit { get; set; }

        [NotMapped]
        public string Basis
        {
            get
            {
                return getBasis();
            }
        }

        /// <summary>
        /// Looks up Key in the "Translations" section, then through the single-argument ReadValue,
        /// then falls back to the Key itself. Only the text before the first '{' is returned. For
        /// example, "R{iso}" gives "R" and "U" gives "U". A null Key with no translation yields "".
        /// </summary>
        private string getBasis()
        {
            
            string retVal = "";
            string langBasis = ZalraNiaSettings.Lang.ReadValue("Translations", Key);
            if (string.IsNullOrEmpty(langBasis) && Key != null)
                retVal = ZalraNiaSettings.Lang.ReadValue(Key);
            else if (!string.IsNullOrEmpty(langBasis))
                retVal = langBasis;
            if (string.IsNullOrEmpty(retVal) && Key != null)
                retVal = Key;
            string[] retValSplitted = retVal.Split(new char[] { '{', '}' });
            if (retValSplitted != null && retValSplitted.Any())
                retVal = retValSplitted[0];
            return retVal;
        }

        /// <summary>
        /// Uses the same two lookups but no Key fallback. It returns the text from the first '{'
        /// on, with braces trimmed from both ends only, so "R{iso}" gives "iso". A translation
        /// without '{' gives "".
        /// </summary>
        private string getSubscript()
        {
            string retVal = "";
            string langBasis = ZalraNiaSettings.Lang.ReadValue("Translations", Key);
            if (string.IsNullOrEmpty(langBasis))
                langBasis = ZalraNiaSettings.Lang.ReadValue(Key);
            if (!string.IsNullOrEmpty(langBasis) && langBasis.Contains ("{"))
                retVal = langBasis.Substring(langBasis.IndexOf("{")).Trim(new char[] { '{', '}' });


            return retVal;
        }
        
        #endregion 

    }
  
}
