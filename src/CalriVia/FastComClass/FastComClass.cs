/*
 * Drives a Windows serial port through kernel32 calls. The caller sets the port name, baud rate,
 * word length, parity and stop bits in fields; Open then checks them, opens the device with
 * CreateFile, writes a Dcb and read/write timeouts, and makes EV_TXEMPTY the only event in the
 * mask. Writes take one of three paths chosen by slowFlag and portionFlag, and the slow and
 * portioned paths wait on WaitCommEvent for that event between pieces. Reads first ask
 * ClearCommError how many bytes are queued and request no more than that; the timed Read overloads
 * poll in a loop that restarts its countdown whenever bytes arrive. comOpenFlag and handle are the
 * state most calls test, and optional logging goes through FileLog with texts looked up by key in
 * Language.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

namespace CalriVia.FastComClass
{
    /// <summary>
    /// An instance holds at most one open handle. Open returns false while IsOpen is true, so Close
    /// has to run before the same object can open a port again.
    /// </summary>
    public class FastComClass
    {
        //ctrl bits in EvtMask
        private const uint EV_BREAK = 0x0040;  //- A break was detected on input.
        private const uint EV_CTS = 0x0008;    //-The CTS (clear-to-send) signal changed state.
        private const uint EV_DSR = 0x0010;    //-The DSR (data-set-ready) signal changed state.
        private const uint EV_ERR = 0x0080;    //-A line-status error occurred.
        private const uint EV_RING = 0x0100;   //-A ring indicator was detected.
        private const uint EV_RLSD = 0x0020;   //-The RLSD (receive-line-signal-detect) signal changed state.
        private const uint EV_RXCHAR = 0x0001; //-A character was received and placed in the input buffer.
        private const uint EV_RXFLAG = 0x0002; //-The event character was received and placed in the input buffer.
        /// <summary>
        /// This is the only mask Open passes to SetCommMask. As a result, WaitCommEvent in
        /// WritePortion and WriteSlow returns once the driver's output buffer has drained.
        /// </summary>
        private const uint EV_TXEMPTY = 0x0004;//-The last character in the output buffer was sent.

        //ctrl bits in ClearCommand
        private const uint PURGE_TXABORT = 0x0001;     //-clear all data from Send buffor
        private const uint PURGE_RXABORT = 0x0002;     //-clear all data from Receive buffor
        private const uint PURGE_TXCLEAR = 0x0004;     //-clear same buffors
        private const uint PURGE_RXCLEAR = 0x0008;     //-clear same buffors

        /// <summary>
        /// Static, so this is one flag shared by every instance in the process, not one per port.
        /// </summary>
        public static bool reserveSemaphore = false;
        /// <summary>
        /// Test-and-set: the first caller gets false and takes the flag, and each later caller gets
        /// true until SemaphoreReset clears it.
        /// </summary>
        public bool SemaphoreTest()
        {
            if (!reserveSemaphore) { reserveSemaphore = true; return false; }
            return true;
        }
        public void SemaphoreReset()
        {
            reserveSemaphore = false;
        }
        /// <summary>
        /// Fills Language with the default English texts under short keys. Every log line and
        /// exception message in this class is fetched by one of these keys, so renaming a key means
        /// changing each lookup as well.
        /// </summary>
        private void LanguageInit()
        {
            Language.Append("sent", "Sent");
            Language.Append("received", "Received");
            Language.Append("opening", "Opening already opened serial port.");
            Language.Append("comName", "Name of serial port is invalid. com. Corect number must set between 1...256.");
            Language.Append("baud1", "Baud rate is invalid.");
            Language.Append("baud2", "BaudRate must be set between 5..115200.");
            Language.Append("baud3", "BaudRate must be set between 5..512000.");
            Language.Append("wordSize", "Size of word is invalid. Word length must be set 7 or 8.");
            Language.Append("parity", "Parity is invalid. Parity must be set N E O.");
            Language.Append("stop", "Stop length is invalid. Corect stop bits is 1 or 2");
            Language.Append("cannotOpen", "Cannot to open port. ");
            Language.Append("system", "System was returned NULL reference to object. Propably serial port is busy or not exist.");
            Language.Append("opened", "Serial port is opened. com");
            Language.Append("close", "Close serial port.");
            Language.Append("overload", "Buffer overload");
            Language.Append("notSent", "Buffer wasn't sent.");
            Language.Append("without", "Receive without pattern");
            Language.Append("pattern", "Receive with pattern");
            Language.Append("onlySent", "Only sent");
        }
        /// <summary>
        /// The three language setters pass the section name FAST_COM together with the file name
        /// and return whatever the LanguageClass call returns.
        /// </summary>
        public int LanguageSet(string filename)
        {
            return Language.AlternateLanguageSet("FAST_COM", filename);            
        }
        public int LanguageDefaultFileSet(string filename)
        {
            return Language.DefaultFileSet("FAST_COM", filename);
        }
        public int LanguageAlternateFileSet(string filename)
        {
            return Language.AlternateFileSet("FAST_COM", filename);
        }
        /// <summary>
        /// Reads decimal digits from the start of s and stops at the first non-digit. So "115200
        /// baud" gives 115200, while "abc", "" or a leading sign give 0. A long enough run of
        /// digits overflows long, which wraps silently in the default unchecked context.
        /// </summary>
        public long ToInteger(string s)
        {
            long value = 0;
            if (s.Length > 0)
            {
                for (int i = 0; i < s.Length; i++)
                {
                    if (!IsDigit(s[i])) break;
                    value = value * 10 + (s[i] - '0');
                }
            }
            return value;
        }
        /// <summary>
        /// Before any SetName succeeds this returns com-1, because Init sets comNumber to -1.
        /// </summary>
        public override string ToString()
        {
            return "com" + comNumber.ToString();
        }
        /// <summary>
        /// Values 0 to 4 are the parity codes the Win32 DCB expects; GiveParity maps the parity
        /// character onto them.
        /// </summary>
        public enum Parity : byte
        {
            None = 0x00,
            Odd = 0x01,
            Even = 0x02,
            Mark = 0x03,
            Space = 0x04
        }

        /// <summary>
        /// Values match the Win32 DTR_CONTROL codes and are stored in the two-bit fDtrControl
        /// section of Dcb.
        /// </summary>
        public enum DtrControl : int
        {
            Disable = 0,
            Enable = 1,
            Handshake = 2
        }
        /// <summary>
        /// Values match the Win32 RTS_CONTROL codes. Toggle is 3, which is why fRtsControl is
        /// created with a maximum of 3, taking two bits.
        /// </summary>
        public enum RtsControl : int
        {
            Disable = 0,
            Enable = 1,
            Handshake = 2,
            Toggle = 3
        }
        /// <summary>
        /// These codes are written directly into Dcb.StopBits. One stop bit is code 0, so
        /// stopLength must pass through GiveStopBit rather than being cast.
        /// </summary>
        public enum StopBits : byte
        {
            One = 0x00,           // Sets the number of stop bits used for each character to 1.
            OnePointFive = 0x01,  // Sets the number of stop bits used for each character to 1.5.
            Two = 0x02            // Sets the number of stop bits used for each character to 2.
        }

        [DllImport("kernel32.dll")]
        public static extern bool PurgeComm(IntPtr hFile, uint f);

        /// <summary>
        /// Besides clearing the port's error state, this fills COMSTAT with the input and output
        /// queue counts that TestQueue reads.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool ClearCommError([In] IntPtr hFile, [Optional] out uint lpErrors, [Optional] out COMSTAT lpStat);
        //used to clear system errians back order

        private nint handle;
        /// <summary>
        /// Set once CreateFile has returned a usable handle. IsOpen clears it if handle has become
        /// zero, and Close clears it after CloseHandle.
        /// </summary>
        private bool comOpenFlag = false;

        /// <summary>
        /// Milliseconds for ReadTotalTimeoutConstant; Open raises 0 or 1 to 2 before using it.
        /// </summary>
        private uint actRdTimeout = 1;	
        /// <summary>
        /// Open accepts 5 to 115200 for port numbers 1 and 2, and 5 to 512200 for higher numbers.
        /// It is also the divisor in every timing derived from line speed, which the lower bound
        /// keeps from being zero.
        /// </summary>
        public uint baudRate = 115200;          /* default value */ 
        public int wordLength = 8;        //word length == 7 or 8
        /// <summary>
        /// Makes Write send through WritePortion in chunks of at most 63 bytes, unless slowFlag is
        /// also set, which takes precedence.
        /// </summary>
        public bool portionFlag = false;			   // write large string in portion by portion specific with serial port driver
        /// <summary>
        /// Open accepts only 'N', 'E' or 'O', compared case-sensitively.
        /// </summary>
        public char parity = 'N';         // Parity (None, Odd, Even, Mark, Space)
        /// <summary>
        /// Open accepts only 1 or 2.
        /// </summary>
        public int stopLength = 1;		// Stop bits (1, 1.5, 2)
        /// <summary>
        /// Refreshed by TestQueue from COMSTAT. FRead and Read(out byte[]) use the value that
        /// GetInQueueLen has just stored.
        /// </summary>
        private uint inQueueLen = 0;     //  data quantity in input buffer
        private uint outQueueLen = 0;    // data quantity in output buffer
        /// <summary>
        /// Selects ToPrint rather than StringConverter in Read(out string).
        /// </summary>
        public bool printConvert = true;  //  parser flag

        /// <summary>
        /// Makes Write send byte by byte through WriteSlow; it is checked before portionFlag.
        /// </summary>
        public bool slowFlag = false;   //file log provide in byte be byte way
        /// <summary>
        /// Master switch: nothing is logged unless this is true. sendingLogFlag and
        /// receivingLogFlag further decide whether successful transfers are logged.
        /// </summary>
        public bool logFlag = false;
        /// <summary>
        /// Pause in milliseconds after each byte in WriteSlow, clamped there to 1..2000; Init sets
        /// it to 2.
        /// </summary>
        public uint slowInterval;		  // write interval in slow mode

        private string comName;
        /// <summary>
        /// Init sets -1, and a successful SetName stores 1 to 255. Open throws while the value is 0
        /// or less.
        /// </summary>
        private int comNumber; //keep number of com port
        /// <summary>
        /// Holds the Win32 error from a failed SetupComm in Open, otherwise 0; Open continues in
        /// either case.
        /// </summary>
        private int bufErrorCode = 0;

        /// <summary>
        /// Receives the event mask that WaitCommEvent reports after each awaited write.
        /// </summary>
        private uint sendingStatus;

        public CalriVia.IniFileName.LanguageClass Language = new CalriVia.IniFileName.LanguageClass();

        /// <summary>
        /// Milliseconds, computed in Open as 40000 / baudRate with a floor of 2. Before Open it is
        /// 2.
        /// </summary>
        private int fourByteTimeout = 2;

        private COMMTIMEOUTS timeouts;    //  struct

        /// <summary>
        /// Created in Init. SetLog sets its file name, and SetName passes the port name to
        /// SetPrecede when logging is on.
        /// </summary>
        public FileLog Log;
        public bool hexLogFlag = false; //parser HEX ON/OFF parser ASCII + CONTROL CHAR + HEX

        public bool sendingLogFlag = false; // send log
        public bool receivingLogFlag = false; // receive log
        /// <summary>
        /// Passed as the flag to Logging. When true, the direction text precedes the data; when
        /// false, Logging drops that text.
        /// </summary>
        public bool wayLogFlag = false;	//description to log: send: <- receive:  ->
        /// <summary>
        /// Holds the text given to SetName(string), so Open can parse it again if no number has
        /// been set yet.
        /// </summary>
        public string comDescribe = ""; //  COM1... COM256

        /// <summary>
        /// Read by GiveDtrControl and GiveRtsControl, which accept a number or its character form,
        /// such as 2, '2', 'H' or 'h'.
        /// </summary>
        public int handshake;

        /// <summary>
        /// Uses the built-in English texts from LanguageInit.
        /// </summary>
        public FastComClass()
        {
            Init();
            LanguageInit();
        }
        /// <summary>
        /// Takes texts from an existing LanguageClass through Language.Read; LanguageInit is not
        /// called in this case.
        /// </summary>
        public FastComClass(ref CalriVia.IniFileName.LanguageClass l)
        {
            Init();
            Language.Read(ref l);            
        }
        /// <summary>
        /// An empty name turns logging off, but a non-empty name does not turn it on; logFlag must
        /// be set separately.
        /// </summary>
        public void SetLog(string name)
        {
            Log.fileName = name;
            if (name.Length == 0) logFlag = false;
        }
        /// <summary>
        /// Restores the default line settings for both constructors. handshake and the log
        /// direction flags are not touched and keep their field values.
        /// </summary>
        private void Init()
        {
            comOpenFlag = false;
            actRdTimeout = 1;	/* default value */
            baudRate = 115200;          /* default value */
            portionFlag = false;			   // write large string in portion by portion specific with serial port driver
            inQueueLen = 0;     //  data quantity in input buffer
            outQueueLen = 0;    // data quantity in output buffer
            wordLength = 8;        //word length == 7 or 8
            parity = 'N';         // Parity (None, Odd, Even, Mark, Space)
            stopLength = 1;		// Stop bits (1, 1.5, 2)
            slowFlag = false;   //file log provide in byte be byte way
            logFlag = false;
            slowInterval = 2;		  // write interval in slow mode
            comNumber = (-1); 
            printConvert = true;  /* parser */
            timeouts = new COMMTIMEOUTS();
            Log = new FileLog(); 
            hexLogFlag = false; //PARSER  HEX

        }
        /// <summary>
        /// Brings the port to a quiet state by clearing pending line errors, aborting and emptying
        /// both driver buffers, and dropping break, DTR and RTS. SETXON makes output act as if XON
        /// had been received, so transmission is not held. Open calls this after configuring the
        /// port and Close calls it before closing; none of the results are checked.
        /// </summary>
        public void ClearAll() 
        {
            // The starting value is replaced by the out parameter.
            uint e = 0x68;
            COMSTAT c;
            ClearCommError(handle, out e, out c);
            PurgeComm(handle, (PURGE_RXABORT | PURGE_RXCLEAR | PURGE_TXABORT | PURGE_TXCLEAR)); //clear COM buffors structures
            EscapeCommFunction(handle, ExtendedFunctions.CLRBREAK);
            EscapeCommFunction(handle, ExtendedFunctions.CLRDTR);   //Clears the DTR (data-terminal-ready) signal.
            EscapeCommFunction(handle, ExtendedFunctions.CLRRTS);     // Clears the RTS (request-to-send) signal, only ::SetCommConfig
            EscapeCommFunction(handle, ExtendedFunctions.SETXON);  //XON sign
        }
       
        /// <summary>
        /// Also drops comOpenFlag when handle is zero, so the flag cannot report a port as open
        /// without a handle.
        /// </summary>
        public bool IsOpen() 
        {
            if (comOpenFlag)
            {
                if(handle == IntPtr.Zero)
                {
                    comOpenFlag = false;
                }
            }
            return comOpenFlag;
        }
        bool IsDigit(char c) { return (c >= '0') && (c <= '9'); }
        /// <summary>
        /// Any other character, including lower-case letters, falls back to None.
        /// </summary>
        Parity GiveParity()
        {
            Parity p = Parity.None; /* default parity None */
            switch (parity)
            {
                case 'N': p = Parity.None; break;
                case 'E': p = Parity.Even; break;
                case 'M': p = Parity.Mark; break;
                case 'O': p = Parity.Odd; break;
                case 'S': p = Parity.Space; break;
                default: break;
            }
            return p;
        }
        /// <summary>
        /// Accepts the number or its digit character for 1 and 2, and any value not listed gives
        /// One. Open allows only 1 or 2 before this is called.
        /// </summary>
        StopBits GiveStopBit()
        {
            StopBits s = StopBits.One; //default set 1
            switch (stopLength)
            {
                case 1: case '1': s = StopBits.One; break;
                case 2: case '2': s = StopBits.Two; break;
                case 3: case 15: case 51: s = StopBits.OnePointFive; break;
                default: break;
            }
            return s;
        }
        DtrControl GiveDtrControl()
        {
            DtrControl d = DtrControl.Disable; //default
            switch (handshake)
            {
                case 0: case '0': case 'D': case 'd': d = DtrControl.Disable; break;
                case 1: case '1': case 'E': case 'e': d = DtrControl.Enable; break;
                case 2: case '2': case 'H': case 'h': d = DtrControl.Handshake; break;
                default: break;
            }
            return d;
        }
        /// <summary>
        /// Takes the same input forms as GiveDtrControl, plus 3, '3', 'T' or 't' for Toggle.
        /// </summary>
        RtsControl GiveRtsControl()
        {
            RtsControl r = RtsControl.Disable;
            switch (handshake)
            {
                case 0: case '0': case 'D': case 'd': r = RtsControl.Disable; break;
                case 1: case '1': case 'E': case 'e': r = RtsControl.Enable; break;
                case 2: case '2': case 'H': case 'h': r = RtsControl.Handshake; break;
                case 3: case '3': case 'T': case 't': r = RtsControl.Toggle; break;
                default: break;
            }
            return r;
        }
        /// <summary>
        /// Finds the first COM in the upper-cased text that is directly followed by a digit, then
        /// adds up every digit after it, skipping other characters. "my com port com12" skips the
        /// first COM and gives 12, and "COM1 x2" also gives 12. A result of 1..255 sets the number,
        /// the name and comDescribe; otherwise nothing changes and false is returned.
        /// </summary>
        public bool SetName(string st)
        {
            string s = st.ToUpper();
            int pos;
            int sum = 0;            
            // Each pass cuts the text to what follows the COM just found, so the loop advances and
            // ends when no COM is left.
            while((pos = s.IndexOf("COM")) >= 0)
            {
                    pos += 3;
                    sum = 0;
                    s = s.Substring(pos, s.Length - pos);
                    if(s.Length > 0 && IsDigit(s[0]))
                    {
                        for(pos = 0; pos < s.Length; pos++)
                        {
                            if (IsDigit(s[pos]))
                                sum = sum * 10 + (s[pos] - '0');
                        }
                        break;
                    }
            }
            //COM index range is 1..255.
            if(sum > 0 && sum < 256) //not "COM" , but number
            {
                comNumber = sum;
                comName = @"COM" + comNumber.ToString();
                comDescribe = st;
                if (logFlag) Log.SetPrecede(comName);
                return true;
            }            
            return false;
        }        
        /// <summary>
        /// Same 1..255 range as the string form, but here comDescribe becomes the generated name.
        /// </summary>
        public bool SetName(int num)
        {
            if (num > 0 && num < 256) //not "COM" , but number
            {
                comNumber = num;
                comName = @"COM" + comNumber.ToString();
                comDescribe = comName;
                if (logFlag) Log.SetPrecede(comName);
                return true; //set correctly
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order. An already open port returns false. A bad number, baud
        /// rate, word length, parity or stop length throws IndexOutOfRangeException, and a failed
        /// CreateFile throws NullReferenceException. Buffers, Dcb, timeouts, event mask and signal
        /// lines are set only after the handle is valid, so a throw leaves the port closed.
        /// </summary>
        public bool Open()
        {
            if (IsOpen())
            {                
                if (logFlag) Log.Append(Language["opening"] + "\r\n");
                return false;
            }
            // If only comDescribe was filled, the number is missing, so it is parsed once more
            // before the check below.
            if (comNumber <= 0) { if (comDescribe.Length > 0) { SetName(comDescribe); } }
            if (comNumber <= 0)
            {
                if (logFlag) Log.Append(Language["comName"] + " " + comNumber.ToString() + "\r\n");
                throw new IndexOutOfRangeException("\r\n" + Language["comName"] + " " + comNumber.ToString());
            }
            //BAUD sprawdzic poprawnosc
            if (comNumber < 3)
            {
                if (baudRate > 115200 || baudRate < 5)
                {
                    if (logFlag) Log.Append(Language["baud1"] + " " + baudRate.ToString() + "\r\n");
                    throw new IndexOutOfRangeException("\r\n" + Language["baud2"]);
                }
            }
            else
            {
                if (baudRate > 512200 || baudRate < 5)
                {
                    if (logFlag) Log.Append(Language["baud1"] + " " + baudRate.ToString() + "\r\n");
                    throw new IndexOutOfRangeException("\r\n" + Language["baud3"]);
                }
            }
            //WORD_LENGTH
            if (wordLength != 8 && wordLength != 7)
            {
                if (logFlag) Log.Append(Language["wordSize"] + " " + wordLength.ToString() + "\r\n");
                throw new IndexOutOfRangeException("\r\n" + Language["wordSize"]);
            }
            // PARITY
            if (parity != 'N' && parity != 'E' && parity != 'O')
            {
                if (logFlag) Log.Append(Language["parity"] + " " + parity + "\r\n");
                throw new IndexOutOfRangeException("\r\n" + Language["parity"]);
            }
            // Stop bit
            if (stopLength != 1 && stopLength != 2)
            {
                if (logFlag) Log.Append(Language["stop"] + " " + stopLength.ToString() + "\r\n");
                throw new IndexOutOfRangeException("\r\n" + Language["stop"]);
            }
            string name;
            // Names above COM9 are opened with the \\.\ device prefix; COM1 to COM9 are passed
            // plain.
            if (comNumber > 9) name = @"\\.\" + comName;
            else name = comName;
            try
            {
                // FileMode.Open makes CreateFile fail when the port does not exist instead of
                // creating anything. Access, share and attribute values are passed as their
                // numeric values.
                handle = CreateFile(name, FileAccess.ReadWrite, FileShare.ReadWrite, IntPtr.Zero, FileMode.Open, FileAttributes.Archive, IntPtr.Zero);
            }
            catch (Exception)
            {
                handle = IntPtr.Zero;
            }
            // CreateFile reports failure as -1, while the checks below and in IsOpen test for
            // zero. Mapping -1 to zero lets one test cover both a thrown exception and a failed
            // call.
            if ((int)handle == (-1)) handle = IntPtr.Zero; //unknown about effect and error state of handle, but this test must be gennerated stable result
            if (handle == IntPtr.Zero)
            {
                if (logFlag) Log.Append(Language["cannotOpen"] + " " + comName.ToString() + "\r\n");
                throw new NullReferenceException("\r\n" + Language["system"]);
            }
            // Set before configuration, so a port whose SetupComm or SetCommState fails still
            // counts as open and has to be closed.
            comOpenFlag = true;
            //set up queues lengths
            bufErrorCode = 0;
            // Requests 30000-byte input and output queues; a failure is only recorded in
            // bufErrorCode.
            if (!SetupComm(handle, 30000, 30000))
            {
                bufErrorCode = Marshal.GetLastWin32Error();
            }
            Dcb dcb = new Dcb();
            // GetCommState needs DCBLength to hold the struct size before the call.
            dcb.DCBLength = (uint)Marshal.SizeOf(dcb);
            // The Dcb starts from the driver's current state, so fields not set below keep their
            // values. If GetCommState fails, nothing is written and the driver's settings stay.
            if (GetCommState(handle, ref dcb)) //set default state
            {
                // Binary mode is required by Win32 serial drivers. Below, all hardware and
                // software flow control is switched off, and DTR and RTS are set to Disable.
                dcb.Binary = true;
                dcb.BaudRate = baudRate;
                dcb.Parity = GiveParity();
                dcb.StopBits = GiveStopBit();
                dcb.ByteSize = (byte)wordLength;
                dcb.XoffLim = 0;                              /* flow control characters */
                dcb.XonLim = 0;                               /* disabled */
                dcb.ErrorChar = 0;
                dcb.DtrControl = DtrControl.Disable;
                dcb.RtsControl = RtsControl.Disable;
                dcb.OutxCtsFlow = false;                      /* flow control by line CTS */
                dcb.OutxDsrFlow = false;                      /* flow control by line DSR */
                dcb.DsrSensitivity = false;                   /* flow control by line CTS */
                dcb.AbortOnError = false;
                dcb.TxContinueOnXoff = false;                 /* flow control by software */
                dcb.OutX = false;				/* flow control send by XonChar */
                // 0x11 and 0x13 are the ASCII DC1 and DC3 codes conventionally used as XON and
                // XOFF.
                dcb.XonChar = unchecked((sbyte)0x11);                  /* XON  sign */
                dcb.XoffChar = unchecked((sbyte)0x13);               /* XOFF sign */
                dcb.InX = false;				/* flow control of received XonChar */
                dcb.XonLim = 0;				/* minimal number of characters in rx buffor before using XON*/
                dcb.XoffLim = 0;			/* minimal number of free place in rx buffor before using XOFF (MAX_BUF_LEN - sum_of_received)*/
                dcb.ErrorChar = 0;
                dcb.Null = false;                             /* no ignore character NULL */
                dcb.EofChar = 0;
                // The result is not checked, so a rate or format the driver refuses is not
                // detected here.
                SetCommState(handle, ref dcb);                /* set port to above values */
            }
            // Win32 ends a read when the gap between bytes exceeds ReadIntervalTimeout, here 3 ms,
            // or when the total exceeds 1 ms per requested byte plus ReadTotalTimeoutConstant.
            // With the default actRdTimeout, a 64-byte read is limited to 64 + 2 = 66 ms.
            timeouts.ReadTotalTimeoutMultiplier = 1;                 //time to after first symbol
            timeouts.ReadIntervalTimeout = 3;                        //two bytes interval
            if (actRdTimeout <= 1) actRdTimeout = 2;
            timeouts.ReadTotalTimeoutConstant = actRdTimeout;           //reading maximal time
            // A write of n bytes may take n + 2000 ms before WriteFile returns with fewer bytes
            // written.
            timeouts.WriteTotalTimeoutMultiplier = 1;
            timeouts.WriteTotalTimeoutConstant = 2000;
            SetCommTimeouts(handle, ref timeouts);

            // A byte takes about 10 bits on the line, so 40000 / baudRate is roughly four byte
            // times in milliseconds. 9600 baud gives 4 ms, while 115200 gives 0, which is raised
            // to 2.
            fourByteTimeout = (int)(40000 / baudRate);
            if (fourByteTimeout < 2) fourByteTimeout = 2;
            ClearAll();
            if (logFlag) Log.Append(Language["opened"] + " " + comNumber.ToString() + "\r\n");
            // The old mask read into ev_mask is not used; SetCommMask replaces it so that only
            // EV_TXEMPTY wakes WaitCommEvent.
            uint ev_mask = 0;
            GetCommMask(handle, out ev_mask);
            SetCommMask(handle, EV_TXEMPTY); /* setup triger conditions */
            // Pauses 10 ms after setup before returning to the caller.
            Wait(10);
            return true;
        }

        /// <summary>
        /// Does nothing unless the port is flagged open, and a zero or -1 handle only clears the
        /// flag. Otherwise buffers and lines are reset, 100 ms pass, and the handle is closed.
        /// handle keeps its old value afterwards, so comOpenFlag alone marks the port as closed.
        /// </summary>
        public void Close()
        {
            if (comOpenFlag)
            {
                if (handle == IntPtr.Zero || handle == (IntPtr)(-1))
                {
                    comOpenFlag = false;
                    return;
                }
                ClearAll();
                Wait(100);
                // CloseHandle releases the handle itself; it is no heap block to free.
                CloseHandle(handle);
                comOpenFlag = false;
                if (logFlag) Log.Append(Language["close"] + " " + comName + "\r\n");
            }
        }
        /// <summary>
        /// ClearCommError is used here for its COMSTAT counts and also clears pending line errors
        /// as a side effect. On a closed port both counts are 0.
        /// </summary>
        private void TestQueue()
        {
            if (IsOpen())
            {
                COMSTAT stat = new COMSTAT();
                uint errors = 0x68;
                ClearCommError(handle, out errors, out stat);
                inQueueLen = stat.cbInQue;
                outQueueLen = stat.cbOutQue;
            }
            else
            {
                inQueueLen = 0;
                outQueueLen = 0;
            }
        }
        /// <summary>
        /// Each getter queries the driver again, so two calls in a row can return different counts.
        /// </summary>
        public uint GetInQueueLen() { TestQueue(); return inQueueLen; }
        /// <summary>
        /// The setter is empty, so assignments are ignored; the getter casts the count to int.
        /// </summary>
        public int inQueue
        {
            get { TestQueue(); return (int)inQueueLen; }
            set { }
        }
        public uint GetOutQueueLen() { TestQueue(); return outQueueLen; }
        public int outQueue
        {
            get { TestQueue(); return (int)outQueueLen; }
            set { }
        }
        /// <summary>
        /// Asks ReadFile only for data already queued, taking the smaller of the queue count and
        /// sizeOfBuffer. With 100 bytes queued and a size of 64, 64 are read and 36 wait for the
        /// next call. lpBuffer must hold at least sizeOfBuffer bytes. Returns 0 when the port is
        /// closed or the queue is empty.
        /// </summary>
        private uint FRead(ref byte[] lpBuffer, uint sizeOfBuffer, out uint numberOfBytesToRead)
        {
            numberOfBytesToRead = 0;
            if (comOpenFlag)
            {
                if (GetInQueueLen() > 0)
                {
                    if (inQueueLen >= sizeOfBuffer) ReadFile(handle, lpBuffer, sizeOfBuffer, out numberOfBytesToRead, IntPtr.Zero);
                    else ReadFile(handle, lpBuffer, inQueueLen, out numberOfBytesToRead, IntPtr.Zero);
                    return numberOfBytesToRead;
                }
            }
            return 0;
        }

        /// <summary>
        /// Blocks the calling thread. Every pause in this class goes through here, so reads and
        /// writes run synchronously on the caller's thread.
        /// </summary>
        public static void Wait(int t)
        {
            Thread.Sleep(TimeSpan.FromMilliseconds(t));
        }
        public void WaitPublic(int t) { Wait(t); }
        /// <summary>
        /// Works like the sized overload, using buf.Length as the limit.
        /// </summary>
        private uint FRead(ref byte[] buf, out uint numberOfBytesToRead)
        {
            numberOfBytesToRead = 0;
            if (comOpenFlag)
            {
                if (GetInQueueLen() > 0)
                {
                    if (inQueueLen >= buf.Length) ReadFile(handle, buf, (uint)buf.Length, out numberOfBytesToRead, IntPtr.Zero);
                    else ReadFile(handle, buf, inQueueLen, out numberOfBytesToRead, IntPtr.Zero);
                    return numberOfBytesToRead;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns true only when WriteFile reports every requested byte written; a partial write
        /// gives false, with number holding the count. The handle is not checked here, so callers
        /// test the open state first.
        /// </summary>
        private bool FWrite(ref byte[] lpBuffer, uint sizeOfBuffer, out uint number)
        {
            number = 0;
            WriteFile(handle, lpBuffer, sizeOfBuffer, out number, IntPtr.Zero);
            return (sizeOfBuffer == number);
        }
        /// <summary>
        /// First sleeps about as long as size bytes take on the line, then polls the output queue
        /// every quarter of that time until it reads empty, with no upper limit. For 10 bytes at
        /// 9600 baud: (10 + 6) * 10000 / 9600 = 16 ms, then polls every 4 ms. At high rates timeOut
        /// can be 0, and Wait(0) only yields the thread.
        /// </summary>
        public bool WaitToEndWrite(int size)
        {
            if (size < 5) size = 5;
            int timeOut = ((size + 6) * 10000) / (int)baudRate; //sum*length_of_byte(and bit stop) /baud_rate
            Wait(timeOut);
            while (GetOutQueueLen() > 0) Wait(timeOut / 4);
            return (GetOutQueueLen() == 0);
        }

        private void Logging(string s, ref byte[] lpBuffer, int size, bool flag)
        {
            if (logFlag)
            {
                if (flag) s = s + " ";
                else s = "";
                if (hexLogFlag) Log.Append(s + ToHex<byte>.Hex(ref lpBuffer, size) + "\r\n");
                else
                {
                    ToPrint c = new ToPrint(ref lpBuffer, size);
                    Log.Append(s + c.ToString() + "\r\n");
                }
            }
        }

        /// <summary>
        /// A buffer under 63 bytes is written once, with up to four attempts 5 ms apart, stopping
        /// as soon as any byte goes out. That path returns the full-write result and logs nothing.
        /// Larger buffers go out in chunks of at most 63 bytes, so 130 bytes become 63, 63 and 4.
        /// </summary>
        public bool WritePortion(ref byte[] lpBuffer, int size)
        {
            bool returnFlag = false;
            int readPoint = 0;
            int partLength;
            uint ready;
            // retry drops by 5 after each attempt that writes nothing, so 20 allows four attempts.
            int retry = 20;
            if (!IsOpen()) return false;
            /* preamp of PS2 is 8 sing*/
            if (size < 63) //wysypuje sie dla wiekszych rozmiarow
            {
                while (retry > 0)
                {
                    ready = 0;
                    returnFlag = FWrite(ref lpBuffer, (uint)size, out ready);
                    if (ready != 0) break;
                    Wait(5);
                    retry -= 5;
                }
                return returnFlag;
            }
            byte[] part = new byte[63];
            while (readPoint < size)
            {
                if (size - readPoint > 63) partLength = 63;
                else partLength = size - readPoint;
                for (int i = 0; i < partLength; i++) part[i] = lpBuffer[readPoint + i];
                ready = 0;
                returnFlag = FWrite(ref part, (uint)partLength, out ready);

                // If nothing is written, the whole call ends with false. A short write advances
                // readPoint only by the bytes sent, so the next chunk starts with the rest.
                if (ready == 0) return false;
                readPoint += (int)ready;
                // Only after a full chunk does it block in WaitCommEvent until EV_TXEMPTY, the one
                // event Open armed, signals that the driver buffer has drained.
                if (returnFlag) WaitCommEvent(handle, out sendingStatus, IntPtr.Zero); //event is set - ready to next
                Wait(1);
            }
            if (logFlag && sendingLogFlag) Logging(Language["sent"] + ":", ref lpBuffer, size, wayLogFlag);
            return returnFlag;
        }
        /// <summary>
        /// Sends one byte per WriteFile call, waits for the output buffer to empty, then sleeps
        /// interval ms. So 10 bytes at slowInterval 2 take at least 20 ms of sleep plus line time.
        /// The first byte that fails to go out ends the call with false, after the whole buffer is
        /// logged as not sent.
        /// </summary>
        public bool WriteSlow(ref byte[] lpBuffer, int size)
        {
            if (!IsOpen()) return false;

            uint read = 0;
            uint ready;
            // Only part[0] is passed to FWrite, with a length of 1.
            byte[] part = new byte[2];
            part[1] = 0;

            // Clamps the per-byte pause to 1..2000 ms whatever slowInterval holds.
            int interval = (int)slowInterval;
            if (interval < 1) interval = 1;
            if (interval > 2000) interval = 2000;

            while (read < size)
            {
                ready = 0;
                part[0] = lpBuffer[read];
                FWrite(ref part, 1, out ready);
                if (ready == 0)
                {
                    if (logFlag) Logging(Language["notSent"] + ":", ref lpBuffer, size, true);
                    return false;
                }
                read += ready;
                WaitCommEvent(handle, out sendingStatus, IntPtr.Zero); //event is set - ready to next
                Wait(interval);
            }
            if (logFlag && sendingLogFlag) Logging(Language["sent"] + ":", ref lpBuffer, size, wayLogFlag);
            return true;
        }
        /// <summary>
        /// slowFlag takes precedence over portionFlag; only when both are false does the buffer go
        /// out in a single WriteFile call. A full write is logged only when sendingLogFlag is also
        /// set.
        /// </summary>
        public bool Write(ref byte[] lpBuffer, int size) //externals are ok, internals are - by reference
        {
            if (!comOpenFlag) return false;
            if (slowFlag) return WriteSlow(ref lpBuffer, size);
            if (portionFlag) return WritePortion(ref lpBuffer, size);
            uint ready = 0;
            if (FWrite(ref lpBuffer, (uint)size, out ready))
            {
                if (ready == size)
                {
                    if (logFlag && sendingLogFlag) Logging(Language["sent"] + ":", ref lpBuffer, size, wayLogFlag);			  
                    return true;
                }
                if (logFlag)
                {
                    ToPrint parse = new ToPrint(ref lpBuffer, size);
                    if (ready == 0)
                    {
                        if (logFlag) Logging(Language["notSent"] + ":", ref lpBuffer, size, true);				  
                    }
                    else if (logFlag) Logging(Language["onlySent"] + ":" + ready.ToString() + " ", ref lpBuffer, size, true);
                }
                return false;
            }
            // A false result from FWrite covers both nothing written and only part written; both
            // are logged here as not sent.
            if (logFlag) Logging(Language["notSent"] + ":", ref lpBuffer, size, true);
            return false;
        }
        /// <summary>
        /// Both overloads send the whole array. The by-value overload passes its own parameter by
        /// reference, so the caller's variable cannot be reassigned.
        /// </summary>
        public bool Write(ref byte[] lpBuffer) { return Write(ref lpBuffer, lpBuffer.Length); }
        public bool Write(byte[] lpBuffer) { return Write(ref lpBuffer, lpBuffer.Length); }
        /// <summary>
        /// Zeroes every element in place. After the read methods call it, any element past the
        /// reported count is zero.
        /// </summary>
        public void Clear(ref byte[] b)
        {
            int i = 0;
            while (i < b.Length) b[i++] = 0x00;
        }
      
        /// <summary>
        /// Takes only bytes already queued, up to buf.Length, without waiting. A true result means
        /// at least one byte arrived, and quantity gives the count.
        /// </summary>
        public bool Read(ref byte[] buf, out uint quantity)
        {
            quantity = 0;
            Clear(ref buf);
            if (IsOpen())
            {
                bool returnBool = false;
                if (FRead(ref buf, out quantity) != 0) returnBool = true;
                if (logFlag && (quantity > 0))
                {
                    if (logFlag && receivingLogFlag) Logging(Language["received"] + ":", ref buf, (int)quantity, wayLogFlag);
                }
                return returnBool;
            }
            return false;
        }

        /// <summary>
        /// Allocates an array of exactly the queued length and reads into it. If the port is
        /// closed, the queue is empty or ReadFile returns nothing, buf is a one-byte array holding
        /// 0 rather than null, so callers must rely on the return value, not buf.Length.
        /// </summary>
        public bool Read(out byte[] buf)
        {
            uint quantOfReceive = 0;  
            if (IsOpen())
            {
                if (GetInQueueLen() > 0)
                {
                    buf = new byte[inQueueLen];
                    ReadFile(handle, buf, inQueueLen, out quantOfReceive, IntPtr.Zero);
                    if (quantOfReceive > 0)
                    {
                        if (logFlag && receivingLogFlag) Logging(Language["received"] + ":", ref buf, (int)quantOfReceive, wayLogFlag);
                        return true;
                    }
                }
            }
            buf = new byte[1]; buf[0] = 0;
            return false;
        }

        /// <summary>
        /// Converts one Read(out byte[]) result to text, using ToPrint when printConvert is set and
        /// StringConverter otherwise; s is empty when false is returned.
        /// </summary>
        public bool Read(out string s)
        {
            byte[] frame;  //time is longer because Read() return too small data frame 
            if (IsOpen())
            {
                if (Read(out frame))
                {
                    if (printConvert)
                    {
                        ToPrint print = new ToPrint(ref frame, 0);
                        s = print.ToString();
                        return true;
                    }
                    StringConverter p = new StringConverter(ref frame);
                    s = p.result;
                    return true;
                }
            }
            s = "";
            return false;
        }
        /// <summary>
        /// Collects bytes into buf until pattern appears, the countdown runs out, or buf is found
        /// full. timeout is spent only by idle polls of 50 ms, and each arrival resets it to
        /// waitTimeCopy, so after the first bytes the call ends once the line has been quiet that
        /// long. On a match, bufQuantity is cut to the end of the earliest match and true is
        /// returned; bytes read past the match stay in buf but are not counted.
        /// </summary>
        public bool Read( /* out */ ref byte[] buf, out uint bufQuantity, int timeout, ref byte[] pattern)
        {
            Clear(ref buf);
            bufQuantity = 0;
            if (!IsOpen())
            {
                return false;
            }
            int i;
            int patPos = 0;
            byte[] stream = new byte[64];
            uint read;  //buytes until timeoutInt
            int waitTimeCopy;
            // Quiet gap in ms, computed as 640000 / baudRate with a floor of 5: 9600 baud gives 66
            // ms, and 115200 gives 5.
            waitTimeCopy = (640000) / (int)baudRate; //interval between frame
            if (waitTimeCopy < 5) waitTimeCopy = 5;
            while (timeout > 0)
            {
                read = 0;
                FRead(ref stream, 64, out read);
                if (read > 0)
                {
                    // Copies as many new bytes as still fit; the rest of this read is dropped once
                    // buf is full.
                    for (i = 0; i < read && buf.Length > bufQuantity; buf[bufQuantity++] = stream[i++]) ;
                    // An empty pattern skips the search entirely, so that call can only end with
                    // false.
                    if (pattern.Length > 0)
                    {
                        if (patPos < 0) patPos = 0;
                        // The search starts once at least the pattern length is held, so a buffer
                        // holding exactly the pattern is tested too.
                        int limit = (int)bufQuantity - pattern.Length;
                        if (limit >= 0)
                        {
                            // With pattern \r\n and buf holding "OK\r\nX" (5 bytes), limit is 3
                            // and starts 0 to 3 are tried. The match at start 2 sets bufQuantity
                            // to 4.
                            for (; patPos <= limit; patPos++)
                            {
                                for (i = 0; i < pattern.Length; i++)
                                {
                                    if (pattern[i] != buf[patPos + i]) break;
                                    if ((i + 1) == pattern.Length) //equelity of pattern and buffor
                                    {
                                        bufQuantity = (uint)(patPos + pattern.Length);
                                        if (logFlag && receivingLogFlag) Logging(Language["pattern"] + ":", ref buf, (int)bufQuantity, wayLogFlag);
                                        return true;
                                    }
                                }
                            }
                            // The loop leaves patPos one past limit. Stepping back makes the next
                            // pass resume at the last start already tried instead of at 0.
                            patPos--;
                        }
                    }
                    // Any arrival restarts the countdown at the quiet gap, whatever timeout the
                    // caller passed.
                    timeout = waitTimeCopy;
                }
                else
                {
                    Wait(50);
                    timeout -= 50;
                    // A full buffer is noticed only on an idle poll; it ends the call with false
                    // after an overload entry is logged.
                    if (buf.Length <= bufQuantity)
                    {
                        if (logFlag) Logging(Language["overload"], ref buf, (int)bufQuantity, true);
                        return false;
                    }
                }
            }
            // The countdown ran out without a match, so the collected bytes are logged and false
            // is returned even if some arrived.
            if (logFlag) Logging(Language["without"] + ":", ref buf, (int)bufQuantity, true);
            return false;
        }

        /// <summary>
        /// Uses the same countdown as the pattern overload but with no pattern, and returns true
        /// whenever at least one byte was collected. Idle polls wait 2 * fourByteTimeout ms, which
        /// is 8 ms at 9600 baud, and each arrival resets the countdown to waitTimeCopy.
        /// </summary>
        public bool Read( /* out */ ref byte[] buf, out uint bufQuantity, int timeout)
        {
            Clear(ref buf);
            bufQuantity = 0;
            if (!comOpenFlag)
            {
                return false;
            }
            int i;
            byte[] stream = new byte[128];
            uint read;  //buytes until timeoutInt
            int waitTimeCopy;
            waitTimeCopy = (640000) / (int)baudRate; //interval between frame
            if (waitTimeCopy < 5) waitTimeCopy = 5;
            while (timeout > 0)
            {
                read = 0;
                // At most 64 bytes are taken per poll, although stream holds 128.
                if (FRead(ref stream, 64, out read) != 0 && read > 0)
                {
                    for (i = 0; (i < read) && (buf.Length > bufQuantity); buf[bufQuantity++] = stream[i++]) ;
                    timeout = waitTimeCopy;
                }
                else
                {
                    timeout -= (2 * fourByteTimeout); //4 bytes
                    Wait(2 * fourByteTimeout);
                    // Unlike the pattern overload, a full buffer here ends the call with true.
                    if (buf.Length <= bufQuantity)
                    {
                        if (logFlag) Logging(Language["overload"] + ":", ref buf, (int)bufQuantity, true);
                        return true;
                    }
                }
            }
            if (logFlag && receivingLogFlag) Logging(Language["received"] + ":", ref buf, (int)bufQuantity, wayLogFlag);
            return (bufQuantity > 0) ? true : false;
        }
        /// <summary>
        /// Managed mirror of the Win32 DCB passed to GetCommState and SetCommState, so field order
        /// and sizes must match that layout, and the flag bits share the single Flags field.
        /// Property setters change Flags inside this struct, so they act on a variable such as the
        /// local in Open, not on a copy.
        /// </summary>
        internal struct Dcb
        {
            internal uint DCBLength;            // Length 32bit = 4 byte
            internal uint BaudRate;             // Baudrate at which running       /* current baud rate            */
            /// <summary>
            /// The masks are chained so that fBinary is bit 0, fParity bit 1, fOutxCtsFlow bit 2
            /// and fOutxDsrFlow bit 3.
            /// </summary>
            static readonly int fBinary = BitVector32.CreateMask();
            static readonly int fParity = BitVector32.CreateMask(fBinary);
            static readonly int fOutxCtsFlow = BitVector32.CreateMask(fParity);
            static readonly int fOutxDsrFlow = BitVector32.CreateMask(fOutxCtsFlow);
            /// <summary>
            /// The two inner CreateMask calls step over bits 4 and 5, which belong to fDtrControl,
            /// so fDsrSensitivity lands on bit 6.
            /// </summary>
            static readonly int fDsrSensitivity = BitVector32.CreateMask(BitVector32.CreateMask(BitVector32.CreateMask(fOutxDsrFlow)));

            /// <summary>
            /// Bits 7 to 11 follow in order: fTXContinueOnXoff, fOutX, fInX, fErrorChar and fNull.
            /// </summary>
            static readonly int fTXContinueOnXoff = BitVector32.CreateMask(fDsrSensitivity);
            static readonly int fOutX = BitVector32.CreateMask(fTXContinueOnXoff);
            static readonly int fInX = BitVector32.CreateMask(fOutX);
            static readonly int fErrorChar = BitVector32.CreateMask(fInX);
            static readonly int fNull = BitVector32.CreateMask(fErrorChar);
            /// <summary>
            /// Two skipped masks step over bits 12 and 13 of fRtsControl, which puts fAbortOnError
            /// at bit 14.
            /// </summary>
            static readonly int fAbortOnError = BitVector32.CreateMask(BitVector32.CreateMask(BitVector32.CreateMask(fNull)));

            //New BitVector32 "replacement" for DCB control settings, takes up 4 byte instead of 14
            BitVector32 Flags;
            /// <summary>
            /// Four one-bit sections take bits 0 to 3, so this section with a maximum of 2 sits in
            /// bits 4 and 5.
            /// </summary>
            static readonly BitVector32.Section fDtrControl = BitVector32.CreateSection(2, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1)))));
            /// <summary>
            /// Six one-bit sections after fDtrControl cover bits 6 to 11, so this section with a
            /// maximum of 3 sits in bits 12 and 13. These section chains and the mask chains above
            /// must describe the same bit positions.
            /// </summary>
            static readonly BitVector32.Section fRtsControl = BitVector32.CreateSection(3, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, fDtrControl)))))));


            /// <summary>
            /// Reserved word of the Win32 layout; it keeps XonLim and the following fields at their
            /// offsets.
            /// </summary>
            private ushort wReserved;
            internal ushort XonLim;
            internal ushort XoffLim;/* min ilosc znakow w kolejce poprzedzajaca transmisje XON  */
            //XOFF w przypadku gdy TXLEN(ilosc znakow w kolejce odbiorczej) > MaxLen-XoffLim)
            /* Xon - min ilosc of free miejsc in kolejce odbiorczej aby rozpoczac nadawanie XON */
            /* przypadek kiedy w  kolejce odb RXLEN > MaxLen - XoffLim tx = XOFF gdzie MaxLen - max pojemnosc kol. odb */

            internal byte ByteSize; //N bit data 7 or 8 /* data bit in slowie               */
            /// <summary>
            /// One-byte enums, matching the BYTE fields of the Win32 structure.
            /// </summary>
            internal Parity Parity; // algorytm of odd parity (Odd, Even, Mark, Space)  /* parity setting               */
            internal StopBits StopBits; //Bit stop(1, 1.5, 2)   /* bit stopu                 */
            // Caution: Signed Bytes

            internal sbyte XonChar;
            internal sbyte XoffChar;/* : re-enabling nadawania */
            internal sbyte ErrorChar;/* :: error replacor symbol */
            internal sbyte EofChar;/* : specjalny symbol kontrlny */
            internal sbyte EvtChar;
            /// <summary>
            /// Trailing reserved word that completes the Win32 structure size set in DCBLength.
            /// </summary>
            ushort wReserved1;/*  IGNORE */

            // Further settings
            public bool Binary { get { return Flags[fBinary]; } set { Flags[fBinary] = value; } }	// Binary Mode (skip EOF check)
            /// <summary>
            /// Open does not set this, so it keeps the value GetCommState returned.
            /// </summary>
            public bool CheckParity { get { return Flags[fParity]; } set { Flags[fParity] = value; } }	// Enable Parity Checking

            public bool OutxCtsFlow { get { return Flags[fOutxCtsFlow]; } set { Flags[fOutxCtsFlow] = value; } } // CTS Output Flow Control
            public bool OutxDsrFlow { get { return Flags[fOutxDsrFlow]; } set { Flags[fOutxDsrFlow] = value; } } // DSR Output Flow Control

            public DtrControl DtrControl { get { return (DtrControl)Flags[fDtrControl]; } set { Flags[fDtrControl] = (int)value; } }// may the software assert the dtr when it is ready to send

            public bool DsrSensitivity { get { return Flags[fDsrSensitivity]; } set { Flags[fDsrSensitivity] = value; } } // may the software sense a valid dsr signal

            public bool TxContinueOnXoff { get { return Flags[fTXContinueOnXoff]; } set { Flags[fTXContinueOnXoff] = value; } } // Forces When XOFF is sent

            public bool OutX { get { return Flags[fOutX]; } set { Flags[fOutX] = value; } }// may Winapi use XonChar/XoffChar when they are RECEIVED? (XOFF switch on and off sending)

            public bool InX { get { return Flags[fInX]; } set { Flags[fInX] = value; } } // may Winapi use XonChar/XoffChar when they are RECEIVED? (huge buffor, transmision switch XON/XOFF sign to the remote unit)

            public bool ReplaceErrorChar { get { return Flags[fErrorChar]; } set { Flags[fErrorChar] = value; } } // switch the error_code value to sign in ErrorChar

            public bool Null { get { return Flags[fNull]; } set { Flags[fNull] = value; } } // Ignores NULL signs received by the serial port

            public RtsControl RtsControl { get { return (RtsControl)Flags[fRtsControl]; } set { Flags[fRtsControl] = (int)value; } }

            public bool AbortOnError { get { return Flags[fAbortOnError]; } set { Flags[fAbortOnError] = value; } } // Terminate Read and Write operations in case of chars error
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hHandle);
        /// <summary>
        /// Codes for EscapeCommFunction; each call takes exactly one code, not a combination.
        /// </summary>
        [Flags]
        private enum ExtendedFunctions : uint
        {
            // Clears the break
            CLRBREAK = 0x9,
            // Clears the DTR
            CLRDTR = 0x6,
            // Clears the RTS
            CLRRTS = 0x4,
            // Sets the break
            SETBREAK = 0x8,
            // Sets the DTR
            SETDTR = 0x5,
            // Sets the RTS
            SETRTS = 0x3,
            // Simulates XOFF
            SETXOFF = 0x1,
            // Simulates XON
            SETXON = 0x2,
        }
        [DllImport("kernel32.dll")]
        static extern bool EscapeCommFunction(IntPtr hFile, ExtendedFunctions dwFunc);

        [DllImport("kernel32.dll")]
        static extern bool SetupComm(IntPtr hFile, uint dwInQueue, uint dwOutQueue);

        [DllImport("kernel32.dll")]
        static extern bool GetCommState(IntPtr hFile, ref Dcb lpDCB);

        [DllImport("kernel32.dll")]
        static extern bool SetCommState(IntPtr hFile, ref Dcb lpDCB);

        [DllImport("kernel32.dll")]
        static extern bool GetCommMask(IntPtr hFile, out uint dwEvtMask);

        [DllImport("kernel32.dll")]
        static extern bool SetCommMask(IntPtr hFile, uint dwEvtMask);


        [DllImport("kernel32.dll")]
        static extern bool GetDefaultCommConfig(string lpszName, [In] [Out] ref COMMCONFIG lpCC, ref uint lpdwSize);

        [DllImport("kernel32.dll")]
        static extern bool SetCommConfig(IntPtr hCommDev, [In] ref COMMCONFIG lpCC, uint dwSize);

        [DllImport("kernel32.dll")]
        static extern bool GetCommConfig(IntPtr hCommDev, [In] [Out] ref COMMCONFIG lpCC, ref uint dwSize);

        internal struct COMMCONFIG
        {
            public int dwSize;
            public short wVersion;
            public short wReserved;
            public Dcb dcb;
            public int dwProviderSubType;
            public int dwProviderOffset;
            public int dwProviderSize;
            public string wcProviderData;
        }

        /// <summary>
        /// Win32 COMSTAT: Flags holds the hold and state bits tested with the constants above,
        /// followed by the queue counts that TestQueue reads.
        /// </summary>
        public struct COMSTAT
        {
            public const uint fCtsHold = 0x1;
            public const uint fDsrHold = 0x2;
            public const uint fRlsdHold = 0x4;
            public const uint fXoffHold = 0x8;
            public const uint fXoffSent = 0x10;
            public const uint fEof = 0x20;
            public const uint fTxim = 0x40;

            public uint Flags;
            public uint cbInQue;
            public uint cbOutQue;
        }

        /// <summary>
        /// Sequential layout keeps the five values in the order SetCommTimeouts expects; all are in
        /// milliseconds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COMMTIMEOUTS
        {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool SetCommTimeouts(IntPtr hFile, [In] ref COMMTIMEOUTS lpCommTimeouts);
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetCommTimeouts(IntPtr hFile, [In] [Out] ref COMMTIMEOUTS lpCommTimeouts);

        /// <summary>
        /// Called without an OVERLAPPED structure on a handle opened without the overlapped flag,
        /// so it completes synchronously within the limits set by COMMTIMEOUTS.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped);

        [DllImport("kernel32.dll")]
        static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint sizeToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped);

        /// <summary>
        /// With no OVERLAPPED structure it blocks until an event in the mask set by SetCommMask
        /// occurs; Open sets only EV_TXEMPTY.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool WaitCommEvent(IntPtr hFile, [Out] out uint lpEvtMask, IntPtr lpOverlapped);

        /// <summary>
        /// CharSet.Auto selects the Unicode entry point on current Windows, and failure comes back
        /// as -1, not zero, which Open maps to zero.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateFile(
            [MarshalAs(UnmanagedType.LPTStr)] string filename,
            [MarshalAs(UnmanagedType.U4)] FileAccess access,
            [MarshalAs(UnmanagedType.U4)] FileShare share,
            IntPtr securityAttributes, [MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
            [MarshalAs(UnmanagedType.U4)] FileAttributes flagsAndAttributes,
            IntPtr templateFile);
    }
}
