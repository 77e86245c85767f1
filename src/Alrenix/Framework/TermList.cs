using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.Framework;
namespace Alrenix.Framework{
	public class TermList  {
		public LanguageSource source;
		private int termNameCounter;
		public string termName;
		private const string fillerText = "...filler text...";
		public List<TermData> listOfTerms = new List<TermData>();
		private TermData toBeAdded;
		private TermData tempData;
		private TermData toBeRemoved;
		private string name;

		/// <summary>
		/// Simple Constructor
		/// </summary>
		/// <param name="source">The source of the Terms..usually the source inside LocalizationManager.Sources</param>
		/// <param name="termName">Specific prefix of the term... so name of term+id= full name</param>
		public TermList(LanguageSource source,string termName)
		{
			this.source = source;
			this.termNameCounter = 1;
			this.termName = termName;
			//Extract the list of terms from the given source
			this.listOfTerms = EditorLocalizationHelper.GetTerms(source, termName);
		}

		/// <summary>
		/// Adds another copy of termName i.e termName1,termName2
		/// </summary>
		/// <param name="description">Allows the user to add the description to the terms his creating</param>
		public TermData AddAnother(string description = fillerText)
		{
			if (listOfTerms.Count < 1) {
				termNameCounter = 1;
			}
			IncreaseCounter();
			Debug.Log("Adding another term '" + termName+ "' , '" + termNameCounter + "'");
			toBeAdded = EditorLocalizationHelper.AddTerm (source, termName+termNameCounter.ToString (), description);
			if (!listOfTerms.Contains(toBeAdded)) {
				listOfTerms.Add (toBeAdded);
				PrintTerms ();
			} 
			return toBeAdded;
		}

		/// <summary>
		/// Removes the term.
		/// </summary>
		/// <param name="term">Term.</param>
		public void RemoveTerm  ( string term )
		{
			Debug.Log("Removing term '" + term + "'");
			toBeRemoved = EditorLocalizationHelper.GetTerm (source, term);
			listOfTerms.Remove (toBeRemoved);
			EditorLocalizationHelper.RemoveTerm (source, term);
		}

		/// <summary>
		/// Removes the last.
		/// </summary>
		public void RemoveLast(){
			//Get the last item on the list
			name = listOfTerms [listOfTerms.Count - 1].Term;

			//Find the term that specific term and remove it
			Debug.Log("Removing term '" + name + "'");
			toBeRemoved = EditorLocalizationHelper.GetTerm (source, name);
			listOfTerms.Remove (toBeRemoved);
			EditorLocalizationHelper.RemoveTerm (source, name);
		}

		public void RemoveAt(int index)
		{
			name = listOfTerms[index].Term;

			Debug.Log("Removing term '" + name + "'");
			toBeRemoved = EditorLocalizationHelper.GetTerm(source, name);
			listOfTerms.Remove(toBeRemoved);
			EditorLocalizationHelper.RemoveTerm(source, name);
		}

		/// <summary>
		/// Checks the name exists.
		/// </summary>
		/// <returns><c>true</c>, if name exists was checked, <c>false</c> otherwise.</returns>
		/// <param name="termName">Term name.</param>
		private bool CheckNameExists(string termName)
		{
			tempData = source.GetTermData(termName);
			if (tempData != null) {
				Debug.Log("Term Data was found for '" + termName + "'");
				return true;
			}
			return false;
		}

		/// <summary>
		/// Increases the counter of the term.
		/// </summary>
		void IncreaseCounter ()
		{
			name = termName + termNameCounter;
			tempData = source.GetTermData(name);
			while(tempData != null)
			{
				termNameCounter++;
				name = termName + termNameCounter;
				tempData = source.GetTermData(name);
			}
		}

		private void PrintTerms()
		{
			for (int x = 0; x < listOfTerms.Count; x++) {
				Debug.Log("Terms from '"+termName+"' : " + listOfTerms [x].Term);
			}
		}
	}
}
