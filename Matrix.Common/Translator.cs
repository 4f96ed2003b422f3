using System.Globalization;

namespace Matrix.Common
{
    /// <summary>
    /// Turns a program's English text into the user's language. A text carries the number of its
    /// entry in the string tables; the source holds no string tables, so the text is given back in
    /// English, with its placeholders %1, %2 ... filled from the arguments.
    /// </summary>
    public class Translator
    {
        public virtual string Translate(string text, int number, params string[] args)
        {
            if (text == null || args == null)
                return text;

            // From the last placeholder down, so that %1 does not match the start of %10.
            for (var i = args.Length; i > 0; i--)
                text = text.Replace("%" + i.ToString(CultureInfo.InvariantCulture), args[i - 1]);
            return text;
        }
    }

    /// <summary>
    /// The translator that the suite's texts go through. A program may set its own at start.
    /// </summary>
    public static class TranslatorProvider
    {
        public static Translator Current { get; set; } = new Translator();
    }

    public static class TranslatorExtensions
    {
        public static string Translate(this string text)
        {
            return TranslatorProvider.Current.Translate(text, 0);
        }

        public static string Translate(this string text, int number, params string[] args)
        {
            return TranslatorProvider.Current.Translate(text, number, args);
        }

        public static string Translate(this string text, params string[] args)
        {
            return TranslatorProvider.Current.Translate(text, 0, args);
        }

        /// <summary>
        /// A text of the user interface (menus, labels), by the number of its entry.
        /// </summary>
        public static string TranslateUi(this string text, int number)
        {
            return TranslatorProvider.Current.Translate(text, number);
        }
    }
}
