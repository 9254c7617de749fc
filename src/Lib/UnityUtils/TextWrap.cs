using System.Text;
using UnityEngine;

namespace Lib.UnityUtils
{
    /// <summary>
    /// Wraps the TextMesh text on this object so that no line is longer than maxLineLength
    /// characters, breaking at spaces. Line breaks already in the text are kept; a word longer
    /// than a line gets a line of its own.
    /// </summary>
    public class TextWrap : MonoBehaviour
    {
        public int maxLineLength = 40;

        public void Update()
        {
            TextMesh textMesh = GetComponent<TextMesh>();
            if (string.IsNullOrEmpty(textMesh.text))
            {
                return;
            }

            StringBuilder wrapped = new StringBuilder();
            string[] paragraphs = textMesh.text.Split('\n');
            for (int p = 0; p < paragraphs.Length; p++)
            {
                if (p > 0)
                {
                    wrapped.Append('\n');
                }

                int lineLength = 0;
                foreach (string word in paragraphs[p].Split(' '))
                {
                    if (word.Length == 0)
                    {
                        continue;
                    }
                    if (lineLength > 0 && lineLength + 1 + word.Length > maxLineLength)
                    {
                        wrapped.Append('\n');
                        lineLength = 0;
                    }
                    else if (lineLength > 0)
                    {
                        wrapped.Append(' ');
                        lineLength++;
                    }
                    wrapped.Append(word);
                    lineLength += word.Length;
                }
            }

            string result = wrapped.ToString();
            if (result != textMesh.text)
            {
                textMesh.text = result;
            }
        }
    }
}
