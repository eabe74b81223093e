/*
 * Looks up localized text and images, first through an optional GetResource event handler, then
 * through a culture-specific ResourceSet loaded by SetCulture, then through the Icons or Images
 * tables. For strings, an in-memory table filled by RegisterString is checked first and, on a hit,
 * no other source is consulted. Keys are normalized by CorrectSourceString, and GetString applies
 * it repeatedly to peel punctuation off until a key matches, then splices the translation back
 * into the untouched surrounding text. Every string result then gets format arguments, the
 * currency word swap chosen by TranslateRialTo and the optional CorrectPersianLetter hook, in that
 * order. Until SetCulture succeeds, rs is null and only registered strings, handlers and the
 * fallback tables answer.
 */
using System;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Resources;
using System.Globalization;
using System.Collections;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;

namespace Solvorio.Resource
{
    public class ResourceMgr
    {
        /// <summary>
        /// Shared instance, created on the first call to Instance().
        /// </summary>
        private static ResourceMgr instance;
        private ResourceManager mgr;
        /// <summary>
        /// Null before SetCulture, after it fails, or when that culture has no set; every rs-based
        /// lookup is then skipped.
        /// </summary>
        private ResourceSet rs;
        /// <summary>
        /// Maps requested icon names to replacement names; only GetIcon reads it.
        /// </summary>
        private Dictionary<string, string> iconNames;

        public static ResourceMgr Instance() => instance ?? (instance = new ResourceMgr());
        private ResourceMgr()
        {
        }

        #region Change Culture
        public void SetCulture(CultureInfo culture)
        {
            try
            {
                mgr = new ResourceManager("Solvorio.Resource.Resource", GetType().Assembly);
                // With tryParents false, only the exact culture is loaded, with no fallback to
                // parent cultures.
                rs = mgr.GetResourceSet(culture, true, false);
            }
            catch
            {
                rs = null;
            }
        }
        #endregion

        #region CorrectSourceString
        /// <summary>
        /// Applied to every GetString result as its final step.
        /// </summary>
        public static Func<string, string> CorrectPersianLetter = null;

        /// <summary>
        /// Group 2 captures each run of literal text outside braces; for "Total {0} items" it
        /// yields "Total " and " items".
        /// </summary>
        private static readonly Regex _PlaceHolderSplitterRegExp = new Regex(@"(^|})([^{]+)");
        /// <summary>
        /// Matches the rial word only as a whole word bounded by spaces or string edges; groups 1
        /// and 3 put the bounding spaces back on replacement.
        /// </summary>
        private static readonly Regex _RialRegExp = new Regex(@"(^| )(ريال)($| )");
        
        /// <summary>
        /// 0 leaves text as is; 1, 2 and 3 swap the rial word for dollar, euro or yuan in
        /// GetString.
        /// </summary>
        private static int _RialTo = 0;
        /// <summary>
        /// Static and keyed by normalized source, so it is shared process-wide and the first
        /// registration of a key wins.
        /// </summary>
        private static readonly Dictionary<string, string> _memoryDic = new Dictionary<string, string>();

        #region CorrectSourceString
        /// <summary>
        /// Strips at most one leading and one trailing listed character per call, trimming after
        /// each; "(Name):" becomes "Name)". Null or empty input returns null.
        /// </summary>
        public static string CorrectSourceString(string src)
        {
            if (string.IsNullOrEmpty(src)) return null;
            src = src.Trim();
            if (src.EndsWith("+") || src.EndsWith("-") || src.EndsWith("=") || src.EndsWith(":") || src.EndsWith(".") || src.EndsWith("،") || src.EndsWith("[") || src.EndsWith("]") || src.EndsWith("(") || src.EndsWith(")") || src.EndsWith(@"\r") || src.EndsWith(@"\n"))
                src = src.Substring(0, src.Length - 1).Trim();
            if (src.StartsWith("+") || src.StartsWith("-") || src.StartsWith("=") || src.StartsWith(":") || src.StartsWith(".") || src.StartsWith("،") || src.StartsWith("[") || src.StartsWith("]") || src.StartsWith("(") || src.StartsWith(")") || src.StartsWith(@"\r") || src.StartsWith(@"\n"))
                src = src.Substring(1).Trim();
            return src;
        }
        #endregion

        #region Register Translate String
        public void TranslateRialTo(int target) { _RialTo = target; }

        public void RegisterString(string src, string dst)
        {
            src = CorrectSourceString(src);
            if (!_memoryDic.ContainsKey(src)) _memoryDic.Add(src, dst);
        }
        #endregion
        #endregion

        #region GetString
        public event EventHandler<GetResourceEventArgs> GetResource;

        public string GetString(string src) => GetString(src, null);
        public string GetString(string src, params object[] args)
        {
            if (src == null || src.Trim().Equals("")) return src;
            string ret = "", given = src;
            if (_memoryDic.TryGetValue(CorrectSourceString(src), out string mem))
            {
                // Replacing only the trimmed text keeps the caller's outer whitespace: "  Save "
                // with "Store" gives "  Store ". An empty registered value leaves ret empty, so
                // the input comes back.
                if (!string.IsNullOrEmpty(mem)) ret = src.Replace(src.Trim(), mem.Trim());
            }
            else
            {
                GetResourceEventArgs e = null;
                if (GetResource != null)
                {
                    e = new GetResourceEventArgs(EResourceType.String, src);
                    GetResource(this, e);
                    // A handled event wins; the resource set is consulted only when no handler set
                    // Handled.
                    if (e.Handled) ret = Convert.ToString(e.Value);
                }

                if (rs != null && e?.Handled != true)
                {
                    try
                    {
                        ret = rs.GetString(src);
                        if (string.IsNullOrEmpty(ret))
                        {
                            // i know its weard code but this is correct for persian and farsi view
                            src = src.Replace('ی', 'ي').Replace('ک', 'ك');
                            // src stays converted from here on, so every later splice and the
                            // placeholder pass work on the converted text.
                            ret = rs.GetString(src);
                        }
                        if (string.IsNullOrEmpty(ret))
                        {
                            // Peels one layer of markers per pass until a key hits or
                            // normalization stops changing the text; for "Name:" the key "Name" is
                            // tried and its translation replaces "Name", keeping the colon.
                            string s = src, x = CorrectSourceString(src) ?? "";
                            while (!x.Equals(s))
                            {
                                ret = rs.GetString(x);
                                if (!string.IsNullOrEmpty(ret))
                                {
                                    ret = src.Replace(x, ret);
                                    break;
                                }
                                s = x;
                                x = CorrectSourceString(s) ?? "";
                            }
                        }
                        else ret = src.Replace(src.Trim(), ret.Trim());

                        // Each literal segment around placeholders must translate; if any segment
                        // fails, ret stays empty and the input is returned.
                        if (string.IsNullOrEmpty(ret) && src.Contains("{0}"))
                        {
                            string s = src;
                            bool allFound = true;
                            foreach (Match m in _PlaceHolderSplitterRegExp.Matches(s))
                            {
                                string x = m.Groups[2].Value;
                                string y = rs.GetString(x);
                                if (string.IsNullOrEmpty(y))
                                {
                                    string ss = x, xx = CorrectSourceString(x) ?? "";
                                    while (!xx.Equals(ss))
                                    {
                                        y = rs.GetString(xx);
                                        if (!string.IsNullOrEmpty(y)) break;
                                        ss = xx;
                                        xx = CorrectSourceString(ss) ?? "";
                                    }
                                }
                                if (string.IsNullOrEmpty(y))
                                {
                                    allFound = false;
                                    break;
                                }

                                // Segments are swapped trimmed, so spaces beside the placeholders
                                // survive.
                                s = s.Replace(x.Trim(), y.Trim());
                            }
                            if (allFound) ret = s;
                        }
                    }
                    catch { }
                }
            }
            // given holds the input from before the letter substitution, so an untranslated string
            // comes back exactly as passed.
            if (string.IsNullOrEmpty(ret)) ret = given;

            if (args?.Length > 0)
            {
                // A format error, such as too few arguments, leaves the text unformatted instead
                // of throwing.
                try { ret = string.Format(ret, args); }
                catch { }
            }
            // Runs after formatting, so the rial word inside inserted arguments is also swapped.
            switch (_RialTo)
            {
                case 1:
                    ret = _RialRegExp.Replace(ret, "$1" + "دلار" + "$3");
                    break;
                case 2:
                    ret = _RialRegExp.Replace(ret, "$1" + "يورو" + "$3");
                    break;
                case 3:
                    ret = _RialRegExp.Replace(ret, "$1" + "يوان" + "$3");
                    break;
            }
            if (CorrectPersianLetter != null) ret = CorrectPersianLetter(ret);
            return ret;
        }
        /// <summary>
        /// Reverse lookup: returns the normalized key for text that is either a key or the value of
        /// an entry, or null.
        /// </summary>
        public string GetStringKey(string str)
        {
            if (rs == null || str == null) return null;
            // If the table holds str as a key mapped to different text, str is taken to be a key itself.
            if (rs.GetString(str) is string v && CorrectSourceString(v) != CorrectSourceString(str))
                return CorrectSourceString(str);
            // Linear scan of the whole set; the first entry whose normalized value equals the
            // normalized input decides the result.
            foreach (DictionaryEntry d in rs) if (CorrectSourceString(Convert.ToString(d.Value)) == CorrectSourceString(str)) return CorrectSourceString(Convert.ToString(d.Key));
            return null;
        }
        #endregion

        #region Resource
        public Image GetIcon(string name)
        {
            // The alias is applied before the event, so handlers and both tables see the
            // replacement name.
            if (iconNames != null && iconNames.ContainsKey(name)) name = iconNames[name];
            if (GetResource != null)
            {
                GetResourceEventArgs e = new GetResourceEventArgs(EResourceType.Icon, name);
                GetResource(this, e);
                if (e.Handled) return (Image)e.Value;
            }

            Bitmap b = null;
            if (rs != null)
            {
                // A missing entry or a non-Bitmap object leaves b null, which triggers the Icons
                // fallback.
                try { b = (Bitmap)(rs.GetObject(name)); }
                catch { b = null; }
            }

            if (b == null)
            {
                try { b = (Bitmap)(Icons.ResourceManager.GetObject(name)); }
                catch { b = null; }
            }
            return b;
        }
        /// <summary>
        /// Same order as GetIcon (event, resource set, then the Images table), but no icon aliases
        /// are applied.
        /// </summary>
        public Image GetImage(string name)
        {
            if (GetResource != null)
            {
                GetResourceEventArgs e = new GetResourceEventArgs(EResourceType.Image, name);
                GetResource(this, e);
                if (e.Handled) return (Image)e.Value;
            }

            Bitmap b = null;
            if (rs != null)
            {
                try { b = (Bitmap)(rs.GetObject(name)); }
                catch { b = null; }
            }

            if (b == null)
            {
                try { b = (Bitmap)(Images.ResourceManager.GetObject(name)); }
                catch { b = null; }
            }
            return b;
        }

        public void SetIconName(string oldName, string newName)
        {
            if (iconNames == null) iconNames = new Dictionary<string, string>();
            // The first mapping for a name wins; later calls with the same oldName are ignored.
            if (!iconNames.ContainsKey(oldName)) iconNames.Add(oldName, newName);
        }

        /// <summary>
        /// Stores the name in the logo attribute of the first Application element in App.Config
        /// beside the executable, saving only when the value changes; any error is swallowed.
        /// </summary>
        public void SetApplicationLogo(string name)
        {
            try
            {
                var appConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App.Config");
                if (File.Exists(appConfigPath))
                {
                    var doc = new XmlDocument();
                    doc.Load(appConfigPath);

                    XmlNodeList elemList = doc.GetElementsByTagName("Application");
                    if (elemList.Count > 0)
                    {
                        if (elemList[0].Attributes["logo"] == null)
                        {
                            XmlAttribute attr = doc.CreateAttribute("logo");
                            attr.Value = name;
                            elemList[0].Attributes.Append(attr);
                            doc.Save(appConfigPath);
                        }
                        else if (elemList[0].Attributes["logo"].Value != name)
                        {
                            elemList[0].Attributes["logo"].Value = name;
                            doc.Save(appConfigPath);
                        }
                    }
                }
            }
            catch { }
        }
        #endregion
    }
    /// <summary>
    /// Tells GetResource handlers which kind of resource is requested and how Value will be cast.
    /// </summary>
    public enum EResourceType
    {
        String,
        Icon,
        Image
    }
}
