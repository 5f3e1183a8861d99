/*
 * Holds the criteria for a search: a phrase, a date range, and flags choosing which fields and
 * which search modes apply. It only stores values and does not check that DateFrom comes before
 * DateTo or that any flag is set.
 */
using System;

namespace ZalraNia.Model.SettingsProvider
{
    public class SearchSettings
    {
        public string Phrase
        {
            get;
            set;
        }
        public DateTime DateFrom
        {
            get;
            set;
        }
        public DateTime DateTo
        {
            get;
            set;
        }
        public bool IncludeId
        {
            get;
            set;
        }
        public bool IncludeName
        {
            get;
            set;
        }
        public bool IncludeAddDate
        {
            get;
            set;
        }
        public bool IncludeTestDate
        {
            get;
            set;
        }
        public bool IncludeRestValues
        {
            get;
            set;
        }
        /// <summary>
        /// These three mode flags are independent, so nothing here stops more than one of them
        /// being set at once.
        /// </summary>
        public bool IncludeSearchPrevious
        {
            get;
            set;
        }
        public bool IncludeSearchNext
        {
            get;
            set;
        }
        public bool IncludeSearchDate
        {
            get;
            set;
        }
    }
}
