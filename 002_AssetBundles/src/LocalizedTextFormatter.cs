/*
 * Builds a display price: the amount in millionths becomes a decimal string, or the raw price text
 * is stripped to digits and separators, and the currency prefix goes in front.
 */
using System;
using System.Globalization;
using System.Text;

public class LocalizedTextFormatter {
   public long Scale;
   /// <summary>
   /// Keeps only digits, rewritten as ASCII digits, and a fixed set of separator characters; two
   /// code points become a comma and a space.
   /// </summary>
   public static string FilterNumericText(string text) {
      StringBuilder builder = new StringBuilder();

      for(int index = 0; index < text.Length; ++index) {
         char ch = text[index];
         if (char.IsDigit(ch)) {
            builder.Append((char)(48 + (int)char.GetNumericValue(ch)));
         } else if (1643 == ch) {
            builder.Append(',');
         } else if (1644 == ch) {
            builder.Append(' ');
         } else if ('.' == ch || ',' == ch || '\'' == ch || 8217 == ch || ' ' == ch || 160 == ch || 8201 == ch || 8239 == ch) {
            builder.Append(ch);
         }
      }

      // Separators are trimmed from both ends, so "12.50." becomes "12.50".
      return ((object)builder).ToString().Trim(' ', '\u00a0', '\u2009', '\u202f', '.', ',', '\'', '’');
   }
   public string TagOrEmpty() {
      return this.Tag == null ? "" : this.Tag;
   }
   public string TagTextOrEmpty() {
      return this.Tag == null ? "" : this.Tag;
   }
   public string Caption = "";
   public string Description = "";
   public string Tag = "";
   public string RawValue = "";
   public string Prefix = "";
   public string Category = "inapp";
   public LocalizedTextFormatter() {
   }
   public string TagOrBlank() {
      return this.Tag == null ? "" : this.Tag;
   }
   public string JoinPrefixedSpaceRaw() {
      if (string.IsNullOrEmpty(this.RawValue)) {
         return "";
      }
      string scaledText = this.ScaledDecimalText();
      // Without a prefix, the unfiltered raw text is returned even when Scale is set.
      return scaledText.Length == 0 || string.IsNullOrEmpty(this.Prefix) ? (!string.IsNullOrEmpty(this.Prefix) ? this.Prefix + " " + this.RawValue : this.RawValue) : this.Prefix + " " + scaledText;
   }
   public string TagOrBlankAlt() {
      return this.Tag == null ? "" : this.Tag;
   }
   public string ScaledDecimalText() {
      // Scale 1990000 gives "1.99" and 2000000 gives "2"; zero or negative Scale uses the filtered
      // raw text.
      return this.Scale > 0L ? ((decimal)this.Scale / new decimal(1000000)).ToString("0.##", (IFormatProvider)CultureInfo.InvariantCulture) : FilterNumericText(this.RawValue);
   }
}
