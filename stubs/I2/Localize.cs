// Stand-in for I2 Localization (I2.Loc): the Localize component, LocalizationManager's English lookup from
// Data/Terms.json, ScriptLocalization's term names, and LanguageSource/TermData for the term-list tooling.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;
        public string mTermSecondary = string.Empty;
        public UnityEngine.Object mTarget;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        void Awake() { FindTarget(); }
        void OnEnable() { OnLocalize(); }

        public void SetTerm(string primary)
        {
            SetTerm(primary, null);
        }

        public void SetTerm(string primary, string secondary)
        {
            if (!string.IsNullOrEmpty(primary)) mTerm = primary;
            if (!string.IsNullOrEmpty(secondary)) mTermSecondary = secondary;
            OnLocalize(true);
        }

        // Writes the English text of the term (or the term itself when it has none) into the target.
        public void OnLocalize(bool force = false)
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            FindTarget();
            // Looks up only the English text, whatever language is current, unlike I2
            // Localization, which translates into the current language.
            string text = LocalizationManager.GetTranslation(mTerm) ?? mTerm;
            if (mTarget is Text t) t.text = text;
            else if (mTarget is TextMesh m) m.text = text;
        }

        public string GetMainTargetsText()
        {
            FindTarget();
            if (mTarget is Text t) return t.text;
            if (mTarget is TextMesh m) return m.text;
            return string.Empty;
        }

        /// <summary>
        /// Takes only a Text or TextMesh on the same object as the target, whereas I2 Localization
        /// also drives other kinds of targets.
        /// </summary>
        void FindTarget()
        {
            if (mTarget) return;
            Text text = GetComponent<Text>();
            if (text) mTarget = text;
            else mTarget = GetComponent<TextMesh>();
        }
    }

    public static class LocalizationManager
    {
        [Serializable]
        class TermsFile { public TermEntry[] terms; }

        [Serializable]
        class TermEntry { public string term; public string english; }

        static Dictionary<string, string> english;

        // English text of a term from Data/Terms.json, or null when the term has none.
        public static string GetTranslation(string term)
        {
            if (english == null)
            {
                english = new Dictionary<string, string>();
                string path = Path.Combine(AppContext.BaseDirectory, "Data", "Terms.json");
                if (File.Exists(path))
                {
                    TermsFile file = JsonUtility.FromJson<TermsFile>(File.ReadAllText(path));
                    if (file != null && file.terms != null)
                        foreach (TermEntry e in file.terms) english[e.term] = e.english;
                }
            }
            string text;
            return term != null && english.TryGetValue(term, out text) && !string.IsNullOrEmpty(text) ? text : null;
        }
    }

    // The terms the code names; each gives the term name that is passed to Localize.SetTerm.
    public static class ScriptLocalization
    {
        /// <summary>
        /// Returns the term name, whereas in I2 Localization these properties return the translated
        /// text of the term.
        /// </summary>
        public static string highscore { get { return "highscore"; } }
        public static string greatscore { get { return "greatscore"; } }
        public static string challenge_completed { get { return "challenge_completed"; } }
        public static string challenge_new { get { return "challenge_new"; } }
        public static string challenge_nr { get { return "challenge_nr"; } }
    }

    [Serializable]
    public class TermData
    {
        public string Term = string.Empty;
        public string Description = string.Empty;
        public string[] Languages = new string[0];
    }

    public class LanguageSource : MonoBehaviour
    {
        public List<TermData> mTerms = new List<TermData>();

        public TermData GetTermData(string term)
        {
            return string.IsNullOrEmpty(term) ? null : mTerms.Find(t => t.Term == term);
        }

        public TermData AddTerm(string term)
        {
            TermData data = GetTermData(term);
            if (data == null)
            {
                data = new TermData { Term = term, Languages = new string[1] };
                mTerms.Add(data);
            }
            return data;
        }

        public void RemoveTerm(string term)
        {
            mTerms.RemoveAll(t => t.Term == term);
        }
    }
}
