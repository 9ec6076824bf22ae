using System;
using System.Collections.Generic;
using System.Linq;

namespace CalriVia.SeqSender
{
    /// <summary>
    /// Holds the script as a char array and reads it forward by index. Each token method consumes
    /// characters and records the token kind in od, and restore moves back to where the latest
    /// getChar call began.
    /// </summary>
    public class InputBufferClass
    {
        /// <summary>
        /// Position of the next character to read. getChar leaves it one past the character it
        /// returned and never lets it go beyond Length.
        /// </summary>
        private int index;          //Biezacy indeks w przegladanej tablicy      
        /// <summary>
        /// Value of index when the latest getChar call began, so restore undoes exactly one call,
        /// including any comments or line breaks that call skipped.
        /// </summary>
        private int restoreIndex;   // Indeks przywrócenia, po ewntualnym użyciu restore

        /// <summary>
        /// Last character returned by getChar, or '\0' at the end of input. Token readers test it
        /// right after calling getChar.
        /// </summary>
        protected char ch;          //Aktualny znak formy pliku wejściowego
        /// <summary>
        /// Token methods store their result here as they return it; get returns EOF at the end of
        /// input without storing it.
        /// </summary>
        protected order od;          //Ostatnio odczytany token

        protected char[] buf;       // Bufor roboczy

        public InputBufferClass(string s)
        {
            index = 0;
            restoreIndex = 0;

            // The string is copied into a new array, so writes through the indexer never change
            // the caller's string.
            buf = s.ToCharArray();
        }
        public InputBufferClass(ref string s)
        {
            index = 0;
            restoreIndex = 0;

            buf = s.ToCharArray();
        }
        public InputBufferClass(char[] s)
        {
            index = 0;
            restoreIndex = 0;

            // The caller's array is kept, not copied, so writes through the indexer and changes
            // made by the caller are seen on both sides.
            buf = s;
        }
        public InputBufferClass(ref char[] s)
        {
            index = 0;
            restoreIndex = 0;

            buf = s;
        }
        /// <summary>
        /// A read out of range, or on an empty buffer, gives '\0', which the readers treat as end
        /// of input. Lookahead such as this[index] at the last character therefore needs no bounds
        /// check.
        /// </summary>
        public char this[int i]    // Indeksator
        {
            get             // Dostęp tylko do odczytu w celu respektowania zasad programowania obiektowego - dostęp tylko przez obiekt własny
            {
                if (this.Length == 0) return '\x0';
                if (i < 0) return '\x0';
                if (i >= this.Length) return '\x0';

                return buf[i];
            }
            set
            {
                // Writes outside the array are ignored without any signal.
                if (i >= 0 && i < buf.Length) buf[i] = value;
            }
        }
        public int Length
        {
            get { return buf.Length; }
            // The setter can only grow the buffer. A larger value copies into a new array whose
            // tail is '\0', which readers see as end of input; a value that is smaller or equal
            // does nothing.
            set
            {
                int newSize = value;
                if (newSize > buf.Length)
                {
                    char[] tmp = new char[newSize];
                    buf.CopyTo(tmp, 0);
                    buf = tmp;
                }
            }
        }
        public void restore()
        {
            // ch is reloaded from the restored position, so after restore it holds the character
            // that the next getChar will return again, or '\0'.
            index = restoreIndex;
            ch = this[index];
        }
        /// <summary>
        /// Returns the next character that lies outside comments. '\r' and '\n' are never returned:
        /// they only end a line comment. For "a//x\nb" the first call returns 'a' and the second
        /// returns 'b'.
        /// </summary>
        public char getChar()
        {   // Wczytywanie dane znaku w postaci zwykłej i cofnięcia

            const int NONE = 0;
            const int LINE_COMMENT = 1;
            const int COMMENTS = 2;
            int mode = NONE;

            // Set before any skipping, so restore also steps back over the comments skipped here;
            // reading again skips them again.
            restoreIndex = index;
            do
            {
                ch = this[index];
                // index moves past the character. At the end, the indexer gave '\0', and index is
                // pulled back so repeated calls keep returning '\0'. With Length 3 and index 3: ch
                // is '\0', index briefly becomes 4, then returns to 3.
                if (++index > this.Length)
                {
                    index--;
                    ch = '\x0';
                    return ch;
                }

                if (ch == '\r' || ch == '\n')
                {
                    if (mode == LINE_COMMENT) mode = NONE;
                }
                else if (mode != LINE_COMMENT)
                {
                    if (mode == COMMENTS)
                    {
                        // A block comment ends at the first '*' directly followed by '/'; index
                        // then skips the '/', and the loop reads on to the next real character.
                        if (ch == '*')
                            if (this[index] == '/')
                            {
                                index++;
                                mode = NONE;
                            }
                    }
                    else if (ch == '/' && this[index] == '/')
                    {
                        // Skipping the second '/' keeps it from being read as the start of another
                        // comment.
                        mode = LINE_COMMENT; index++;
                    }
                    else if (ch == '/' && this[index] == '*')
                    {
                        mode = COMMENTS; index++;
                    }
                    else break;

                }


            } while (true);
            return ch;

        }
        /// <summary>
        /// Skips spaces (not tabs), then collects letters, digits and underscores. For "  ab_1=" s
        /// becomes "ab_1" and '=' is left to be read next. If only spaces remain, s is just the
        /// error code prefix.
        /// </summary>
        public order getName(out string s)
        {   // Odczytuje ciąg znaków będący nazwą i typuje go jako NAZWA_UKLADU

            s = "";

            do
            {
            } while (getChar() == ' ');

            if (ch == '\x0')
            {
                s = "08 " + s;
                return od = order.ERROR;
            };
            restore();     // pierwszy znak nazwy czytany jest ponownie w pętli poniżej

            do
                if (Char.IsLetterOrDigit(getChar())) s += ch;
                else if (ch == '_') s += ch;
                else break;
            while (true);
            // Pushes back the character that ended the name so the next read starts there.
            restore();

            return od = order.NAME;
        }
        /// <summary>
        /// Called after "\&lt;" has been read. Collects every character up to the next '&gt;',
        /// which is consumed but not kept; spaces inside are kept. If input ends first, the text
        /// read so far is returned with an error code prefix.
        /// </summary>
        public order getBiblio(out string s)
        {   // Odczyt bibliotecznej zmiennej

            s = "";

            while (getChar() != '>')
            {
                if (ch == '\x0')
                {
                    s = "07 " + s;
                    return od = order.ERROR;
                }
                s += ch;
            }
            return od = order.BIBLIO;
        }
        /// <summary>
        /// Called after the opening quote has been read. Collects text up to the next quote, which
        /// is consumed but not kept; there is no escape for a quote inside. Because getChar filters
        /// comments, "//" inside the quotes still starts a line comment.
        /// </summary>
        public order getLiteral(out string s)
        {   // Odczyt łańcucha literalnego

            s = "";

            while (getChar() != '\'')
            {
                if (ch == '\x0')
                {
                    s = "06 " + s;
                    return od = order.ERROR;
                }
                s += ch;
            }
            return od = order.LITERAL;

        }
        /// <summary>
        /// Reads until the text matches pattern, ignoring case, and returns the text before it as
        /// LITERAL. For pattern "END" and input " a end", s grows to " a end" and the last three
        /// characters are removed, giving " a ".
        /// </summary>
        public order getToPattern(string pattern, out string s)
        {
            s = "";
            int i = 0;

            pattern = pattern.ToUpper();

            while (getChar() != '\x0')
            {
                s += ch;
                if (pattern.Length > 0 && pattern[i] != Char.ToUpper(ch)) i = 0;
                else if (++i >= pattern.Length)
                {
                    s = s.Remove(s.Length - (pattern.Length));
                    return od = order.LITERAL;
                }
            }
            // If input ends before the pattern appears, all text read is returned behind an error
            // code.
            s = "11 " + s;
            return od = order.ERROR;
        }
        /// <summary>
        /// Called after '{' has been read. The first '}' ends the block whatever braces came before
        /// it: for "{a{b}c}" s is "a{b", and "c}" is left in the input.
        /// </summary>
        public order getBlock(out string s)
        {   // Odczyt bloku

            s = "";

            while (getChar() != '}')
            {
                if (ch == '\x0')
                {
                    s = "05 " + s;
                    return od = order.ERROR;
                }
                s += ch;
            }
            return od = order.BLOCK;

        }
        public order getValue(out string s)
        {       // Ogólne wyciąganie wartości
            // This local hides the field od. The field is set only on return, through this.od.
            order od = order.NONE;
            bool powerFlag = false;
            bool digitFlag = false;

            s = "";

            do
            {
            } while (getChar() == ' ');

            if (ch == '\x0')
            {
                s = "04 " + s;
                return this.od = order.ERROR;
            }
            // Whatever is read here is pushed back, so the number is read from its first
            // character.
            restore();     // pierwsza cyfra czytana jest ponownie w pętli poniżej

            do
                if (Char.IsDigit(getChar()))
                {
                    s += ch;
                    digitFlag = true;
                }
                else if (ch == '.')
                {
                    // A first '.' makes the number a double. A second '.' is pushed back and ends
                    // the number.
                    if (od == order.NONE)
                    {
                        s += ch;
                        od = order.VALUE_DOUBLE;
                    }
                    else
                    {
                        restore();
                        return this.od = od;
                    }
                }
                else if (od == order.VALUE_DOUBLE)
                {
                    // This branch is tested before the hex-letter branch, so after a '.' an 'e' or
                    // 'E' is an exponent, not a hex digit, and a second exponent letter ends the
                    // number.
                    if (ch == 'E' || ch == 'e')
                    {
                        if (powerFlag)
                        {
                            restore();
                            return this.od = od;
                        }
                        powerFlag = true;
                        s += ch;
                    }
                    else if (powerFlag && Char.ToUpper(s[s.Length - 1]) == 'E')
                    {
                        // A sign is taken only directly after the exponent letter. "1.5e-3;" reads
                        // as "1.5e-3", and ';' is pushed back with VALUE_DOUBLE returned.
                        if (ch == '+' || ch == '-') s += ch;
                        else
                        {
                            restore();
                            return this.od = od;
                        }
                    }
                    else
                    {
                        restore();
                        return this.od = od;
                    }
                }
                else if (ch >= 'A' && ch <= 'F' || ch >= 'a' && ch <= 'f')
                {
                    if (od == order.NONE || od == order.VALUE_HEX)
                    {
                        s += ch;
                        od = order.VALUE_HEX;
                    }
                    else
                    {
                        restore();
                        return this.od = od;
                    }
                }
                else if (ch == 'x' || ch == 'X')
                {
                    // 'x' is accepted only as the second character, right after a single '0', as
                    // in "0x1F"; in any other place it ends the number.
                    if (s.Length == 1 && s[0] == '0' && od == order.NONE)
                    {
                        s += ch;
                        od = order.VALUE_HEX;
                    }
                    else break;
                }
                else if (!digitFlag && (ch == '+' || ch == '-'))
                {
                    // Signs are kept only before the first digit.
                    s += ch;
                }
                else break;
            while (true);
            // Pushes back the character that ended the number so the next token starts with it.
            restore();
            if (s.Length > 0)
                return this.od = order.VALUE_INTEGER;
            // getSilna liczba ? to co mamy zwracamy jako wyraz poszukiwany jako NULL
            return this.od = order.NONE;
        }

        /// <summary>
        /// Returns one token per call. Single characters map straight to operator kinds, '=' looks
        /// one character ahead, and quotes, backslashes and braces hand off to the matching reader
        /// with the token text in s. Letters go to getName and digits to getValue.
        /// </summary>
        public order get(out string s)
        {   // Glowna metoda odczytu znaku formy pliku wejściowego

            // Char.IsWhiteSpace is false for '\0', so the loop stops at end of input. getChar has
            // already dropped line breaks, so this loop skips spaces and tabs.
            do getChar(); while (Char.IsWhiteSpace(ch));    // odstępy między symbolami są pomijane
            s = "";

            if (ch == '\x0')              // OK ale i EOF
                return order.EOF;


            switch (ch)
            {
                case '+':
                    return this.od = order.PLUS;
                case '*':
                    return this.od = order.MULTIPLE;
                case '(':
                    return this.od = order.NAWIAS_OT;
                case ')':
                    return this.od = order.NAWIAS_ZAM;
                case '=':
                    // "==" gives EQUAL. Otherwise restore pushes back the character after '=' and
                    // the token is LET.
                    getChar();
                    if (ch == '=') return this.od = order.EQUAL;
                    restore();
                    return this.od = order.LET;
                case ',':
                    return this.od = order.COMMA;
                case ';':
                    return this.od = order.SEMICOLA;
                case '/':
                    return this.od = order.DIVIDE;

                case '-':
                    s = "";
                    return this.od = order.MINUS;

                case '\'':
                    return this.od = getLiteral(out s);      // OK
                case '\\':
                    // After a backslash, '<' starts a library name, and a second backslash starts
                    // a symbol reference "\\name" whose name becomes the VALUE_SYMBOL text.
                    getChar();
                    if (ch == '<') return this.od = getBiblio(out s);
                    else if (ch == '\\')
                    {
                        if (getName(out s) == order.NAME) return this.od = order.VALUE_SYMBOL;

                        s = "01 \\\\" + ch;
                        return this.od = order.ERROR;
                    }
                    // Any other character after a single backslash is pushed back and reported
                    // behind error code "02".
                    restore();
                    s = "02 \\" + ch;
                    return this.od = order.ERROR;
                case '{':
                    return this.od = getBlock(out s);

            }
            // The first letter or digit is pushed back, so that getName and getValue read it.
            if (Char.IsLetterOrDigit(ch)) restore();
            // restore reloaded ch from the same position, so ch still holds the token's first
            // character. This means a name cannot start with a digit or '_'.
            if (Char.IsLetter(ch))
                return this.od = getName(out s);   // OK

            else if (Char.IsDigit(ch))
                return this.od = getValue(out s);  // OK
            // Any character that no rule above accepts is reported behind error code "03",
            // together with that character.
            s = "03 " + ch;
            return this.od = order.ERROR;  // NIEDYZWUALNE
        }
    }

    /// <summary>
    /// One named entry of a symbol table: a name, the token kind of its value, and the value text.
    /// </summary>
    public class SymbolElement
    {   //Jeden element symboli, zmiennych, funkcji
        private string name;
        private order type;     // Typ
        private string argument;    // Opis

        public SymbolElement(string n, order o, string a)
        {
            name = n;
            argument = a;
            type = o;
        }
        public bool Good
        {
            // False when the name or argument is empty or the kind is NONE. The empty entries
            // returned by failed SymbolArray lookups are therefore never Good.
            get { return !(name.Length <= 0 || argument.Length <= 0 || type == order.NONE); }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Argument
        {
            get { return argument; }
            set { argument = value; }
        }
        public order Type
        {
            get { return type; }
            set { type = value; }
        }
        /// <summary>
        /// Orders entries by name with String.Compare(string, string), which uses the current
        /// culture. Any exception, for example a NullReferenceException from a null first argument,
        /// makes the pair count as equal.
        /// </summary>
        public static int CompareSort(SymbolElement first, SymbolElement second)
        {
            try
            {
                return String.Compare(first.name, second.name);
            }
            catch (Exception)
            {
                return 0;
            }
        }

    }
    /// <summary>
    /// Keeps SymbolElement entries in insertion order and finds them by linear scan. Lookups that
    /// miss return a new empty entry, never null.
    /// </summary>
    public class SymbolArray
    {   // Struktura symboli zmiennych zorientowana na iteractywne wyszukiwanie na bazie rozmiaru stringów
        protected List<SymbolElement> SymbolTab;   // Tablica alternatwyna dziur nie nie mogla być

        public SymbolArray()
        {
            SymbolTab = new List<SymbolElement>();
        }
        /// <summary>
        /// Builds a new list that holds the same element objects, so changing an element's
        /// properties through one array shows in the other.
        /// </summary>
        public SymbolArray(ref SymbolArray t)
        {
            SymbolTab = new List<SymbolElement>();
            foreach (SymbolElement sej in t.SymbolTab)
                SymbolTab.Add(sej);
        }

        public SymbolElement this[int i]
        {
            get
            {
                // An index out of range gives a fresh empty entry; changing that entry does not
                // affect the array.
                if (i < 0 || i >= SymbolTab.Count) return new SymbolElement("", order.NONE, "");
                return SymbolTab[i];
            }
            set
            {
                // An index out of range is ignored. Otherwise the entry at i is swapped for value
                // and the count stays the same.
                if (i < 0 || i >= SymbolTab.Count) return;
                SymbolElement tmp = SymbolTab[i];
                SymbolTab.Remove(tmp);
                SymbolTab.Insert(i, value);
            }
        }
        public SymbolElement this[string key]
        {
            get
            {
                // Returns the first entry whose name equals key exactly; case matters.
                foreach (SymbolElement sej in SymbolTab)
                    if (key == sej.Name)
                        return sej;
                return new SymbolElement("", order.NONE, "");

            }
            set
            {
                // Replaces the first entry with this name in place, or appends value if there is
                // none, so assigning to a name twice keeps one entry. The stored entry keeps
                // value's own Name, even if it differs from key.
                for (int i = 0; i < SymbolTab.Count; i++)
                {
                    if (SymbolTab[i].Name == key)
                    {
                        SymbolElement tmp = SymbolTab[i];
                        SymbolTab.Remove(tmp);
                        SymbolTab.Insert(i, value);
                        return;
                    }
                }
                SymbolTab.Add(value);
            }
        }
        /// <summary>
        /// Duplicate names are not checked. With duplicates, the string indexer only ever finds the
        /// first one.
        /// </summary>
        public void Append(SymbolElement s)
        {
            SymbolTab.Add(s);
        }
        public void Append(ref SymbolElement s)
        {
            SymbolTab.Add(s);
        }
        public void Append(string n, order o, string a)
        {
            SymbolTab.Add(new SymbolElement(n, o, a));
        }
        public void Append(ref SymbolArray sym)
        {
            foreach (SymbolElement sej in sym.SymbolTab)
                SymbolTab.Add(sej);
        }
        public void Sort()
        {
            // List.Sort is not stable, so entries with equal names may change their relative
            // order.
            SymbolTab.Sort(SymbolElement.CompareSort);
        }
    };

    /// <summary>
    /// Runs a script from its constructor and passes the resulting text to the Sending delegate.
    /// Text is built in s, o tracks whether text is waiting or an error happened, and name
    /// assignments live in Symbols.
    /// </summary>
    public class SeqSender
    {
        /// <summary>
        /// Receives each piece of finished text the script produces.
        /// </summary>
        public delegate void SendingDefinition(string s);        // Delegat do funkcji wysyłającej ciąg sekwencji

        private SendingDefinition Sending;                  // Funkcja wysyłki
        private InputBufferClass Buf;                       // Bufor obliczeniowy
        private SymbolArray Symbols;                        // Symbole przechowywane w klasie

        /// <summary>
        /// NONE means nothing is waiting, LITERAL means s holds text to send at the end of the
        /// script, and ERROR means s holds an error code with its text and further tokens are
        /// ignored.
        /// </summary>
        protected order o;   // Flaga wyników i informacji
        /// <summary>
        /// Text built so far, or the error message once o is ERROR.
        /// </summary>
        protected string s = "";

        //======================  Pamięć operacyjna obiektu  ========================
        private int controlSumStart = -1;   //Indeks wystapienia start sumy kontrolnej
        /// <summary>
        /// Byte order used by ConvertBin, switched by \&lt;FIRST_LSB&gt; and \&lt;FIRST_MSB&gt;.
        /// Nested senders get a copy of the value, so a switch made in a nested sender does not
        /// affect its parent.
        /// </summary>
        public bool firstLSBFlag = true;      // Flaga pierwszych bitów LSB czy MSB

        // Konstruktory
        public SeqSender(ref string s, SendingDefinition send)
        {
            Buf = new InputBufferClass(s);
            Sending = send;
            Symbols = new SymbolArray();
            // The whole script runs here, so creating the object is what sends the text.
            // Afterwards o and s hold the final state.
            Doing();
        }
        public SeqSender(string s, SendingDefinition send)
        {
            Buf = new InputBufferClass(s);
            Sending = send;
            Symbols = new SymbolArray();
            Doing();
        }
        public SeqSender(char[] s, SendingDefinition send)
        {
            Buf = new InputBufferClass(s);
            Sending = send;
            Symbols = new SymbolArray();
            Doing();
        }
        public SeqSender(ref char[] s, SendingDefinition send)
        {
            Buf = new InputBufferClass(s);
            Sending = send;
            Symbols = new SymbolArray();
            Doing();
        }
        // Konstruktor pomocniczny do składania bloków i wywołań
        public SeqSender(string st, order ot, SeqSender seq)
        {
            // This constructor does not call Doing. It only wraps st as ready-made text of kind
            // ot, sharing the parent's Sending delegate and Symbols table.
            Buf = new InputBufferClass(st);
            o = ot;
            s = st;
            Sending = seq.Sending;
            // The same SymbolArray object is shared, so entries added through either sender are
            // seen by both.
            Symbols = seq.Symbols;
            controlSumStart = -1;
            firstLSBFlag = seq.firstLSBFlag;

        }
        public SeqSender(string st, order ot, ref SeqSender seq)
        {
            Buf = new InputBufferClass(st);
            o = ot;
            s = st;
            Sending = seq.Sending;
            Symbols = seq.Symbols;
            controlSumStart = -1;
            firstLSBFlag = seq.firstLSBFlag;
        }
        /// <summary>
        /// Writes the low i bytes of v as "[xHH]" groups. For v = 0x1234 and i = 2 the result is
        /// "[x34][x12]" with LSB first and "[x12][x34]" with MSB first.
        /// </summary>
        private string ConvertBin(int v, int i)
        {
            string result = "";
            if (firstLSBFlag)
                while (i-- > 0)
                {
                    result += String.Format("[x{0:X2}]", v & 255);
                    v = v >> 8;
                }
            else
                while (i-- > 0)
                {
                    result = String.Format("[x{0:X2}]", v & 255) + result;
                    v = v >> 8;
                }
            return result;
        }

        private string biblioExecute(string st)
        {
            // Library names are matched ignoring case. Names that change settings, and unknown
            // names, return an empty string. Clock values come from the local time.
            switch (st.ToUpper())
            {
                case "FIRST_LSB":
                    firstLSBFlag = true;
                    break;
                case "FIRST_MSB":
                    firstLSBFlag = false;
                    break;
                case "YEAR":
                    return (DateTime.Now.Year).ToString();
                case "YEAR_S":
                    return (DateTime.Now.Year - 2000).ToString();
                case "YEAR_B":
                    return ConvertBin(DateTime.Now.Year, 4);
                case "YEAR_SB":
                    return ConvertBin(DateTime.Now.Year - 2000, 2);
                case "MONTH":
                    return (DateTime.Now.Month).ToString();
                case "MONTH_B":
                    return ConvertBin(DateTime.Now.Month, 2);
                case "DAY":
                    return (DateTime.Now.Day).ToString();
                case "DAY_B":
                    return ConvertBin(DateTime.Now.Day, 2);
                case "HOUR":
                    return (DateTime.Now.Hour).ToString();
                case "HOUR_B":
                    return ConvertBin(DateTime.Now.Hour, 2);
                case "MINUTE":
                    return (DateTime.Now.Minute).ToString();
                case "MINUTE_B":
                    return ConvertBin(DateTime.Now.Minute, 2);
                case "SECOND":
                    return (DateTime.Now.Second).ToString();
                case "SECOND_B":
                    return ConvertBin(DateTime.Now.Second, 2);
                case "DATE":
                    // DateTime.Date keeps a midnight time part, so this text includes a time of
                    // 00:00:00 in the current culture's format.
                    return (DateTime.Now.Date).ToString();
                case "TIME":
                    return (DateTime.Now.ToLocalTime()).ToLongTimeString();
                case "START_SUM":
                    // Stores the current length of the text built so far.
                    controlSumStart = s.Length;
                    break;
                

                default: break;
            }
            return "";
        }

        // Otrzymywanie wartości symbolu dla obliczeń
        private string getSymbolValue(string s)
        {
            // A name with no entry gives the empty entry, whose Argument is "", so an unknown
            // symbol adds nothing.
            SymbolElement sej = Symbols[s];
            return sej.Argument;
        }

        /// <summary>
        /// Reads one token and calls itself for the next one, until the end of the script or an
        /// error.
        /// </summary>
        private void Doing()
        {   // Rozwinięcie w metodę

            //  Jezeli nastapil blad w konstruktorze to juz nie uruchamiamy maszynki
            if (o == order.ERROR) return;

            order ot;
            string st;
            // The token read here drives the switch, and st holds its text.
            switch (ot = Buf.get(out st))
            {

                case order.EOF:
                case order.NONE:
                    // At end of input, text waiting in s is sent exactly once. With nothing
                    // waiting, processing ends quietly.
                    if (this.o == order.LITERAL) Sending(this.s);
                    else if (this.o == order.NONE) return;
                    else
                    {
                        o = order.ERROR;
                        s = "10 " + st;
                    }
                    break;
                case order.ERROR:
                    // The reader's message already carries its error code. Later calls to Doing
                    // return at once because o is ERROR.
                    o = ot;
                    s = st;
                    break;

                case order.BIBLIO:
                    s += biblioExecute(st);
                    // Settings such as \<FIRST_MSB> add "" here. They set o to LITERAL only if s
                    // already holds text, so a script containing only such a setting sends
                    // nothing.
                    if (s.Length > 0) o = order.LITERAL;    // wysyłane na końcu skryptu
                    break;
                case order.VALUE_SYMBOL:   // Rozpoznanie symbolu zmiennej
                    s += getSymbolValue(st);
                    break;

                // SEQ and CALL are matched ignoring case; any other name starts an assignment.
                case order.NAME:   // Podstawowe kryterium sterowania drogą rozwoju programu. Czyli rozpoznanie, które wyrazy sa kluczowe a które nie.
                    switch (st.ToUpper())
                    {
                        case "SEQ":
                            // The body ends at the first "END" in any case, even inside a longer
                            // word: in "SEQ 'x' send END" the body is " 'x' s".
                            if ((ot = Buf.getToPattern("END", out st)) == order.ERROR)
                            {
                                this.o = ot;
                                this.s = st;
                                return;
                            }
                            // The SEQ body is text up to "END". par starts as LITERAL with that
                            // text, so par.s is the raw body and is sent unexpanded, once.
                            SeqSender par = new SeqSender(st, ot, this);
                            if (par.o == order.LITERAL)
                            {
                                Sending(par.s);
                            }
                            break;
                        case "CALL":
                            string ss = "";
                            // Expects the tokens '(' then \\name then ')'. For "v == 'abc'"
                            // followed by "CALL(\\v)", "abc" is sent right away and is not added
                            // to s.
                            if (Buf.get(out st) == order.NAWIAS_OT && Buf.get(out st) == order.VALUE_SYMBOL)
                            {
                                ss = getSymbolValue(st);
                                if (Buf.get(out st) == order.NAWIAS_ZAM && ss.Length > 0)
                                {
                                    Sending(ss);
                                    break;
                                }
                            }
                            // A wrong token or an empty stored value ends with error code "09".
                            o = order.ERROR;
                            this.s = "09 " + ss;
                            break;
                        default:   // w sekwencji pojawiła się zmienna do podstwienia pod wartości
                            string name = st;
                            // Assignment needs the "==" token (EQUAL). A single '=' gives LET and
                            // ends with error code "10".
                            if (Buf.get(out st) != order.EQUAL) { o = order.ERROR; this.s = "10 " + st; break; }
                            order oo;
                            string value;
                            switch (oo = Buf.get(out value))
                            {
                                case order.LITERAL:
                                case order.VALUE_INTEGER:
                                case order.VALUE_DOUBLE:
                                case order.VALUE_HEX:
                                case order.BLOCK:
                                    // The value's token kind is stored with it. A literal is
                                    // stored without its quotes and a block without its braces;
                                    // assigning again to the same name replaces the earlier entry.
                                    Symbols[name] = new SymbolElement(name, oo, value);
                                    break;
                                case order.EOF:
                                    o = order.ERROR;
                                    this.s = "01 " + value;
                                    break;
                                case order.ERROR:
                                    o = order.ERROR;
                                    this.s = value;
                                    break;
                                // Names, operators, symbol references and library names are not
                                // accepted as values.
                                default:
                                    o = order.ERROR;
                                    this.s = "03 " + value;
                                    break;
                            }
                            break;
                    }
                    break;
                case order.NAWIAS_ZAM:
                    // A ')' stops reading at once. The EOF case is never reached, so text waiting
                    // in s is not sent.
                    return;

                case order.BLOCK:
                    // The helper constructor does not run Doing, so blok.o is BLOCK and blok.s is
                    // the block's raw inner text. That text is appended unexpanded and sent at the
                    // end of the script: "{A B}" adds "A B".
                    SeqSender blok = new SeqSender(st, ot, this);
                    if (blok.o == order.ERROR)
                    {
                        this.o = order.ERROR;
                        this.s = blok.s;
                    }
                    else
                    {
                        this.s += blok.s;
                        o = order.LITERAL;
                    }
                    break;

                case order.END:
                    return;
            }
            // Tokens with no case above, such as a top-level quoted literal, number or operator,
            // fall through and are skipped. Each token adds one nested call, so stack use grows
            // with the token count and a very long script can overflow the stack.
            if (ot != order.EOF && ot != order.NONE) Doing();
        }
    }
    // --------------------------------- Sekwenser wersja druga ----------------------
    public class SeqSenderClass
    {
        /// <summary>
        /// Token kinds read by SeqSenderClass. END (also produced by ';'), EOF and ERROR end
        /// Execute's loop.
        /// </summary>
        public enum eventSymbol
        {   // Wszystkie dozwolone symbole w języku sekwencji nadaje    r
            EOF = -2,          //Nieznaleziony symbol wymagany w dalszym działaniu
            ERROR = -1,          //Sekwencja napotkała błąd  
            NONE = 0,   		//Nieznany symbol, forma pusta, brak skoku
            PLUS = 1,          // +
            MULTIPLE = 2,          // *
            EQUAL = 3,          // ==
            LET = 4,          // =
            COMMA = 5,          // ,
            DIVIDE = 6,          // / 
            BIBLIO = 7,          // \< >
            MINUS = 8,          //-
            LITERAL = 9,          // ' '
            NAME = 10,          // Nazwa zmiennej, funkcji itp.
            VALUE_INTEGER = 11,          // Wartosci liczbowe typu decimal 234234
            VALUE_DOUBLE = 12,
            VALUE_HEX = 13,
            BLOCK = 14,          // Blok {}
            CALLING = 15,          // Podstanowienie funkcji \\NAME
            END = 16,    			    //Zakończenie
        };        // Lista typów symboli dla lepszego wyglądu

        /// <summary>
        /// A value type, so an element read from a List&lt;Symbol&gt; is a copy, and setting its
        /// properties does not change the list.
        /// </summary>
        public struct Symbol
        {   //Wiersz symbloli wyrazu
            string name;
            eventSymbol oper;     // Typ
            string argument;    // Opis

            public Symbol(string n, eventSymbol e, string a)
            {
                name = n;
                argument = a;
                oper = e;
            }
            public bool Good
            {
                get { return !(name.Length <= 0 || argument.Length <= 0 || oper == eventSymbol.NONE); }
            }
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            public string Argument
            {
                get { return argument; }
                set { argument = value; }
            }
            public eventSymbol Oper
            {
                get { return oper; }
                set { oper = value; }
            }
        };

        /// <summary>
        /// Texts of the symbols that Execute gathered, joined in order; filled during construction.
        /// </summary>
        public string executeString;        // Napis wyniku
        /// <summary>
        /// Kind of the last symbol read, which after construction is END, EOF or ERROR.
        /// </summary>
        public eventSymbol executeSymbol;     // Typ zakończenia

        /// <summary>
        /// An uppercased copy of the script, so library names are compared in upper case and
        /// literal text comes out in upper case.
        /// </summary>
        private string buf;         // Bufor roboczy
        private int index;          // Indeks przetwarzania

        /// <summary>
        /// Gathers symbol texts during Execute; turned into executeString at the end.
        /// </summary>
        private BufferT<char> executeBuf;                            // Miesjce docelowe wyjścia przetwarzania
        private List<Symbol> SymbolTab;      // Tablica symboli zmiennych

        // ------------ Prywatne metody klasy ----------------------

        private Symbol GetFromSymbolTable(string s)
        {
            return SymbolTab[0];
        }

        public SeqSenderClass(ref string s)
        {
            // The script is uppercased and read in full by Execute before the constructor returns.
            buf = s.ToUpper(); index = 0;
            executeString = ""; executeSymbol = eventSymbol.NONE;
            SymbolTab = new List<Symbol>();
            executeBuf = new BufferT<char>();
            Execute();
        }
        public SeqSenderClass(string s)
        {
            buf = s.ToUpper(); index = 0;
            executeString = ""; executeSymbol = eventSymbol.NONE;
            SymbolTab = new List<Symbol>();
            executeBuf = new BufferT<char>();
            Execute();
        }
        public SeqSenderClass(string s, ref List<Symbol> t)
        {
            buf = s.ToUpper(); index = 0;
            executeString = ""; executeSymbol = eventSymbol.NONE;
            // The caller's list is kept by reference, not copied.
            SymbolTab = t;
            executeBuf = new BufferT<char>();
            Execute();
        }
        /// <summary>
        /// At the end it returns '\0' and sets index to Length + 1. For buf "ab" at index 2, index
        /// becomes 3; one RestoreChar puts it back to 2, so the next read returns '\0' again.
        /// </summary>
        private char GetChar()
        {	// Otrzymuje znak z bufora sekwencji wysyłania

            if (index < buf.Length) return buf[index++];

            index = buf.Length + 1;     // RestoreChar wraca wtedy na koniec bufora
            return '\x0';
        }

        /// <summary>
        /// Steps back only one character. It cannot undo comments skipped by GetFirstNoEmptyChar.
        /// </summary>
        private void RestoreChar()
        {   // Odzyskuje znak dla szybkiego działania poprzedniego indeksu

            if (index >= 0) index--;

        }
        /// <summary>
        /// Only ASCII letters count, so any other first character of a symbol gives ERROR.
        /// </summary>
        private bool isAlpha(char ch)
        {	// Wersja uniwersalna do symboli zmiennej i wyrazów

            if ('A' <= ch && ch <= 'Z') return true;
            if ('a' <= ch && ch <= 'z') return true;
            return false;

        }
        private bool isDigit(char ch)
        {
            if (ch >= '0' && ch <= '9') return true;
            return false;

        }
        private bool isxDigit(char ch)
        {   // Wersja szesnastkowa

            if (isDigit(ch)) return true;  // Patrz wyżej
            if (ch >= 'A' && ch <= 'F') return true;
            if (ch >= 'a' && ch <= 'f') return true;
            return false;
        }

        /// <summary>
        /// "END" gives END with empty text. Any other name is returned as VALUE_INTEGER with the
        /// name as its text, so "\&lt;ABC&gt;" adds "ABC".
        /// </summary>
        private eventSymbol ExecuteBiblio(string e, out string s)
        {
            e = e.ToUpper();
            switch (e)
            {
                case "END": s = ""; return eventSymbol.END;
            }
            s = e; return eventSymbol.VALUE_INTEGER;
        }

        /// <summary>
        /// Skips spaces, CR, LF and both comment forms, but not tabs, and returns the first other
        /// character, or '\0' at the end. A '/' at the very end is still returned as '/', because
        /// RestoreChar steps back from Length + 1.
        /// </summary>
        private char GetFirstNoEmptyChar()
        {
            char ch;
            do
            {   // Ucięcie poprzednich wyrażeń tak by znaleźć pierwszy znak
                ch = GetChar();
                if (ch == ' ') continue;
                else if (ch == '\r') continue;
                else if (ch == '\n') continue;
                else if (ch == '/')
                {
                    if ((ch = GetChar()) == '/')
                    {
                        // A line comment ends at CR or LF, and the loop carries on looking for a
                        // real character.
                        while ((ch = GetChar()) != 0)
                        {
                            if (ch == '\r' || ch == '\n') break;
                        }
                    }
                    else if (ch == '*')
                    {
                        char last = '\x0';
                        while ((ch = GetChar()) != 0)
                        {
                            // Ends at the first '*' directly followed by '/'.
                            if (last == '*' && ch == '/') break;
                            last = ch;
                        }
                    }
                    else { RestoreChar(); ch = '/'; break; }   // dzielenie: znak po '/' czytany ponownie
                }
                else break;
            } while (true);
            return ch;
        }


        /// <summary>
        /// Reads one symbol. Single-character operators return at once; other symbols are scanned
        /// from their first character at beg, and s gets their text.
        /// </summary>
        private eventSymbol GetSymbol(out string s)
        {   // Odczyt znaków sekwencji sterującej

            eventSymbol symbol = eventSymbol.NONE;

            char ch;
            int beg, base1;
            SeqSenderClass br;
            int i;
            //  Ucięcie poprzednich wyrażeń tak by znaleźć pierwszy znak
            ch = GetFirstNoEmptyChar();
            if (ch == '\x0') { s = ""; return eventSymbol.EOF; }

            switch (ch)
            {
                case '+':
                    s = ""; return eventSymbol.PLUS;
                case '*':
                    s = ""; return eventSymbol.MULTIPLE;
                case '=':
                    ch = GetChar();
                    if (ch == '=') { s = ""; return eventSymbol.EQUAL; }
                    RestoreChar(); s = ""; return eventSymbol.LET;
                case ',':
                    s = ""; return eventSymbol.COMMA;
                case ';':
                    s = ""; return eventSymbol.END;
                case '/':
                    s = ""; return eventSymbol.DIVIDE;
                case '-':
                    s = ""; return eventSymbol.MINUS;
                case '\'':
                    symbol = eventSymbol.LITERAL;
                    break;
                case '\\':
                    // After a backslash, anything other than '<' is pushed back and marks a
                    // CALLING symbol.
                    ch = GetChar(); if (ch == '<') symbol = eventSymbol.BIBLIO;
                    else
                    {
                        symbol = eventSymbol.CALLING;
                        RestoreChar();
                    }
                    break;
                case '{':
                    symbol = eventSymbol.BLOCK;
                    break;
                default:
                    if (isAlpha(ch)) symbol = eventSymbol.NAME;
                    else if (isDigit(ch)) symbol = eventSymbol.VALUE_INTEGER;
                    else { s = ""; return eventSymbol.ERROR; }
                    break;
            }
            // beg is the symbol's first character: the '<' of a library name, the backslash of a
            // CALLING symbol, the opening quote of a literal, or the '{' of a block.
            beg = index - 1;

            switch (symbol)   // Tylko tu obie drogi powinny omijać następną
            {
                case eventSymbol.BIBLIO:
                    // The library name may contain only letters and digits. For "\<END>" with '<'
                    // at beg, index ends just past '>', so the substring has length 3 and holds
                    // "END".
                    do { ch = GetChar(); } while (isAlpha(ch) || isDigit(ch));
                    if (ch == '>')     // beg wskazuje '<', nazwa leży między '<' a '>'
                        return ExecuteBiblio(buf.Substring(beg + 1, index - beg - 2), out s);
                    // Any other character, including a space inside the name, ends with ERROR, and
                    // that character is not pushed back.
                    s = ""; return eventSymbol.ERROR;
                case eventSymbol.LITERAL:
                    do
                    {
                        ch = GetChar();
                        // A literal cannot span lines. Its text keeps both quotes: "'ab'" yields
                        // "'AB'".
                        if (ch == '\r' || ch == '\n' || ch == '\x0') { s = ""; return eventSymbol.ERROR; }
                    } while (ch != '\'');
                    s = buf.Substring(beg, index - beg);
                    return symbol;
                case eventSymbol.BLOCK:
                    // Counts brace depth. GetFirstNoEmptyChar is used, so braces inside comments
                    // do not count, but braces inside quotes do. "{a{b}c}" goes 1, 2, 1, 0.
                    i = 1;
                    do
                    {
                        ch = GetFirstNoEmptyChar();

                        if (ch == '{') i++;
                        else if (ch == '\x0') { s = ""; return eventSymbol.ERROR; }
                        else if (ch == '}') if (--i == 0) break;

                    } while (true);
                    s = buf.Substring(beg, index - beg);
                    // The block's inside, without its braces, is parsed by a fresh instance with its
                    // own empty symbol table, so names from outside are not visible in it. A block
                    // that reads to its end counts as BLOCK.
                    br = new SeqSenderClass(buf.Substring(beg + 1, index - beg - 2));
                    // If the inner script stopped at ';', END is returned to the outer Execute,
                    // which then stops too. "{'a'; 'b'}" gives "'A'" with END.
                    s = br.executeString;
                    return br.executeSymbol == eventSymbol.EOF ? eventSymbol.BLOCK : br.executeSymbol;
                case eventSymbol.NAME:
                    do
                    {
                        // A name is letters, digits and '_' after a first letter. The stopping
                        // character is pushed back.
                        ch = GetChar();
                    } while (isAlpha(ch) || isDigit(ch) || ch == '_');

                    RestoreChar();
                    s = buf.Substring(beg, index - beg);
                    return symbol;
                case eventSymbol.CALLING:
                    // The name after the backslash is not read here. It comes back next as a
                    // separate NAME symbol, which Execute ignores.
                    s = "";
                    return symbol;


            }
            // base1 counts dots, so a single '.' makes the number a double and a second '.' ends
            // it: "1.5.2" reads as "1.5". Hex letters are taken only after "0X".
            base1 = 0;
            do
            {
                ch = GetChar();
                if (isDigit(ch)) continue;
                if (ch == 'x' || ch == 'X') 		// Hexadecjamlna forma literału liczbowego
                {
                    // index - beg is 2 only when the 'X' is the second character, so "0X1F"
                    // becomes VALUE_HEX while "12X" ends at "12".
                    if (index - beg == 2)
                        if (buf[beg] == '0')
                        {
                            symbol = eventSymbol.VALUE_HEX; continue;
                        }

                    break;
                }
                else if (ch == '.' && base1 == 0) { base1++; symbol = eventSymbol.VALUE_DOUBLE; continue; };
                // Because buf is uppercased, only 'A' to 'F' can reach this test.
                if (symbol == eventSymbol.VALUE_HEX && isxDigit(ch)) continue;
                break;
            } while (true);
            // Pushes back the character that ended the number.
            RestoreChar();
            s = buf.Substring(beg, index - beg);
            return (symbol);			// Wartość
        }
        // --------


        private Symbol GetSymbol()
        {   // Otrzymanie wartości symbolu celem przekazania go dalej.
            Symbol br = new Symbol("ala", eventSymbol.NONE, "ma");

            return br;
        }

        // Rozwinięcie w metodę
        private void Execute()
        {   // Przepisanie bufora wyjścia do wyniku

            // The script is read symbol by symbol until END, EOF or ERROR. Literals, numbers and
            // blocks go to executeBuf; names add nothing.
            string s;
            do
            {
                executeSymbol = GetSymbol(out s);
                // Error texts are not gathered. The empty texts of END and CALLING add nothing.
                if (executeSymbol != eventSymbol.NAME && executeSymbol != eventSymbol.ERROR)
                    executeBuf.Append(s);
            } while (executeSymbol != eventSymbol.END && executeSymbol != eventSymbol.EOF && executeSymbol != eventSymbol.ERROR);
            // The collected texts become the public result.
            executeString = executeBuf.ToString();
        }   // Wyników nie zwracamy wykorzystujemy pole obiektu
    };

}
