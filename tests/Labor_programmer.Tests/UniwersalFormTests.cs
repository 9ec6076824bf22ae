using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalriVia;
using CalriVia.FastComClass;
using Labor_programmer;
using Xunit;

public class UniwersalFormTests : IDisposable
{
    /// <summary>
    /// Eleven field lines: nine valid ones and two, bad and noaddr, that the form should reject
    /// with a message.
    /// </summary>
    const string Dev =
        "[ENGLISH]\nwindows=1\ntitle=Thermostat - settings\n" +
        "t16=edit,0x0010,Set point,C,5,35,0.1,1,,\n" +
        "h16=edith,0x0011,Flags\n" +
        "l32=editl,0x0012,Counter\n" +
        "f32=editf,0x0014,Temperature\n" +
        "d64=editd,0x0016,Energy\n" +
        "mode=combo,0x001A,Mode,,,,,,0:Off|1:Heat|2:Cool,\n" +
        "pump=coil,0x0005,Pump\n" +
        "alarm=bit,0x001B,Alarm,,,,,,0x0004,\n" +
        "level=edit,0x001C,Level,,,,,,,RA\n" +
        "bad=meter,0x0001,Unknown\n" +
        "noaddr=edit,,No address\n";

    readonly DeviceStandIn device = new DeviceStandIn("COM9", 17, "THERMO", "000000000000");
    readonly FastComClass port = new FastComClass();
    readonly string devFile;

    public UniwersalFormTests()
    {
        devFile = Path.Combine(device.Ports, "THERMO.dev");
        File.WriteAllText(devFile, Dev);
        port.SetName("COM9");
        port.baudRate = 9600;
        port.Open();
    }

    public void Dispose()
    {
        port.Close();
        device.Dispose();
    }

    /// <summary>
    /// Every reply must carry a valid CRC16, so a corrupted exchange fails the test here rather
    /// than in a later assert.
    /// </summary>
    BufferT<byte> Exchange(BufferT<byte> q)
    {
        BufferT<byte> r = DeviceStandIn.Exchange(port, q);
        Assert.True(r.VerifyCrc16());
        return r;
    }

    /// <summary>
    /// Builds a function 16 frame: slave, function, start register, word count, byte count (two per
    /// word), the words, then the CRC.
    /// </summary>
    void WriteRegisters(int register, params int[] words)
    {
        var q = new BufferT<byte>();
        q.PutByte(17); q.PutByte(16); q.PutInt16(register); q.PutInt16(words.Length); q.PutByte(2 * words.Length);
        foreach (int w in words) q.PutInt16(w);
        q.PutCrc16();
        Exchange(q);
    }

    /// <summary>
    /// Reads one holding register with function 3; the value sits at byte offset 3, after the
    /// address, function and byte-count bytes.
    /// </summary>
    int ReadRegister(int register)
    {
        var q = new BufferT<byte>();
        q.PutModbusQuestion(17, 3, register, 1);
        return Exchange(q).GetInt16(3);
    }

    /// <summary>
    /// A readonly field cannot be passed by ref, so a local copy of the reference goes to the
    /// constructor.
    /// </summary>
    UniwersalForm Open(out int counter, out string messages)
    {
        counter = 0;
        messages = "";
        FastComClass p = port;
        return new UniwersalForm(ref p, 17, devFile, "", "ENGLISH", true, ref counter, ref messages);
    }

    static Control Field(Form f, string key) { return f.Controls.Find(key, true)[0]; }

    /// <summary>
    /// The WinForms On* handlers are protected, so reflection is how a key press, click or commit
    /// is simulated.
    /// </summary>
    static void Raise(Control c, string method, EventArgs e)
    {
        c.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });
    }

    static void Enter(Form f, string key, string text)
    {
        Field(f, key).Text = text;
        Raise(Field(f, key), "OnKeyDown", new KeyEventArgs(Keys.Enter));
    }

    [Fact]
    public void FieldsShowWhatTheDeviceHolds()
    {
        // Fills registers 0x10 to 0x1C in one write; multi-word values are low word first, e.g.
        // 0x86A0 + 0x0001 × 65536 = 100000 for l32.
        WriteRegisters(0x10, 215, 0xBEEF, 0x86A0, 0x0001, 0x0000, 0x41AC, 0, 0, 0x4A00, 0x4093, 2, 0x0004, 7);
        var coil = new BufferT<byte>();
        // 0xFF00 is the Modbus value that switches coil 5 (pump) on.
        coil.PutModbusQuestion(17, 5, 5, 0xFF00);
        Exchange(coil);

        int counter;
        string messages;
        UniwersalForm f = Open(out counter, out messages);

        Assert.Equal("Thermostat - settings", f.Text);
        // Nine is the eleven field lines minus the two rejected ones.
        Assert.Equal(9, counter);
        Assert.Equal("[ENGLISH] bad: Unknown type of field.\r\n[ENGLISH] noaddr: Field without address.", messages);
        // Set point shows raw × 0.1 + 1: 215 → 22.5.
        Assert.Equal("22.5", Field(f, "t16").Text);
        Assert.Equal("BEEF", Field(f, "h16").Text);
        Assert.Equal("100000", Field(f, "l32").Text);
        Assert.Equal("21.5", Field(f, "f32").Text);
        Assert.Equal("1234.5", Field(f, "d64").Text);
        Assert.Equal("Cool", Field(f, "mode").Text);
        Assert.True(((CheckBox)Field(f, "pump")).Checked);
        // Register 0x1B holds 0x0004, which matches the alarm mask 0x0004.
        Assert.True(((CheckBox)Field(f, "alarm")).Checked);
        // The RA flag on level makes its box read-only.
        Assert.True(((TextBox)Field(f, "level")).ReadOnly);
        Assert.Equal(0, f.timer2ErrorCounter);
        f.Close();
    }

    [Fact]
    public void ConfirmedValuesReachTheDeviceUnscaled()
    {
        WriteRegisters(0x1B, 0x0101);
        int counter;
        string messages;
        UniwersalForm f = Open(out counter, out messages);

        Enter(f, "t16", "30");
        // Entered values are converted back before sending: (30 − 1) / 0.1 = 290.
        Assert.Equal(290, ReadRegister(0x10));
        Assert.Equal("30", Field(f, "t16").Text);

        Enter(f, "f32", "-2.25");
        // The float's high word lands in the second register, 0x15.
        Assert.Equal(0xC010, ReadRegister(0x15));

        var mode = (ComboBox)Field(f, "mode");
        mode.SelectedIndex = 1;
        Raise(mode, "OnSelectionChangeCommitted", EventArgs.Empty);
        Assert.Equal(1, ReadRegister(0x1A));

        Raise(Field(f, "alarm"), "OnClick", EventArgs.Empty);
        // A click toggles only the mask bit: 0x0101 becomes 0x0105.
        Assert.Equal(0x0105, ReadRegister(0x1B));
        f.Close();
    }

    [Fact]
    public void ValueOutOfRangeOrNotANumberIsNotSent()
    {
        WriteRegisters(0x10, 100);
        int counter;
        string messages;
        UniwersalForm f = Open(out counter, out messages);

        Enter(f, "t16", "35.5");
        // A rejected entry leaves the register at its seeded value and only sets the status text.
        Assert.Equal(100, ReadRegister(0x10));
        Assert.StartsWith("Value out of range: 5 .. 35", Field(f, "statusLab").Text);

        Enter(f, "t16", "warm");
        Assert.Equal(100, ReadRegister(0x10));
        Assert.StartsWith("This is not a number:", Field(f, "statusLab").Text);
        f.Close();
    }

    [Fact]
    public void TimerReadsCountFailuresWhenTheDeviceStops()
    {
        int counter;
        string messages;
        UniwersalForm f = Open(out counter, out messages);
        Assert.Equal(0, f.timer2ErrorCounter);

        device.Stop();
        DateTime end = DateTime.Now.AddSeconds(3);
        // Pumping messages lets the form's timer tick; the loop stops after two failures or three
        // seconds.
        while (DateTime.Now < end && f.timer2ErrorCounter < 2)
        {
            Application.DoEvents();
            Thread.Sleep(50);
        }
        Assert.True(f.timer2ErrorCounter >= 2);
        f.Close();
    }

    [Fact]
    public void WindowOpensAtTheSizeAndPlaceItWasClosed()
    {
        int counter = 0;
        string messages = "";
        FastComClass p = port;
        var closed = new System.Drawing.Rectangle(30, 40, 500, 400);
        // The second pass must open at the bounds the first pass had when it closed.
        for (int i = 0; i < 2; i++)
        {
            // As MainForm shows a device window: its own font first, then visible.
            var f = new UniwersalForm(ref p, 17, devFile, "", "ENGLISH", false, ref counter, ref messages);
            f.Font = new System.Drawing.Font("Arial", 12F);
            f.Visible = true;
            Application.DoEvents();
            if (i > 0) Assert.Equal(closed, f.Bounds);
            f.Bounds = closed;
            f.Close();
        }
    }

    [Fact]
    public void WindowTextsAreWrittenForTranslationAndUsed()
    {
        string lng = Path.Combine(device.Ports, "Polski.lng");
        int counter = 0;
        string messages = "";
        FastComClass p = port;
        // A form with no device file is used only to write the default language file.
        var bare = new UniwersalForm(ref p, 17, "", ref counter);
        bare.LanguageDefaultFileSet(lng);
        bare.Close();
        string text = File.ReadAllText(lng);
        Assert.Contains("[UNIWERSALFORM]", text);
        // Swapping one translated text proves the form reads its messages from the language file.
        File.WriteAllText(lng, text.Replace("=Value out of range:", "=Poza zakresem:"));

        var f = new UniwersalForm(ref p, 17, devFile, lng, "ENGLISH", true, ref counter, ref messages);
        Enter(f, "t16", "99");
        Assert.StartsWith("Poza zakresem: 5 .. 35", Field(f, "statusLab").Text);
        f.Close();
    }
}
