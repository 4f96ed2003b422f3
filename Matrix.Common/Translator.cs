using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// Turns a program's English text into the user's language. A text carries the number of its
    /// entry in the string tables; the source holds no string tables, so the text is given back in
    /// English, with its placeholders %1, %2 ... filled from the arguments.
    /// </summary>
    public class Translator
    {
        /// <summary>Whether the language is written right to left; English is not.</summary>
        public virtual bool IsRightToLeft => false;

        /// <summary>The font family that printed texts take.</summary>
        public virtual string DefaultFont => "Arial";

        public virtual string Translate(string text, int number, params string[] args)
        {
            if (text == null || args == null)
                return text;

            // From the last placeholder down, so that %1 does not match the start of %10.
            for (var i = args.Length; i > 0; i--)
                text = text.Replace("%" + i.ToString(CultureInfo.InvariantCulture), args[i - 1]);
            return text;
        }

        /// <summary>The text through the current translator, its placeholders filled from the arguments.</summary>
        public static string Translate(string text, params string[] args)
        {
            return TranslatorProvider.Current.Translate(text, 0, args);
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
        /// The form that files importing this class with `using static` call by its simple name, which
        /// reaches no extension method: Translate("text", number, new[] { ... }).
        /// </summary>
        public static string Translate(string text, int number, IEnumerable<string> args = null)
        {
            return TranslatorProvider.Current.Translate(text, number, args?.ToArray());
        }

        /// <summary>
        /// A text that a control shows, such as a menu item's header with its access key after "_".
        /// </summary>
        public static string TranslateUi(string text, int number = 0)
        {
            return TranslatorProvider.Current.Translate(text, number);
        }

        /// <summary>
        /// The extension form for files that import only this class with `using static`
        /// ("text".TranslateUi()).
        /// </summary>
        public static string TranslateUi(this string text)
        {
            return TranslateUi(text, 0);
        }
    }

    /// <summary>
    /// TranslateUi as an extension ("text".TranslateUi()); TranslatorExtensions keeps the plain form,
    /// which files importing it with `using static` call by its simple name.
    /// </summary>
    public static class TranslatorUiExtensions
    {
        public static string TranslateUi(this string text, int number = 0)
        {
            return TranslatorExtensions.TranslateUi(text, number);
        }
    }
}
