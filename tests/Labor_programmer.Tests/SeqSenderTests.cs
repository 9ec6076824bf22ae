/*
 * Tests of the SeqSender script reader and of SeqSenderClass. Script exposes the protected result
 * o and text s, and Run passes a list's Add as the sending delegate, so every string the script
 * sends is collected in order. The constructor already runs the script, so results can be checked
 * as soon as it returns. A broken script ends in order.ERROR with s holding a two-digit code and a
 * detail.
 */
using System;
using System.Collections.Generic;
using CalriVia.SeqSender;
using Xunit;

public class SeqSenderTests
{
    // Reads the state SeqSender keeps for its caller's subclasses.
    class Script : SeqSender
    {
        /// <summary>
        /// The script is run by the base constructor, with send called for every output.
        /// </summary>
        public Script(string s, SendingDefinition send) : base(s, send) { }
        /// <summary>
        /// The last order the script reached, order.ERROR after a broken script.
        /// </summary>
        public order Result { get { return o; } }
        /// <summary>
        /// After an error this holds the code and its detail, such as "06 abc".
        /// </summary>
        public string Text { get { return s; } }
    }

    static List<string> Run(string script, out Script state)
    {
        var sent = new List<string>();
        state = new Script(script, sent.Add);
        return sent;
    }

    [Fact]
    public void TokensKeepTheirFirstCharacters()
    {
        string s;
        // get returns the kind of the first token and its text in s.
        Assert.Equal(order.NAME, new InputBufferClass("SEQ hello END").get(out s));
        Assert.Equal("SEQ", s);
        Assert.Equal(order.VALUE_INTEGER, new InputBufferClass("1234").get(out s));
        Assert.Equal("1234", s);
        // In C# "\\\\abc" is two backslashes before abc, which is read as a symbol named "abc".
        Assert.Equal(order.VALUE_SYMBOL, new InputBufferClass("\\\\abc").get(out s));
        Assert.Equal("abc", s);
    }

    [Fact]
    public void SeqBodyIsSentOnce()
    {
        Script state;
        // The body between SEQ and END is sent once, with its spaces.
        Assert.Equal(new[] { " hello " }, Run("SEQ hello END", out state));
    }

    [Fact]
    public void SymbolSetWithEqualIsSentByCall()
    {
        Script state;
        // == sets x to 'abc', and CALL(\\x) sends the value of x.
        Assert.Equal(new[] { "abc" }, Run("x == 'abc' CALL(\\\\x)", out state));
    }

    [Fact]
    public void MacroAndBlockOutputIsSentAtTheEnd()
    {
        Script state;
        // The <YEAR> macro gives the current year, the block {ab} is added after it, and both are
        // sent together at the end.
        Assert.Equal(new[] { DateTime.Now.Year + "ab" }, Run("\\<YEAR> {ab}", out state));
        Assert.Equal(order.LITERAL, state.Result);

        Assert.Equal(new[] { "ab" }, Run("\\<START_SUM>{ab}", out state));
    }

    [Fact]
    public void BrokenScriptEndsInErrorWithItsCode()
    {
        Script state;
        Assert.Empty(Run("x == 'abc", out state));
        Assert.Equal(order.ERROR, state.Result);
        // An unclosed quote stops with code 06 and the text read so far.
        Assert.Equal("06 abc", state.Text);

        Assert.Empty(Run("SEQ no closing", out state));
        Assert.Equal(order.ERROR, state.Result);
        // SEQ without END stops with code 11.
        Assert.StartsWith("11 ", state.Text);
    }

    [Fact]
    public void SeqSenderClassCollectsLiteralsNumbersAndBlocks()
    {
        var a = new SeqSenderClass("'ab' 12 {0x1F} name \\<END> 'late'");
        // Literals are upper-cased and keep their quotes, the number and the block text follow,
        // and the name adds nothing; \<END> stops the reading, so 'late' is not taken.
        Assert.Equal("'AB'120X1F", a.executeString);
        Assert.Equal(SeqSenderClass.eventSymbol.END, a.executeSymbol);

        var b = new SeqSenderClass("3.5 ; 4");
        // ";" also ends the reading, so 4 is not taken.
        Assert.Equal("3.5", b.executeString);
        Assert.Equal(SeqSenderClass.eventSymbol.END, b.executeSymbol);

        // Text that runs out without an end gives EOF, and an unclosed quote gives ERROR.
        Assert.Equal(SeqSenderClass.eventSymbol.EOF, new SeqSenderClass("'a' 7").executeSymbol);
        Assert.Equal(SeqSenderClass.eventSymbol.ERROR, new SeqSenderClass("'open").executeSymbol);
    }
}
