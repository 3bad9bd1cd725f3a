using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace RichTextSubstringHelper
{
	// Rich text (<b>, <i>, <color=..>, <size=..>) counted by the characters that show.
	public static class StringExt
	{
		internal static readonly Regex Tag = new Regex(@"<(/?)(b|i|color|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		public static int RichTextLength(string text)
		{
			return Tag.Replace(text, string.Empty).Length;
		}
	}

	// Cuts a rich text after a number of shown characters, closing the tags still open there
	// (for a typewriter effect that never shows half a tag).
	public class RichTextSubStringMaker
	{
		private readonly string fullText;

		public RichTextSubStringMaker(string fullText)
		{
			this.fullText = fullText;
		}

		public string ConsumeAndGetRichTextUpto(int visibleCount)
		{
			var result = new StringBuilder();
			var openTags = new Stack<string>();
			int shown = 0;
			int i = 0;
			while (i < fullText.Length)
			{
				Match tag = StringExt.Tag.Match(fullText, i);
				if (tag.Success && tag.Index == i)
				{
					if (shown >= visibleCount) break;
					string name = tag.Groups[2].Value.ToLowerInvariant();
					if (tag.Groups[1].Value == "/")
					{
						if (openTags.Count > 0) openTags.Pop();
					}
					else if (name != "quad")
					{
						openTags.Push(name);
					}
					result.Append(tag.Value);
					i += tag.Length;
					continue;
				}
				if (shown >= visibleCount) break;
				result.Append(fullText[i]);
				shown++;
				i++;
			}
			while (openTags.Count > 0)
			{
				result.Append("</").Append(openTags.Pop()).Append('>');
			}
			return result.ToString();
		}
	}
}
