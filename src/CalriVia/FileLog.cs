/*
 * Appends log records to a file, each made of an optional prefix, the date and a time stamp,
 * followed by the caller's bytes. All text is UTF-8 encoded. Each Append opens the file in append
 * mode, writes, flushes and closes it, so no handle stays open between calls. If the first open
 * fails, fileOperator.VerifyDirectory creates the missing directory and the open is tried once
 * more. Any later failure drops the record without an error. The three flags choose which header
 * parts are written.
 */
using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;

namespace CalriVia
{
	public class FileLog
    {
        public string fileName;
        byte[] precede;
        int precedeLength;
        public bool dateFlag = true;
        public bool timeFlag = true;
        public bool precedeFlag= true;

        public FileLog()
        {
            fileName = "c:\\log\\serial.log";
        }

        public FileLog( ref string name)
        {
            fileName = name;
        }

        public FileLog(ref byte[] name)
        {
            // The file name is taken from the converter's `result`.
            StringConverter sc = new StringConverter(ref name);
            fileName = sc.result;
        }
        public void SetPrecede(string s)
        {
            // An empty string turns the prefix off by zeroing its length; the old bytes stay but
            // are not written.
            if (s.Length == 0)
            {
                precedeLength = 0;
                return;
            }
            s += ": ";
            // A prefix of 255 characters or more, counting the added ": ", is ignored, and any
            // earlier prefix stays in effect.
            if (s.Length < 255)
            {
                precede = new UTF8Encoding(true).GetBytes(s);
                precedeLength = precede.Length;
            }
        }
        public void Append(ref byte[] s)
        {
            FileStream file;

            try {
                file = File.Open(fileName, FileMode.Append);
            } catch (Exception)
            {
                try
                {
                    fileOperator.VerifyDirectory(fileName);
                }
                catch (Exception)
                {
                    return;
                }
                try {
                    file = File.Open(fileName, FileMode.Append);
                } catch (Exception)
                {
                    return;
                }
            }
            // precedeLength stays 0 until SetPrecede stores a prefix, so nothing is written before
            // then.
            if (precedeLength > 0 && precedeFlag)
            {
                file.Write(precede, 0, precedeLength);
            }
            byte[] tc;
            if (dateFlag)
            {
                tc = new UTF8Encoding(true).GetBytes(System.DateTime.Now.ToShortDateString() + " ");
                file.Write(tc, 0, tc.Length);
            }
            if (timeFlag)
            {
                var tt = System.DateTime.Now;
                // The time is padded to fixed widths, for example 09:05:03:007.
                tc = new UTF8Encoding(true).GetBytes(tt.Hour.ToString("D2") + ":" + tt.Minute.ToString("D2") + ":" + tt.Second.ToString("D2") + ":" + tt.Millisecond.ToString("D3") + " ");
                file.Write(tc, 0, tc.Length);
            }
            // The caller's bytes go in as given; no line break is added, so callers must supply
            // their own.
            file.Write(s, 0, s.Length);
            file.Flush();
            file.Close();
        }

        public void Append( ref string s)
        {
            byte[] buf = new UTF8Encoding(true).GetBytes(s);
            Append(ref buf);
        }
        public void Append(string s)
        {
            Append(ref s);
        }
    }
}
