/*
 * Term editing on an I2 language source, for TermList.
 */
using System.Collections.Generic;
using I2.Loc;

namespace Alrenix.Framework
{
    public static class EditorLocalizationHelper
    {
        /// <summary>
        /// Returns the terms whose key starts with prefix, in source order; an empty prefix returns
        /// every term.
        /// </summary>
        public static List<TermData> GetTerms(LanguageSource source, string prefix)
        {
            return source.mTerms.FindAll(t => t.Term.StartsWith(prefix));
        }

        /// <summary>
        /// The description is set on the data that the source returns for the new term.
        /// </summary>
        public static TermData AddTerm(LanguageSource source, string term, string description)
        {
            TermData data = source.AddTerm(term);
            data.Description = description;
            return data;
        }

        public static TermData GetTerm(LanguageSource source, string term)
        {
            return source.GetTermData(term);
        }

        public static void RemoveTerm(LanguageSource source, string term)
        {
            source.RemoveTerm(term);
        }
    }
}
