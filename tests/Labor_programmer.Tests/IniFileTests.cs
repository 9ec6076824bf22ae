/*
 * xUnit tests of IniFileName, LanguageClass, formValues, formLanguage and fileOperator, each
 * working on files in a directory that belongs to one test instance. An IniFileName collects
 * Write, DeleteKey and EraseSection calls, and Update writes them to disk; a new IniFileName on
 * the same file then reads the result back. Language tables are written to a .lng file, edited on
 * disk and read again, and the forms are built in code with named controls, because values and
 * captions are stored and matched by control name. The directory is created in the constructor and
 * deleted with its files in Dispose.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CalriVia.IniFileName;
using Xunit;

public class IniFileTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for every test, so every test gets its own empty
    /// directory.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N"));

    public IniFileTests() { Directory.CreateDirectory(dir); }
    public void Dispose() { Directory.Delete(dir, true); }

    private string File(string name) { return Path.Combine(dir, name); }

    [Fact]
    public void IniWrittenInUtf8IsReadBack()
    {
        var ini = new IniFileName(File("a.ini"));
        ini.Write("Port", "name", "Zażółć gęślą jaźń");
        ini.Write("Port", "speed", 9600);
        // The values are written to disk only when Update runs; the second object reads what was
        // written.
        ini.Update();

        var back = new IniFileName(File("a.ini"));
        Assert.Equal("Zażółć gęślą jaźń", back.ReadString("Port", "name"));
        Assert.Equal(9600, back.ReadInteger("Port", "speed", 0));
        // A section that is not in the file gives the default value passed in.
        Assert.Equal(7, back.ReadInteger("Other", "speed", 7));
    }

    [Fact]
    public void IniInWindows1250IsRead()
    {
        // The file carries no encoding mark, but its code page 1250 text is still read back
        // unchanged.
        System.IO.File.WriteAllBytes(File("pl.ini"), Encoding.GetEncoding(1250).GetBytes("[S]\r\nname=Źdźbło łąki ŻÓŁW\r\n"));
        Assert.Equal("Źdźbło łąki ŻÓŁW", new IniFileName(File("pl.ini")).ReadString("S", "name"));
    }

    [Fact]
    public void SecuredIniIsEncryptedOnDiskAndReadBack()
    {
        // The "%security%" prefix makes the file encrypted on disk, so the plain value cannot be
        // found in its bytes.
        var ini = new IniFileName("%security%" + File("s.ini"));
        ini.Write("Key", "value", "secret text");
        ini.Update();

        Assert.DoesNotContain("secret", System.IO.File.ReadAllText(File("s.ini"), Encoding.GetEncoding(1250)));
        Assert.Equal("secret text", new IniFileName("%security%" + File("s.ini")).ReadString("Key", "value"));
    }

    [Fact]
    public void KeyIsNotFoundByItsFirstLetters()
    {
        System.IO.File.WriteAllText(File("k.ini"), "[S]\r\nab=2\r\na=1\r\ntitle1=x\r\ntitle=Main\r\n");
        var ini = new IniFileName(File("k.ini"));
        Assert.Equal("1", ini.ReadString("S", "a"));
        Assert.Equal("Main", ini.ReadString("S", "title"));
        Assert.Equal("2", ini.ReadString("S", "ab"));
        // Keys are matched by their whole name, so "t" matches neither "title" nor "title1" and
        // gives an empty string.
        Assert.Equal("", ini.ReadString("S", "t"));
    }

    [Fact]
    public void SectionKeysEndBeforeTheNextSection()
    {
        System.IO.File.WriteAllText(File("s.dev"), "[A]\r\na=1\r\n[B]\r\nb=1\r\n;note\r\nc=2\r\n[C]\r\nd=1\r\n");
        IniFileName.IniFileElement[] keys;
        var ini = new IniFileName(File("s.dev"));
        // The comment line ";note" is not counted, and the keys stop at [C], so section B has two
        // keys.
        Assert.Equal(2, ini.ReadSection("B", out keys));
        Assert.Equal(new[] { "b", "c" }, Array.ConvertAll(keys, k => k.Key));
        Assert.Equal(1, ini.ReadSection("C", out keys));
    }

    [Fact]
    public void LanguageTableIsWrittenTranslatedAndReadBack()
    {
        var form = new Form { Name = "Test" };
        var l = new LanguageClass();
        l.Append("hello", "Hello");
        l.Append("help", "First line");
        l.Append("help$1", "Second line");
        // Three entries are written under [TEST], the form's Name in upper case.
        Assert.Equal(3, l.LanguageDefaultFileSet(form, File("p.lng")));

        string text = System.IO.File.ReadAllText(File("p.lng"));
        Assert.Contains("[TEST]", text);
        System.IO.File.WriteAllText(File("p.lng"), text.Replace("=Hello", "=Dzień dobry").Replace("=Second line", "=Druga linia"));

        l.Append("bye", "Bye");
        // The count is 4 because "bye" was appended after the file was written; it keeps its
        // default text because the file has no value for it.
        Assert.Equal(4, l.LanguageSet(form, File("p.lng")));
        Assert.Equal("Dzień dobry", l["hello"]);
        // "help" and "help$1" come back joined with CRLF, and only the translated line changes.
        Assert.Equal("First line\r\nDruga linia", l["help"]);
        Assert.Equal("Bye", l["bye"]);
        // The table is also indexed by position in order of Append, so index 3 is "bye".
        Assert.Equal("Bye", l[3]);
        Assert.Equal(4, l.LanguageAlternateFileSet(form, File("q.lng")));
    }

    /// <summary>
    /// Builds a form whose text box, combo box and check box are found by name when values are
    /// saved or loaded.
    /// </summary>
    private static Form Settings(string text, string choice, bool check)
    {
        var f = new Form { Name = "Settings" };
        f.Controls.Add(new TextBox { Name = "textBox1", Text = text });
        var combo = new ComboBox { Name = "comboBox1" };
        combo.Items.AddRange(new object[] { "9600", "19200" });
        combo.Text = choice;
        f.Controls.Add(combo);
        f.Controls.Add(new CheckBox { Name = "checkBox1", Checked = check });
        return f;
    }

    [Fact]
    public void FormValuesAreSavedAndLoadedIntoAnotherForm()
    {
        new formValues(File("v.cfg")).Saving(Settings("127", "19200", true));

        Form other = Settings("", "9600", false);
        // Values are matched to the other form's controls by name, so different starting values
        // are replaced.
        new formValues(File("v.cfg")).Loading(other);
        Assert.Equal("127", other.Controls["textBox1"].Text);
        Assert.Equal("19200", other.Controls["comboBox1"].Text);
        Assert.True(((CheckBox)other.Controls["checkBox1"]).Checked);
    }

    [Fact]
    public void FormLanguageSavesCaptionsAndLoadsThem()
    {
        var f = new Form { Name = "Main" };
        f.Controls.Add(new Label { Name = "label1", Text = "Port" });
        f.Controls.Add(new CheckBox { Name = "checkBox1", Text = "Log" });
        f.Controls.Add(new Button { Name = "button1", Text = "Start" });
        Form g = f;
        var captions = new formLanguage(File("c.ini"));
        // Saves the Text of every control under the form's Name; the form is passed by ref.
        captions.Saving(ref g);

        var other = new Form { Name = "Main" };
        other.Controls.Add(new Label { Name = "label1" });
        other.Controls.Add(new CheckBox { Name = "checkBox1" });
        other.Controls.Add(new Button { Name = "button1" });
        Form h = other;
        // A second form with the same Name and the same control names gets the saved captions.
        captions.LoadingValues(ref h);
        Assert.Equal("Port", other.Controls["label1"].Text);
        Assert.Equal("Log", other.Controls["checkBox1"].Text);
        Assert.Equal("Start", other.Controls["button1"].Text);
    }

    [Fact]
    public void EachControlArrayKeepsItsText()
    {
        var form = new Form { Name = "Test" };
        Control[] first = { new Label { Name = "label7", Text = "One" } };
        Control[] second = { new Button { Name = "button7", Text = "Two" } };
        var c = new LanguageClass();
        // Each InitFromForm call keeps the texts of its own array, so reading the second array
        // does not replace the texts taken for the first.
        c.InitFromForm(form, ref first);
        c.InitFromForm(form, ref second);
        c.ChangingForm(form, ref second);
        Assert.Equal("Two", second[0].Text);
    }

    [Fact]
    public void CachedSectionFollowsDeleteEraseAndANewFile()
    {
        System.IO.File.WriteAllText(File("e.ini"), "[S]\r\na=1\r\nb=2\r\n[T]\r\nc=3\r\n");
        var ini = new IniFileName(File("e.ini"));
        Assert.Equal("1", ini.ReadString("S", "a"));
        // Deleting a key after a read must change the section already read, or Update would write
        // the old key back.
        Assert.True(ini.DeleteKey("S", "a"));
        ini.Write("S", "d", "4");
        // Erasing T and then writing to T leaves only the new key e in that section.
        Assert.True(ini.EraseSection("T"));
        ini.Write("T", "e", "5");
        ini.Update();

        var back = new IniFileName(File("e.ini"));
        Assert.Equal("", back.ReadString("S", "a"));
        Assert.Equal("4", back.ReadString("S", "d"));
        Assert.Equal("", back.ReadString("T", "c"));
        Assert.Equal("5", back.ReadString("T", "e"));
        // Key d was written only to S, so T must not hold it.
        Assert.Equal("", back.ReadString("T", "d"));

        System.IO.File.WriteAllText(File("f.ini"), "[S]\r\nz=9\r\n");
        // Assigning nameFile switches to another file, and the next read comes from that file, not
        // from the section read before.
        back.nameFile = File("f.ini");
        Assert.Equal("9", back.ReadString("S", "z"));
    }

    [Fact]
    public void KeysAddedAfterALastRowWithoutLineBreakAndALonePercentAreKept()
    {
        // The last row has no line break, so the key written after it has to start on a new line.
        System.IO.File.WriteAllText(File("n.ini"), "[S]\r\na=1");
        var ini = new IniFileName(File("n.ini"));
        ini.Write("S", "b", "2");
        ini.Write("T", "c", "3");
        ini.Update();
        var back = new IniFileName(File("n.ini"));
        Assert.Equal("1", back.ReadString("S", "a"));
        Assert.Equal("2", back.ReadString("S", "b"));
        Assert.Equal("3", back.ReadString("T", "c"));

        // A '%' inside the file name is kept as part of the name.
        var percent = new IniFileName(File("50%.ini"));
        percent.Write("S", "k", "v");
        percent.Update();
        Assert.Equal("v", new IniFileName(File("50%.ini")).ReadString("S", "k"));
    }

    [Fact]
    public void FilesAreWrittenByPlainNameAndReadAtAnOffset()
    {
        string saved = Environment.CurrentDirectory;
        try
        {
            Environment.CurrentDirectory = dir;
            byte[] data = { 1, 2, 3 };
            // A plain name is resolved against the current directory, which is set to the test
            // directory above.
            Assert.Equal(3, CalriVia.fileOperator.WriteToFile("plain.bin", ref data));
            byte[] back = new byte[5];
            // Reads into back from index 2 up to 5, so the first two places stay 0 and the count
            // read is 3.
            Assert.Equal(3, CalriVia.fileOperator.ReadFromFile("plain.bin", ref back, 2, 5));
            Assert.Equal(new byte[] { 0, 0, 1, 2, 3 }, back);

            char[] text = "a\ud83d\ude00".ToCharArray();
            // The three UTF-16 units, including the two halves of the surrogate pair, are written
            // as UTF-16 and counted as 3.
            Assert.Equal(3, CalriVia.fileOperator.WriteToFile("plain.txt", ref text));
            Assert.Equal("a\ud83d\ude00", System.IO.File.ReadAllText(File("plain.txt"), Encoding.Unicode));
        }
        finally
        {
            // Restoring the directory in finally keeps later tests from running in a directory
            // that Dispose deletes.
            Environment.CurrentDirectory = saved;
        }
    }
}
