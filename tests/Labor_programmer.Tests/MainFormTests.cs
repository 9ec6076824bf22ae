/*
 * Checks MainForm from start to stop by running this test assembly as a second process under mono
 * with the argument "start". The Main method of that process opens MainForm, selects a baud rate,
 * presses Start, prints the port, device name, version, the windows it opened and the port state,
 * then presses Stop. The test gives the child the DeviceStandIn directory in COM_PORTS and
 * compares the printed lines exactly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CalriVia.FastComClass;
using Labor_programmer;
using Xunit;

public class MainFormTests
{
    /// <summary>
    /// MainForm finds DEFAULT.dev beside the executable, so it runs in a process of this exe,
    /// started with the argument "start", which prints what the windows show.
    /// </summary>
    [Fact]
    public void StartReadsTheDeviceAndOpensItsWindowAndStopClosesThePort()
    {
        // DeviceStandIn is set up with port COM8, address 127, device name DEFAULT and the version
        // digits that are expected as "0102.03.05 10.02".
        using (var d = new DeviceStandIn("COM8", 127, "DEFAULT", "010205031002"))
        {
            var info = new ProcessStartInfo("mono", "\"" + Assembly.GetExecutingAssembly().Location + "\" start")
            { UseShellExecute = false, RedirectStandardOutput = true };
            // The child process gets the DeviceStandIn directory through this variable; without it
            // the child would not see COM8.
            info.EnvironmentVariables["COM_PORTS"] = d.Ports;
            Process p = Process.Start(info);
            bool ended = p.WaitForExit(60000);
            // A hung child is killed after 60 s, and ended is asserted only after the output has
            // been read, so the output is available in both cases.
            if (!ended) p.Kill();
            string[] lines = p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.True(ended);
            Assert.Equal(new[] { "port Serial port (COM8)", "device DEFAULT", "version 0102.03.05 10.02", "window Device - first registers 8", "open True 57600", "open False" }, lines);
        }
    }

    static Control Find(Form f, string name) { return f.Controls.Find(name, true)[0]; }

    /// <summary>
    /// Any other arguments return 2 without showing a form.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length != 1 || args[0] != "start") return 2;
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        var form = new MainForm();
        form.Show();
        // Lets the form's Load work run before its controls are read.
        Application.DoEvents();
        // Port is a private field, so it is read by reflection to check IsOpen and baudRate.
        var port = (FastComClass)typeof(MainForm).GetField("Port", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        Console.WriteLine("port " + Find(form, "comboBox1").Text);

        var baud = (ComboBox)Find(form, "comboBox2");
        baud.SelectedIndex = baud.Items.IndexOf("57600");
        ((Button)Find(form, "button1")).PerformClick();
        Application.DoEvents();
        Console.WriteLine("device " + Find(form, "device").Text);
        Console.WriteLine("version " + Find(form, "version").Text);
        foreach (UniwersalForm w in Application.OpenForms.OfType<UniwersalForm>())
            Console.WriteLine("window " + w.Text + " " + w.Controls.Find("fieldsPanel", true)[0].Controls.OfType<TextBox>().Count(t => t.Text == "0"));
        Console.WriteLine("open " + port.IsOpen() + " " + port.baudRate);

        ((Button)Find(form, "button2")).PerformClick();
        Console.WriteLine("open " + port.IsOpen());
        form.Close();
        return 0;
    }
}
