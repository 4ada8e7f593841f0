/*
 * Holds the attribute names for text and font settings as string constants. All returns the value
 * of every public static string field through reflection, so a new constant joins All without
 * further changes.
 */
using System.Collections.Generic;
using System.Linq;

namespace Windmill.DataExchange.CAEdex
{
    public static class FontAttributeNames
    {
        public static IEnumerable<string> All => typeof(FontAttributeNames).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).Select(f => f.GetValue(null)).OfType<string>();

        public const string Font = ".font";
        public const string FontSize = ".fontSize";
        public const string Text = ".text";
        public const string TextColor = ".textColor";
        public const string TextRotation = ".textRotation";
        public const string TextHorizontalAlignment = ".textHorizontalAlignment";
        public const string TextVerticalAlignment = ".textVerticalAlignment";

    }
}
