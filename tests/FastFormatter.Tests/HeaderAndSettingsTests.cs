/*
 * Exercises Header.Insert on a single file and the static Settings class directly, without a host.
 * The tests cover inserting, keeping and replacing a header block, keeping a code page 1252 file's
 * encoding, finding an older header with a user expression, the round trip of the settings through
 * FFSettings.xml, and when the header expression is validated. Settings is static, so the tests
 * set the fields they depend on before they act.
 */
using System.IO;
using Xunit;

namespace FastFormatter.Tests
{
    public class HeaderAndSettingsTests
    {
        private static string NewFile(string folder, string text)
        {
            // The file sits in the subfolder Sub, so [RelativePath] has a folder part to show.
            string file = Path.Combine(folder, "Sub", "H.cs");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void HeaderIsInsertedThenLeftUnchangedThenEdited()
        {
            // The root ends in a separator, and against it [RelativePath] comes out as Sub/H.cs.
            string folder = TestSupport.NewFolder() + Path.DirectorySeparatorChar;
            string file = NewFile(folder, "class H {}\n");
            Settings.RegExpressionFlag = false;
            Settings.HeaderTemplate = "File: [FileName]\r\nPath: [RelativePath]";
            Header header = new Header();

            Assert.True(header.Insert(file, folder));
            Assert.Equal("header inserted...", header.StatusMessage);
            // Each template line gets "// " in front and sits between the tag lines with CRLF
            // endings. The original text follows unchanged with its bare \n.
            Assert.Equal("// <fileheader>\r\n// File: H.cs\r\n// Path: Sub/H.cs\r\n// </fileheader>\r\nclass H {}\n", File.ReadAllText(file));

            // A second insert with the same template still returns true but reports that nothing
            // changed.
            Assert.True(header.Insert(file, folder));
            Assert.Equal("header not changed...", header.StatusMessage);

            Settings.HeaderTemplate = "File: [FileName]";
            // A shorter template replaces the existing block rather than adding a second one.
            Assert.True(header.Insert(file, folder));
            Assert.Equal("header edited...", header.StatusMessage);
            Assert.Equal("// <fileheader>\r\n// File: H.cs\r\n// </fileheader>\r\nclass H {}\n", File.ReadAllText(file));
        }

        [Fact]
        public void AFileInTheAnsiCodePageKeepsItsBytes()
        {
            string folder = TestSupport.NewFolder() + Path.DirectorySeparatorChar;
            string file = NewFile(folder, "");
            // In code page 1252, é is a single byte. Reading the file back in that page checks
            // that Insert kept the encoding of the rest of the text.
            System.Text.Encoding ansi = System.Text.Encoding.GetEncoding(1252);
            File.WriteAllText(file, "// caf\u00E9\n", ansi);
            Settings.RegExpressionFlag = false;
            Settings.HeaderTemplate = "File: [FileName]";

            Assert.True(new Header().Insert(file, folder));
            Assert.Equal("// <fileheader>\r\n// File: H.cs\r\n// </fileheader>\r\n// caf\u00E9\n", File.ReadAllText(file, ansi));
        }

        [Fact]
        public void TheUserRegularExpressionFindsAnotherHeader()
        {
            string folder = TestSupport.NewFolder() + Path.DirectorySeparatorChar;
            string file = NewFile(folder, "// Copyright old\r\nclass H {}\n");
            Settings.HeaderTemplate = "New";
            Settings.HeaderRegExpression = "^// Copyright.*\\n";
            Settings.RegExpressionFlag = true;

            Header header = new Header();
            Assert.True(header.Insert(file, folder));
            Assert.Equal("header edited...", header.StatusMessage);
            Assert.Equal("// <fileheader>\r\n// New\r\n// </fileheader>\r\nclass H {}\n", File.ReadAllText(file));
        }

        [Fact]
        public void SettingsWrittenByTheFormatterAreReadBack()
        {
            Settings.HeaderTemplate = "<b> & [FileName]";
            Settings.InsertHeaderFlag = true;
            Settings.HeaderRegExpression = "^// old$";
            Settings.RegExpressionFlag = false;
            // The test relies on the Formatter constructor saving the current settings to
            // FFSettings.xml under the local application data folder.
            new Formatter(null);

            string settingsFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FF", "FFSettings.xml");
            string xml = File.ReadAllText(settingsFile);
            // Flags are stored as the text True or False.
            Assert.Contains("<InsertHeader>True</InsertHeader>", xml);
            Assert.Contains("<UseRegularExpression>False</UseRegularExpression>", xml);

            // Every field is set to the opposite value first, so ReadSettings must restore each
            // one from the file.
            Settings.HeaderTemplate = "";
            Settings.InsertHeaderFlag = false;
            Settings.HeaderRegExpression = "";
            Settings.RegExpressionFlag = true;
            Settings.ReadSettings();
            Assert.Equal("<b> & [FileName]", Settings.HeaderTemplate);
            Assert.True(Settings.InsertHeaderFlag);
            Assert.Equal("^// old$", Settings.HeaderRegExpression);
            Assert.False(Settings.RegExpressionFlag);
        }

        [Fact]
        public void TheRegularExpressionIsCheckedOnlyWhenBothFlagsAreOn()
        {
            Settings.HeaderRegExpression = "(";
            Settings.InsertHeaderFlag = true;
            Settings.RegExpressionFlag = false;
            // With the regular-expression flag off, even the invalid pattern "(" passes, because
            // it is not checked.
            Assert.True(Settings.ValidateHeaderRegExpression());

            Settings.RegExpressionFlag = true;
            Assert.False(Settings.ValidateHeaderRegExpression());
            // A blank pattern is rejected too, although " " would compile as a regular expression.
            Settings.HeaderRegExpression = " ";
            Assert.False(Settings.ValidateHeaderRegExpression());
            Settings.HeaderRegExpression = "^// old$";
            Assert.True(Settings.ValidateHeaderRegExpression());
        }
    }
}
