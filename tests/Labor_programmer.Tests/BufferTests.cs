/*
 * xUnit tests of BufferT and its helpers: Modbus request and CRC framing, BCC, BCD and hex
 * conversions, text and number parsing, line and field extraction, and operators. Most checks
 * build a buffer from an array or by Append, call one method and compare the content, the Length
 * or the text. A BufferT built from an array with a length treats only that many leading elements
 * as content, and the rest of the array is room to append into. Successful VerifyCrc16 and
 * VerifyBcc calls also strip the check bytes, and several asserts depend on that.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using CalriVia;
using Xunit;

public class BufferTests
{
    [Fact]
    public void ModbusRequestCarriesCrcLowByteFirstAndReplyIsChecked()
    {
        // The request bytes are the address, the function, the register high then low, the
        // quantity high then low, and then the CRC with its low byte first.
        var request = new BufferT<byte>();
        request.PutModbusQuestion(127, 4, 0xFFEF, 16);
        Assert.Equal(new byte[] { 0x7F, 0x04, 0xFF, 0xEF, 0x00, 0x10, 0xFA, 0x39 }, request.Bytes);

        // A 7-byte array with a content length of 5 leaves two free places for the CRC that
        // PutCrc16 appends.
        byte[] reply = { 0x01, 0x03, 0x02, 0x00, 0x2A, 0, 0 };
        var frame = new BufferT<byte>(reply, 5);
        frame.PutCrc16();
        // The copy is taken before VerifyCrc16, so it still holds both CRC bytes, and changing the
        // data byte 0x2A to 0x2B makes its check fail.
        var changed = new BufferT<byte>(frame.Bytes);
        changed[4] = 0x2B;

        Assert.True(frame.VerifyCrc16());
        // A successful check removes the two CRC bytes, which leaves the five data bytes; the
        // failed check on the copy keeps all 7.
        Assert.Equal(new byte[] { 0x01, 0x03, 0x02, 0x00, 0x2A }, frame.Bytes);
        Assert.False(changed.VerifyCrc16());
        Assert.Equal(7, changed.Length);
    }

    [Fact]
    public void CrcAndBcdAreTakenFromTheGivenIndex()
    {
        // As read from the port: the frame is the start of a larger array.
        var frame = new BufferT<byte>(new byte[] { 0xAA, 0x01, 0x03, 0x00, 0x00, 0x00, 0x0A, 0, 0 }, 7);
        // The CRC covers the content from index 1 to the content length of 7, which is the six
        // bytes 01 03 00 00 00 0A; the leading 0xAA and the spare zeros are left out.
        Assert.Equal(0xC5CD, frame.GetCrc16(1));
        // Passing 0xffff as the start value gives the same result, so that is the start value when
        // none is given.
        Assert.Equal(0xC5CD, frame.GetCrc16(1, 0xffff));

        var bcd = new BufferT<byte>(new byte[] { 0x12, 0x34, 0x56 });
        // Each byte gives two decimal digits: two bytes from index 0 give "1234", and two bytes
        // from index 1 give "3456".
        Assert.Equal("1234", bcd.GetBcdString(0, 2));
        Assert.Equal("3456", bcd.GetBcdString(1, 2));
    }

    [Fact]
    public void Utf8TextHoldsOnlyTheDecodedCharacters()
    {
        Assert.Equal("Zażółć", new BufferT<byte>(Encoding.UTF8.GetBytes("Zażółć")).ToString());
    }

    [Fact]
    public void BccCoversTheEndIndexAndVerifiesWhatPutBccAppends()
    {
        byte[] data = { 1, 2, 3 };
        // The last index is included: 1 ^ 2 ^ 3 = 0 with a start value of 0.
        Assert.Equal(0, new BCC<byte>(ref data, 0, 0, 2).result);
        // The two-argument form takes a count from index 0 and starts from 0xff: 0xff ^ 1 ^ 2 ^ 3
        // = 0xff.
        Assert.Equal(0xff, new BCC<byte>(ref data, 3).result);

        var frame = new BufferT<byte>(new byte[] { 0x10, 0x20, 0x30 });
        frame.PutBcc();
        // PutBcc appends 0xff XOR-ed with every content byte, and a successful VerifyBcc then
        // drops that byte, so Length goes back to 3.
        Assert.Equal(0xff ^ 0x10 ^ 0x20 ^ 0x30, frame[3]);
        Assert.True(frame.VerifyBcc());
        Assert.Equal(3, frame.Length);

        byte[] four = { 0x01, 0x02, 0x04, 0x80 };
        Assert.Equal(0x01, new BCC<byte>().Bcc(ref four, 0, 0, 0));
        Assert.Equal(0xff ^ 0x01, new BCC<byte>().Bcc(ref four, 1));
    }

    [Fact]
    public void ReducedNullDropsTrailingZerosOnly()
    {
        var b = new BufferT<byte>(new byte[] { (byte)'A', (byte)'B', 0, 0 });
        b.ReducedNull();
        Assert.Equal("AB", b.ToString());
    }

    [Fact]
    public void FromHexReadsTheLastValueAndSplitsFourDigits()
    {
        // In byte form a four-digit group splits into two bytes, a lone digit is read as one
        // value, and a trailing space adds nothing.
        Assert.Equal(new byte[] { 0x0A, 0xFF }, ToHex<byte>.FromHex("0A FF"));
        Assert.Equal(new byte[] { 0x12, 0x34, 0x0A }, ToHex<byte>.FromHex("1234 A "));
        Assert.Equal(new byte[] { 0 }, ToHex<byte>.FromHex(""));
        // In ushort form every four-digit group is kept as one value.
        Assert.Equal(new ushort[] { 0x0A1B, 0x02FF }, ToHex<ushort>.FromHex("0A1B 02FF"));
        Assert.Equal(new ushort[] { 0x1234 }, ToHex<ushort>.FromHex("1234"));
    }

    [Fact]
    public void HexLinesPadTheLastGroupWithZeros()
    {
        byte[] t = { 1, 2, 3, 4, 5 };
        // Five bytes at two per line give three lines; the last line holds only 05, so it is
        // padded with 00, and each line ends in CRLF.
        Assert.Equal("0102\r\n0304\r\n0500\r\n", ToHex<byte>.Hex(ref t, 5, 2));
    }

    [Fact]
    public void NumbersConvertFromTextInDecimalHexAndFloat()
    {
        var v = new ContainerValue();
        // Signed text is kept as its bit pattern, so -1 in 16 bits shows as FFFF.
        v.int16String = "-1";
        Assert.Equal("FFFF", v.ToHString());
        v.uint16HString = "1f";
        Assert.Equal(31, v.uint16Value);
        v.floatString = "21.5";
        Assert.Equal(21.5f, v.floatValue);
        // ToHString of the float shows its IEEE-754 single-precision bits.
        Assert.Equal("41AC0000", v.ToHString());
        v.int32String = "x";
        Assert.False(v.result);

        string s = "3.25V";
        Assert.Equal(3.25, BufferT<char>.ToDouble(ref s));
        Assert.Equal("V", s);
        Assert.Equal(0x1F, BufferT<char>.ToHInteger("0x1F"));
        Assert.Equal(-42, BufferT<char>.ToInteger(" -42"));
        Assert.True(BufferT<char>.IsHInteger("0x0010"));
        Assert.False(BufferT<char>.IsInteger("12a"));
    }

    /// <summary>
    /// Builds the content by Append, so its Length is the text length and not a given array size.
    /// </summary>
    static BufferT<T> Filled<T>(string text) where T : System.IConvertible
    {
        var b = new BufferT<T>();
        b.Append(text);
        return b;
    }

    [Fact]
    public void DeleteAreaAndGetLineStayWithinTheContent()
    {
        BufferT<byte> b = Filled<byte>("ABC");
        // With one index, DeleteArea removes from that index to the end, so "ABC" becomes "A".
        Assert.True(b.DeleteArea(1));
        Assert.Equal(1, b.Length);
        Assert.Equal("A", b.ToString());

        BufferT<char> t = Filled<char>("AB\r\nCD");
        // GetLine returns the next line without its CRLF and takes it out of the buffer; the
        // returned array can carry trailing '\0', so they are trimmed before comparing.
        Assert.Equal("AB", new string(t.GetLine()).TrimEnd('\0'));
        Assert.Equal("CD", new string(t.GetLine()).TrimEnd('\0'));
        Assert.Equal(0, t.Length);
        t.Append("\rX");
        // A lone CR ends an empty line and leaves "X" in the buffer.
        Assert.Equal("", new string(t.GetLine()).TrimEnd('\0'));
        Assert.Equal("X", t.ToString());
    }

    [Fact]
    public void OperatorsWorkOnTheContent()
    {
        // Multiplying by a number multiplies every element: {1, 2} * 3 = {3, 6}.
        Assert.Equal(new byte[] { 3, 6 }, (new BufferT<byte>(new byte[] { 1, 2 }) * 3).Bytes);

        var fields = new BufferT<byte>(new byte[] { (byte)'A', 0, 0, (byte)'B' });
        // ^ n returns the field n places after the first, counting zero bytes as separators: "A",
        // "", "B" for fields 0, 1 and 2.
        Assert.Equal(0, (fields ^ 1).Length);
        Assert.Equal("B", (fields ^ 2).ToString());

        BufferT<byte> a = Filled<byte>("A"), ab = Filled<byte>("AB"), a2 = Filled<byte>("A");
        Assert.True(ab > a);
        Assert.False(a > ab);
        // Buffers with equal content are neither greater nor less than each other.
        Assert.False(a > a2);
        Assert.True(a < ab);
        Assert.False(ab < a);
        Assert.False(a < a2);
    }

    [Fact]
    public void CopiesAndEqualBuffersHoldTheSameContentAndHash()
    {
        BufferT<byte> a = Filled<byte>("AB");
        var copy = new BufferT<byte>(ref a);
        Assert.Equal(2, copy.Length);
        // A buffer built separately from "AB" is found in a set that holds a, so equality and hash
        // code follow the content.
        Assert.Contains(new BufferT<byte>("AB"), new HashSet<BufferT<byte>> { a });
    }

    [Fact]
    public void HexTextSymbolsAndKeysAreReadWithinTheContent()
    {
        BufferT<byte> h = Filled<byte>("1F2A");
        Assert.True(h.FromHex());
        Assert.Equal(new byte[] { 0x1F, 0x2A }, h.Bytes);

        BufferT<char> g = Filled<char>("ab  ;c");
        int index = 0;
        // The symbol ends at the first space before the separator ';', so neither the spaces nor
        // the separator are returned.
        Assert.Equal("ab", g.GetSymbol(ref index, true, ';', '\r', '\n'));

        var k = new BufferT<byte>(new byte[] { 1, 2, 3 });
        // A key that would run past the end of the content is not found, even when its first
        // element matches the last element.
        Assert.Equal(-1, k.Seek(new byte[] { 3, 4 }));
        Assert.Equal(1, k.Seek(new byte[] { 2, 3 }));
        Assert.Equal(-1, new BufferT<char>("abc").Seek("cd"));
    }

    [Fact]
    public void DecimalsAreReadUnderACultureThatGroupsWithDot()
    {
        CultureInfo saved = Thread.CurrentThread.CurrentCulture;
        try
        {
            // de-DE writes the decimal separator as a comma and groups digits with a dot;
            // floatSepTest is called after the change so that BufferT<char> uses the current
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            BufferT<char>.floatSepTest();
            string s = "3.25V";
            Assert.Equal(3.25, BufferT<char>.ToDouble(ref s));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = saved;
            // Runs again after the culture is restored, so later tests parse under the culture
            // they started with.
            BufferT<char>.floatSepTest();
        }
    }

    [Fact]
    public void TextConversionsKeepEveryByte()
    {
        // The true argument makes the text UTF-8 and turns a lone \n into CRLF.
        Assert.Equal(Encoding.UTF8.GetBytes("\u20ac\u20ac\u20ac\r\n"), new BufferT<byte>("\u20ac\u20ac\u20ac\n", true).Bytes);
        Assert.Equal("[x41][x0A]", new ToPrintAll("A\n").ToString());

        string marked = "\u0142[x0D]";
        var bytes = new ToByte(ref marked);
        // The "[x0D]" mark becomes the byte 0x0D and "ł" becomes its two UTF-8 bytes; only the
        // first bufferSize bytes of buffer are content.
        Assert.Equal(new byte[] { 0xC5, 0x82, 0x0D }, new List<byte>(bytes.buffer).GetRange(0, bytes.bufferSize).ToArray());
    }
}
