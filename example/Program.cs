/*
 * Drives the shared ResourceMgr from a console with English as the culture. It prints Persian
 * texts translated through Translate and GetString, registers one translation, swaps the rial
 * word, then looks up a key, an aliased icon and a bank image. Last, it sets the application logo
 * and prints the App.Config that call rewrote.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using Solvorio.Resource;

namespace Example
{
    // A caller as the accounting program uses the library.
    internal static class Program
    {
        /// <summary>
        /// Missing images print as "null" instead of throwing on Width.
        /// </summary>
        private static string Size(Image i) => i == null ? "null" : i.Width + "x" + i.Height;

        private static void Main()
        {
            var res = ResourceMgr.Instance();
            res.SetCulture(new CultureInfo("en"));
            Console.WriteLine("جمع".Translate());
            Console.WriteLine("مانده:".Translate());
            Console.WriteLine("ذخیره شد".Translate());
            Console.WriteLine("سند {0} در حساب {1} ثبت شد".Translate(12, "1010"));

            res.RegisterString("بانک", "Bank");
            Console.WriteLine(res.GetString("بانک"));
            res.TranslateRialTo(1);
            Console.WriteLine(res.GetString("{0} ريال", 5000));
            res.TranslateRialTo(0);

            Console.WriteLine(res.GetStringKey("Total"));
            res.SetIconName("receipt", "rcv");
            Console.WriteLine("icon receipt: " + Size(res.GetIcon("receipt")));
            Console.WriteLine("image ملت: " + Size(res.GetImage("ملت")));

            res.SetApplicationLogo("ملت");
            Console.WriteLine(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App.Config")));
        }
    }
}
