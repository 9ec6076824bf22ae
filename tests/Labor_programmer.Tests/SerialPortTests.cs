/*
 * Tests of FastComClass, Modbus exchanges, directoryOperator and UsbClass, each run inside a
 * DeviceStandIn whose Ports directory holds the port names. OpenPort and Question set up a
 * 9600-baud port and an 8-byte Modbus request, and DeviceStandIn.Exchange sends it and returns the
 * reply. The directoryOperator tests and the UsbClass tests put files and links into the same
 * directory, so what is found there depends only on what each test creates. The order in which
 * asserts read Length matters, because a successful VerifyCrc16 strips the two CRC bytes.
 */
using System;
using System.IO;
using CalriVia;
using CalriVia.FastComClass;
using CalriVia.UsbClass;
using Xunit;

public class SerialPortTests
{
    /// <summary>
    /// Accepts both a described name such as "Serial port (COM5)" and a plain "COM12".
    /// </summary>
    static FastComClass OpenPort(string name)
    {
        var port = new FastComClass();
        Assert.True(port.SetName(name));
        port.baudRate = 9600;
        Assert.True(port.Open());
        return port;
    }

    static BufferT<byte> Question(int address, int function, int register, int quantity)
    {
        var b = new BufferT<byte>();
        b.PutModbusQuestion(address, function, register, quantity);
        return b;
    }

    [Fact]
    public void DeviceNameAndVersionAreReadThroughTheNamedPort()
    {
        // DeviceStandIn answers at address 127 on COM5 with the name THERMO and the version digits
        // 01 02 05 03 10 02.
        using (new DeviceStandIn("COM5", 127, "THERMO", "010205031002"))
        {
            FastComClass port = OpenPort("Serial port (COM5)");
            BufferT<byte> reply = DeviceStandIn.Exchange(port, Question(127, 4, 0xFFEF, 16));
            port.Close();

            // 3 header bytes, 32 data bytes for 16 registers and 2 CRC bytes give 37; Length is
            // read before VerifyCrc16 strips the CRC.
            Assert.Equal(37, reply.Length);
            Assert.True(reply.VerifyCrc16());
            // With bytes 3 to 8 holding 01 02 05 03 10 02, the string is "0102" from bytes 3 and
            // 4, then byte 6 "03" before byte 5 "05", then "10.02" from bytes 7 and 8.
            Assert.Equal("0102.03.05 10.02", reply.GetBcdString(3, 2) + "." + reply.GetBcdString(6, 1) + "." + reply.GetBcdString(5, 1) + " " + reply.GetBcdString(7, 1) + "." + reply.GetBcdString(8, 1));
            // Dropping the 9 header and version bytes leaves the name, which ToString0 reads up to
            // the first zero.
            reply.DeleteArea(0, 9);
            Assert.Equal("THERMO", reply.ToString0());
        }
    }

    [Fact]
    public void OtherAddressGetsNoReplyAndUnknownFunctionGetsException()
    {
        using (new DeviceStandIn("COM12", 5, "X", "000000000000"))
        {
            FastComClass port = OpenPort("COM12");
            // Address 6 is not DeviceStandIn's address, so the exchange returns nothing.
            BufferT<byte> none = DeviceStandIn.Exchange(port, Question(6, 3, 0, 1));
            BufferT<byte> exception = DeviceStandIn.Exchange(port, Question(5, 0x2B, 0, 1));
            port.Close();

            Assert.Equal(0, none.Length);
            Assert.True(exception.VerifyCrc16());
            // Function 0x2B is answered as an exception: the function with its high bit set (0xAB)
            // and code 1, which is all that remains once the CRC is verified and stripped.
            Assert.Equal(new byte[] { 5, 0xAB, 1 }, exception.Bytes);
        }
    }

    [Fact]
    public void ReadEndsAtAPatternThatIsTheWholeReply()
    {
        using (new DeviceStandIn("COM12", 5, "X", "000000000000"))
        {
            FastComClass port = OpenPort("COM12");
            // Builds the expected 5-byte exception reply with its CRC to use as the end pattern.
            var reply = new BufferT<byte>(new byte[] { 5, 0xAB, 1, 0, 0 }, 3);
            reply.PutCrc16();
            byte[] pattern = reply.Bytes, buf = new byte[64];
            BufferT<byte> question = Question(5, 0x2B, 0, 1);
            uint count;
            // Clears the port before writing, and WaitToEndWrite waits until all the bytes of the
            // request are sent before reading starts.
            port.ClearAll();
            port.Write(question.Bytes);
            port.WaitToEndWrite(question.Length);
            bool found = port.Read(ref buf, out count, 200, ref pattern);
            port.Close();

            Assert.True(found);
            // Reading stops when the whole pattern has arrived, so exactly the 5 reply bytes are
            // counted.
            Assert.Equal(5u, count);
        }
    }

    [Fact]
    public void OpeningAPortThatIsNotThereThrows()
    {
        using (new DeviceStandIn())
        {
            var port = new FastComClass();
            // A name without a port number in parentheses is refused.
            Assert.False(port.SetName("Serial port COM"));
            port.SetName(7);
            // With no ports in DeviceStandIn, opening port 7 throws, and the port is left closed.
            Assert.Throws<NullReferenceException>(() => port.Open());
            Assert.False(port.IsOpen());
        }
    }

    [Fact]
    public void DirectoryOperatorListsTheMatchingFiles()
    {
        using (var d = new DeviceStandIn())
        {
            File.WriteAllText(Path.Combine(d.Ports, "Polski.lng"), "");
            File.WriteAllText(Path.Combine(d.Ports, "Deutsch.LNG"), "");
            File.WriteAllText(Path.Combine(d.Ports, "notes.txt"), "");

            // Matching the extension ignores case, so both Polski.lng and Deutsch.LNG are found,
            // while notes.txt is not.
            var lng = new directoryOperator(d.Ports, "*.lng", true);
            Assert.Equal(2, lng.Length);
            Assert.Contains(lng[0].Name, new[] { "Polski.lng", "Deutsch.LNG" });
            Assert.Equal(0, new directoryOperator(d.Ports, "*.dev", true).Length);
        }
    }

    [Fact]
    public void DirectoryOperatorDescendsIntoSubdirectoriesUpToLevel()
    {
        using (var d = new DeviceStandIn())
        {
            Directory.CreateDirectory(Path.Combine(d.Ports, "a.d", "b.d"));
            File.WriteAllText(Path.Combine(d.Ports, "t.lng"), "");
            File.WriteAllText(Path.Combine(d.Ports, "a.d", "x.lng"), "");
            File.WriteAllText(Path.Combine(d.Ports, "a.d", "b.d", "y.lng"), "");

            // By default all levels of subdirectories are searched, so the files in a.d and
            // a.d/b.d are counted too.
            Assert.Equal(3, new directoryOperator(d.Ports, "*.lng", true).Length);
            var limited = new directoryOperator(true);
            // Level is set before Value because assigning Value runs the listing; level 0 stays in
            // the top directory, and level 1 adds a.d.
            limited.Level = 0;
            limited.Value = d.Ports;
            Assert.Equal(1, limited.Length);
            limited.Level = 1;
            limited.Value = d.Ports;
            Assert.Equal(2, limited.Length);
        }
    }

    [Fact]
    public void UsbClassFindsThePresentAndAllPorts()
    {
        using (var d = new DeviceStandIn("COM3", 1, "A", "000000000000"))
        {
            File.WriteAllText(Path.Combine(d.Ports, "tty"), "");
            // COM4 is a link to a file that does not exist, and tty is a plain file.
            CreateLink(Path.Combine(d.Ports, "COM4"), Path.Combine(d.Ports, "gone"));

            var usb = new UsbClass();
            // Only COM3 is present; neither the dangling COM4 link nor tty is counted.
            usb.SeekUsb(ref usb.GUID_SERIAL_PORT, UsbClass.SeekType.SEEK_PRESENT_COM);
            Assert.Equal(1, usb.GetQuantity());
            Assert.Equal("Serial port (COM3)", usb.GetDescribe(0).FriendlyName);

            // Shares the first object's language table for the report texts.
            var all = new UsbClass(ref usb.Language);
            // Every serial port ever installed is sought, so the COM4 link is counted as well.
            all.SeekUsb(ref all.GUID_SERIAL_PORT, UsbClass.SeekType.SEEK_TOTAL_COM);
            all.ReportAppend();
            Assert.Equal(2, all.GetQuantity());
            Assert.Contains("(COM3)", all.Report.ToString());
            Assert.Contains("(COM4)", all.Report.ToString());
        }
    }

    [Fact]
    public void UsbClassReportsThatNoPortWasFound()
    {
        using (new DeviceStandIn())
        {
            var usb = new UsbClass();
            usb.SeekUsb(ref usb.GUID_SERIAL_PORT, UsbClass.SeekType.SEEK_TOTAL_COM);
            usb.ReportAppend();
            Assert.Equal(0, usb.GetQuantity());
            // With nothing found, the report is the default English text.
            Assert.Equal("No serial port was found.\r\n", usb.Report.ToString());
        }
    }

    [Fact]
    public void ReportOfACopiedLanguageIsTranslated()
    {
        using (var d = new DeviceStandIn("COM3", 1, "A", "000000000000"))
        {
            string lng = Path.Combine(d.Ports, "Polski.lng");
            // The section name USB_CLASS and the keys found and notFound give the translated
            // report texts.
            File.WriteAllText(lng, "[USB_CLASS]\r\nfound=Znalezione porty:\r\nnotFound=Brak portu.\r\n");
            var usb = new UsbClass();
            usb.LanguageSet(lng);

            var report = new UsbClass(ref usb.Language);
            report.SeekUsb(ref report.GUID_SERIAL_PORT, UsbClass.SeekType.SEEK_TOTAL_COM);
            report.ReportAppend();
            // The report made with the shared table starts with the translated text followed by
            // the count 1.
            Assert.StartsWith("Znalezione porty: 1", report.Report.ToString());

            var copy = new CalriVia.IniFileName.LanguageClass();
            // The copy holds the translated texts as well.
            usb.Language.Clone(ref copy);
            Assert.Equal("Brak portu.", copy["notFound"]);
        }
    }

    static void CreateLink(string link, string target)
    {
        // Makes a symbolic link with the ln tool and waits for it to finish before the test goes
        // on.
        var p = System.Diagnostics.Process.Start("ln", "-s " + target + " " + link);
        p.WaitForExit();
    }
}
