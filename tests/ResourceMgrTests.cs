/*
 * Tests translation and resource lookup on the one shared ResourceMgr instance. Every test first
 * sets English as the culture. Tests that touch shared state (the GetResource handler, the rial
 * swap, the letter corrector, App.Config) restore it in finally blocks, so other tests see the
 * defaults.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using Solvorio.Resource;
using Xunit;

// ResourceMgr is one shared instance with static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solvorio.Resource.Tests
{
    public class ResourceMgrTests
    {
        private readonly ResourceMgr res = ResourceMgr.Instance();

        /// <summary>
        /// xUnit builds a new object for each test, so this resets the culture every time; one test
        /// below switches to de and leaves it.
        /// </summary>
        public ResourceMgrTests() => res.SetCulture(new CultureInfo("en"));

        #region Culture table
        [Fact]
        public void CultureTable_TranslatesWithFallbacks()
        {
            Assert.Equal("Total", "جمع".Translate());
            // Persian ی and ک are looked up as ي and ك.
            Assert.Equal("Saved", "ذخیره شد".Translate());
            // Surrounding punctuation is stripped for the lookup and kept around the translation.
            Assert.Equal("(Total):", res.GetString("(جمع):"));
        }

        [Fact]
        public void CultureTable_PlaceholderTextIsTranslatedRunByRun()
        {
            // Each literal run between placeholders is looked up on its own, and the arguments are
            // formatted in afterwards.
            Assert.Equal("Voucher 12 in account 1010 registered", "سند {0} در حساب {1} ثبت شد".Translate(12, "1010"));
            // One run missing from the table: the text comes back as given, formatted.
            Assert.Equal("سند 12 حذف شد", "سند {0} حذف شد".Translate(12));
        }

        [Fact]
        public void CultureTable_UnknownTextOrCultureWithNoTableComesBackAsGiven()
        {
            Assert.Equal("متن ناشناخته", res.GetString("متن ناشناخته"));
            // The ی/ک lookup does not change the text given back.
            Assert.Equal("یک متن", res.GetString("یک متن"));
            res.SetCulture(new CultureInfo("de"));
            Assert.Equal("جمع", res.GetString("جمع"));
        }
        #endregion

        #region Registered translations
        [Fact]
        public void RegisterString_FirstRegistrationWinsAndIsFormatted()
        {
            // The key registered with a colon still answers a lookup without one, and the later
            // bare-key registration does not replace it.
            res.RegisterString("ثبت آزمون:", "First {0}");
            res.RegisterString("ثبت آزمون", "Second {0}");
            Assert.Equal("First 7", "ثبت آزمون".Translate(7));
            // An empty translation counts as none, so the key text itself comes back.
            res.RegisterString("ثبت خالی", "");
            Assert.Equal("ثبت خالی", res.GetString("ثبت خالی"));
        }
        #endregion

        #region GetResource handler
        [Fact]
        public void GetResource_HandledAnswerKeepsTheTableOut()
        {
            var icon = new Bitmap(3, 3);
            EventHandler<GetResourceEventArgs> handler = (s, e) =>
            {
                // Every lookup must reach the handler with Handled still false.
                Assert.False(e.Handled);
                if (e.Name == "مانده") { e.Value = "Rest"; e.Handled = true; }
                else if (e.Name == "حساب") e.Handled = true;
                else if (e.Type == EResourceType.Icon && e.Name == "account") { e.Value = icon; e.Handled = true; }
            };
            // Removed in finally so the handler never leaks into other tests on the shared
            // instance.
            res.GetResource += handler;
            try
            {
                Assert.Equal("Rest", res.GetString("مانده"));
                // Handled with no Value gives back the name itself, not the table's translation.
                Assert.Equal("حساب", res.GetString("حساب"));
                // Icons go through the same event with Type set to Icon, and the handler's object
                // is returned as the same instance.
                Assert.Same(icon, res.GetIcon("account"));
                // Unhandled: the table answers.
                Assert.Equal("Code", res.GetString("كد"));
            }
            finally { res.GetResource -= handler; }
        }
        #endregion

        #region Rial and letters
        [Fact]
        public void TranslateRialTo_SwapsTheWordThenCorrectPersianLetterRuns()
        {
            try
            {
                // The assertions show 1 swapping ريال for دلار, 3 for يوان and 2 for یورو; 0 is
                // set again in finally.
                res.TranslateRialTo(1);
                Assert.Equal("5000 دلار", res.GetString("{0} ريال", 5000));
                res.TranslateRialTo(3);
                // Only the whole word is swapped.
                Assert.Equal("يوان ريالي", res.GetString("ريال ريالي"));
                res.TranslateRialTo(2);
                // The corrector runs after the swap, turning the Arabic ي in the swapped word into
                // Persian ی, which is why the expected text has ی.
                ResourceMgr.CorrectPersianLetter = s => s.Replace('ي', 'ی');
                Assert.Equal("یورو", res.GetString("ريال"));
            }
            finally
            {
                res.TranslateRialTo(0);
                // Cleared so later lookups are not rewritten.
                ResourceMgr.CorrectPersianLetter = null;
            }
        }
        #endregion

        #region Reverse lookup
        [Fact]
        public void GetStringKey_GivesTheKeyOfATranslatedTextOrTheKeyItself()
        {
            // The English text Balance: maps back to its Persian key, and the key comes back
            // without the colon.
            Assert.Equal("مانده", res.GetStringKey("Balance:"));
            // Text given as the key comes back unchanged.
            Assert.Equal("مانده", res.GetStringKey("مانده"));
        }
        #endregion

        #region Icons and images
        [Fact]
        public void GetIcon_FromIconsThroughTheFirstAlias()
        {
            Assert.IsType<Bitmap>(res.GetIcon("calculator"));
            // The first alias set for a name is kept, so the second call does not point ماشین حساب
            // at the missing icon.
            res.SetIconName("ماشین حساب", "calculator");
            res.SetIconName("ماشین حساب", "no such icon");
            Assert.IsType<Bitmap>(res.GetIcon("ماشین حساب"));
            Assert.Null(res.GetIcon("no such icon"));
        }

        [Fact]
        public void GetImage_GivesABankLogo()
        {
            Assert.IsType<Bitmap>(res.GetImage("ملت"));
            Assert.Null(res.GetImage("no such image"));
        }
        #endregion

        #region Application logo
        [Fact]
        public void SetApplicationLogo_WritesTheLogoAttribute()
        {
            // SetApplicationLogo rewrites App.Config in the output folder, so the file is saved
            // here and written back in finally.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App.Config");
            string before = File.ReadAllText(path);
            try
            {
                foreach (string name in new[] { "ملت", "سامان" })
                {
                    res.SetApplicationLogo(name);
                    var x = new XmlDocument();
                    x.Load(path);
                    // Reads the logo attribute of the first Application element.
                    Assert.Equal(name, x.GetElementsByTagName("Application")[0].Attributes["logo"].Value);
                }
            }
            finally { File.WriteAllText(path, before); }
        }
        #endregion
    }
}
