/*
 * Wraps a language source holding one unrelated term plus tip1 and tip2 in a TermList for the
 * prefix "tip". It checks that AddAnother numbers past the highest term, and that each removal
 * drops the term from both the list and the source.
 */
using System.Linq;
using Alrenix.Framework;
using I2.Loc;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class FrameworkTermListTests : EngineTest
    {
        [Fact]
        public void TermListNumbersItsTermsAndRemovesThemFromTheSource()
        {
            LanguageSource source = new GameObject("Terms").AddComponent<LanguageSource>();
            foreach (string term in new[] { "other", "tip1", "tip2" })
                source.AddTerm(term);
            TermList list = new TermList(source, "tip");

            // With tip1 and tip2 present, this becomes tip3 with the given description; the next
            // call, without one, gets filler text.
            Assert.Equal("third", list.AddAnother("third").Description);
            TermData fourth = list.AddAnother();
            Assert.Equal("tip4", fourth.Term);
            Assert.Equal("...filler text...", fourth.Description);
            list.RemoveTerm("tip2");
            // Numbering carries on past tip4 instead of reusing tip2's number.
            Assert.Equal("tip5", list.AddAnother().Term);
            // RemoveLast drops tip5 and RemoveAt(0) drops tip1; "other" stays in the source.
            list.RemoveLast();
            list.RemoveAt(0);

            Assert.Equal(new[] { "tip3", "tip4" }, list.listOfTerms.Select(t => t.Term));
            Assert.Equal(new[] { "other", "tip3", "tip4" }, source.mTerms.Select(t => t.Term));
        }
    }
}
