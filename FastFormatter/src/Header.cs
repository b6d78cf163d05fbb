/*
 * Prepends, or replaces in place, a comment block wrapped in <fileheader> markers in a source
 * file, and reports the outcome through StatusMessage. Insert reads the whole file with
 * GetFileText, which also records its encoding in fileEncoding. It then builds the new block from
 * the settings template through ReplaceKeywords, AddCommentMarkers and CreateHeaderText. FindMatch
 * locates any old block, and the file is rewritten in the recorded encoding. The read must finish
 * before the writer opens, because the writer truncates the file.
 */
namespace FastFormatter
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Summary description for Header.
    /// </summary>
    internal class Header
    {
        private string statusMessage;
        /// <summary>
        /// Set by GetFileText and read by Insert when it reopens the file for writing, so
        /// GetFileText must run first in each Insert.
        /// </summary>
        private Encoding fileEncoding;

        internal Header()
        {
            this.statusMessage = "";
        }

        internal string StatusMessage
        {
            get { return statusMessage; }
        }

        internal bool Insert(string fileName, string projectPath)
        {
            // Preset to the failure text so that a caught exception's message is appended to it,
            // giving "unable to insert header..." followed by that message.
            statusMessage = "unable to insert header...";
            bool isSuccess = false;
            
            try
            {
                string headerText = Header.CreateHeaderText(fileName, projectPath);
                string fileText = this.GetFileText(fileName);
                Match match = FindMatch(fileText);

                // Opened only after the whole text is in memory: with append false the file is
                // truncated here and rebuilt from fileText.
                using (StreamWriter stream = new StreamWriter(fileName, false, this.fileEncoding))
                {
                    if (match.Success)
                    {
                        // An exact comparison, so a template containing [Date] produces a
                        // different block on a later day and the header counts as edited.
                        if (match.Value.Equals(headerText))
                        {
                            // Written back even when unchanged, because the writer has already
                            // truncated the file.
                            stream.Write(fileText);
                            statusMessage = "header not changed...";
                        }
                        else
                        {
                            // Replace swaps every occurrence of the matched text, not only the
                            // first.
                            fileText = fileText.Replace(match.Value, headerText);
                            stream.Write(fileText);
                            statusMessage = "header edited...";
                        }
                    }
                    else
                    {
                        stream.Write(headerText + fileText);
                        statusMessage = "header inserted...";
                    }
                }

                isSuccess = true;
            }

            catch(Exception exception)
            {
                statusMessage += exception.Message;
            }

            return isSuccess;
        }

        private static Match FindMatch(string fileText)
        {
            // If we don't find the 'normal' C#/C++ comment, try the users header
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled;
            // Matches from a // line containing <fileheader> to the line "// </fileheader>" and
            // its line break. The two unescaped dots take the space after // and the \r before \n,
            // which is exactly how CreateHeaderText ends a block. [\s\S]* is greedy, so the match
            // runs to the last closing line in the file.
            string pattern = "^//.*\\<fileheader\\>[\\s\\S]*^//.</fileheader>.\\n";
            Regex regex = new Regex(pattern, options);
            Match match = regex.Match(fileText);
                    
            // The user's expression is tried only when the built-in one fails and the setting is
            // on, and it is compiled with the same options.
            if (!match.Success && Settings.RegExpressionFlag)
            {
                pattern = Settings.HeaderRegExpression;
                regex = new Regex(pattern, options);
                match = regex.Match(fileText);
            }
            return match;
        }

        private static string AddCommentMarkers(string headerText)
        {
            char[] separators = {'\r', '\n'};
            // Splits on \r and \n alike and drops blank lines, so the template "A\r\n\r\nB" yields
            // just the two lines A and B.
            string[] lines = headerText.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            string commentedText = "";
            foreach(string line in lines)
            {
                commentedText += "// " + line + "\r\n";
            }
            return commentedText;
        }

        private static string CreateHeaderText(string fileName, string projectPath)
        {
            string text = ReplaceKeywords(fileName, projectPath);
            text = AddCommentMarkers(text);

            // Remove the last carriage return/new line because the match text ends there
            if (text.EndsWith("\r\n"))
                text = text.Remove(text.LastIndexOf("\r\n"));

            // For the template "A\nB" the text is now "// A\r\n// B", giving "//
            // <fileheader>\r\n// A\r\n// B\r\n// </fileheader>\r\n".
            return String.Format("// <fileheader>\r\n{0}\r\n// </fileheader>\r\n", text);
        }

        private static string ReplaceKeywords(string fileName, string projectPath)
        {
            // create the updated text
            string newText = Settings.HeaderTemplate;
            // Expects fileName to begin with projectPath and keeps whatever follows its first
            // projectPath.Length characters. A shorter fileName makes Substring throw, which
            // Insert reports as a failure.
            string relativePath = fileName.Substring(projectPath.Length);
            newText = newText.Replace("[FileName]", Path.GetFileName(fileName));
            newText = newText.Replace("[RelativePath]", relativePath);
            // The short date pattern follows the current culture.
            newText = newText.Replace("[Date]",(DateTime.Today).ToShortDateString());
            
            return newText;
        }

        private string GetFileText(string fileName)
        {
            // Stays null for a null fileName, while a missing file throws instead.
            string text = null;

            if (fileName != null)
            {
                if (File.Exists(fileName))
                {    
                    // Text that is not UTF-8 is read in the ANSI code page; Insert writes the file
                    // back in the encoding it was read in.
                    this.fileEncoding = new UTF8Encoding(false, true);
                    try
                    {
                        // The result is discarded because this read only probes the bytes: the
                        // UTF8Encoding built with throwOnInvalidBytes true throws on any invalid
                        // UTF-8 sequence.
                        File.ReadAllText(fileName, this.fileEncoding);
                    }
                    catch (DecoderFallbackException)
                    {
                        this.fileEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
                    }
                    // The third argument lets a byte order mark override the probed encoding,
                    // which is why CurrentEncoding is read back after ReadToEnd.
                    using (StreamReader stream = new StreamReader(fileName, this.fileEncoding, true))
                    {
                        text = stream.ReadToEnd();
                        this.fileEncoding = stream.CurrentEncoding;
                        stream.Close();
                    }
                }
                else
                {
                    // Insert catches this and appends the message to its status text.
                    throw new Exception("The file does not exist. It may have been moved, renamed or deleted...");
                }
            }

            return text;
        }
    }
}
