using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalriVia;
using CalriVia.FastComClass;
using CalriVia.IniFileName;

namespace Labor_programmer
{
    /// <summary>
    /// A window of the device's parameters, built from one section of its .dev file: a labelled
    /// edit box, list or check box for each field. The values are read from the device when the
    /// window is built, the fields flagged A again on every tick of timer2, and a value confirmed
    /// by the user is written to the device.
    /// </summary>
    public partial class UniwersalForm : Form
    {
        public LanguageClass Language;

        /// <summary>
        /// Failed exchanges with the device since the last good one. MainForm's timer1 takes more
        /// than 4 as a lost connection.
        /// </summary>
        public int timer2ErrorCounter = 0;

        private FastComClass Port;

        private int address;

        // "" for the main window, "1".."9" for the extra ones.
        private string number = "";

        // false when the window opens where it was last closed.
        private bool defaultPosition = true;

        // The edit box, list or check box of each field; its Tag is the FieldElement.
        private List<Control> editors = new List<Control>();

        /// <summary>
        /// The main window of the device, from the section [languageName] of devFile.
        /// </summary>
        public UniwersalForm(ref FastComClass port, int address, string devFile, string languageFile, string languageName, bool defaultPosition, ref int counter, ref string messages)
            : this("", ref port, address, devFile, languageFile, languageName, defaultPosition, ref counter, ref messages)
        {
        }

        /// <summary>
        /// The main window opened for DEFAULT.dev.
        /// </summary>
        public UniwersalForm(ref FastComClass port, int address, string devFile, string languageFile, string languageName, ref int counter, ref string messages)
            : this("", ref port, address, devFile, languageFile, languageName, false, ref counter, ref messages)
        {
        }

        /// <summary>
        /// Extra window n ("1".."9"), from the section [languageName n] of devFile. counter returns
        /// the number of fields built; messages gets a line for each field that could not be built.
        /// </summary>
        public UniwersalForm(string number, ref FastComClass port, int address, string devFile, string languageFile, string languageName, bool defaultPosition, ref int counter, ref string messages)
            : this(ref port, address, devFile, ref counter)
        {
            this.number = number;
            this.defaultPosition = defaultPosition;

            if (languageFile.Length > 0) LanguageSet(languageFile);

            counter = Build(devFile, languageName + number, ref messages);

            if (counter > 0)
            {
                foreach (Control c in editors) ReadField(c);
                timer2.Enabled = true;
            }
        }

        /// <summary>
        /// A window with no fields, made for its texts only (devFile "").
        /// </summary>
        public UniwersalForm(ref FastComClass port, int address, string devFile, ref int counter)
        {
            InitializeComponent();

            Port = port;
            this.address = address;

            Language = new LanguageClass();
            LanguageInitTab();

            counter = 0;
        }

        #region Tlumaczenie okna

        private void
            LanguageInitTab()
        {
            Language.Append("noType", "Unknown type of field.");
            Language.Append("noAddress", "Field without address.");
            Language.Append("notNumber", "This is not a number:");
            Language.Append("range", "Value out of range:");
            Language.Append("readError", "No answer from the device:");
            Language.Append("writeError", "Value has not been written:");
        }

        public int LanguageSet(string fileName)
        {
            return Language.LanguageSet(this, fileName);
        }

        public int LanguageDefaultFileSet(string fileName)
        {
            return Language.LanguageDefaultFileSet(this, fileName);
        }

        #endregion

        #region Budowa okna

        private static string
            Item(string[] p, int i)
        {
            return i < p.Length ? p[i].Trim() : "";
        }

        /// <summary>
        /// A whole number, decimal or with 0x hexadecimal.
        /// </summary>
        private static bool
            ParseNumber(string s, out int v)
        {
            v = 0;
            s = s.Trim();
            if (s.StartsWith("0x") || s.StartsWith("0X"))
            {
                if (s.Length < 3 || !BufferT<char>.IsHInteger(s)) return false;
                v = BufferT<char>.ToHInteger(s);
                return true;
            }
            if (s.Length == 0 || !BufferT<char>.IsInteger(s)) return false;
            v = BufferT<char>.ToInteger(s);
            return true;
        }

        private static bool
            ParseDouble(string s, out double v)
        {
            ContainerValue c = new ContainerValue();
            c.doubleString = s;
            bool ok = c.result;
            v = c.doubleValue;
            return ok;
        }

        /// <summary>
        /// One field from "type,address,name,unit,min,max,scale,offset,extra,flags"; null with the
        /// reason in error when the type or the address is missing.
        /// </summary>
        private FieldElement
            NewField(string key, string value, out string error)
        {
            string[] p = value.Split(',');
            int a;
            double d;
            error = "";

            if (Array.IndexOf(Enum.GetNames(typeof(FieldElement.typeEnum)), Item(p, 0)) < 1)
            {
                error = Language["noType"];
                return null;
            }
            if (!ParseNumber(Item(p, 1), out a))
            {
                error = Language["noAddress"];
                return null;
            }

            FieldElement f = new FieldElement(key, (FieldElement.typeEnum)Enum.Parse(typeof(FieldElement.typeEnum), Item(p, 0)), a);
            f.name = Item(p, 2);
            f.miano = Item(p, 3);
            if (ParseDouble(Item(p, 4), out d)) f.min.v = d;
            if (ParseDouble(Item(p, 5), out d)) f.max.v = d;
            if (ParseDouble(Item(p, 6), out d)) f.scale.v = d;
            if (ParseDouble(Item(p, 7), out d)) f.offset.v = d;
            if (f.Type == FieldElement.typeEnum.bit)
            {
                if (ParseNumber(Item(p, 8), out a)) f.mask = a;
            }
            else f.comboData = Item(p, 8);
            f.readOnlyFlag = Item(p, 9).IndexOf('R') >= 0;
            f.refreshFlag = Item(p, 9).IndexOf('A') >= 0;
            return f;
        }

        /// <summary>
        /// The choices of a list field, "value:text|value:text".
        /// </summary>
        private static List<KeyValuePair<double, string>>
            Choices(FieldElement f)
        {
            List<KeyValuePair<double, string>> l = new List<KeyValuePair<double, string>>();
            foreach (string s in f.comboData.Split('|'))
            {
                int i = s.IndexOf(':');
                int n;
                double d;
                if (i < 0) continue;
                if (ParseNumber(s.Substring(0, i), out n)) d = n;
                else if (!ParseDouble(s.Substring(0, i), out d)) continue;
                l.Add(new KeyValuePair<double, string>(d, s.Substring(i + 1)));
            }
            return l;
        }

        private void
            AddEditor(string key, FieldElement f)
        {
            Control editor;
            int row = editors.Count;

            switch (f.Type)
            {
                case FieldElement.typeEnum.coil:
                case FieldElement.typeEnum.bit:
                    CheckBox check = new CheckBox();
                    check.AutoCheck = !f.readOnlyFlag;
                    check.Click += new EventHandler(checkBox_Click);
                    editor = check;
                    break;
                case FieldElement.typeEnum.combo:
                case FieldElement.typeEnum.comboh:
                case FieldElement.typeEnum.combol:
                case FieldElement.typeEnum.combof:
                case FieldElement.typeEnum.combod:
                    ComboBox combo = new ComboBox();
                    combo.DropDownStyle = ComboBoxStyle.DropDownList;
                    foreach (KeyValuePair<double, string> c in Choices(f)) combo.Items.Add(c.Value);
                    combo.Enabled = !f.readOnlyFlag;
                    combo.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
                    editor = combo;
                    break;
                default:
                    TextBox text = new TextBox();
                    text.ReadOnly = f.readOnlyFlag;
                    text.KeyDown += new KeyEventHandler(textBox_KeyDown);
                    editor = text;
                    break;
            }
            editor.Name = key;
            editor.Tag = f;
            editor.Width = 160;

            Label name = new Label();
            name.AutoSize = true;
            name.Anchor = AnchorStyles.Left;
            name.Text = f.name.Length > 0 ? f.name : key;

            Label unit = new Label();
            unit.AutoSize = true;
            unit.Anchor = AnchorStyles.Left;
            unit.Text = f.miano;

            fieldsPanel.Controls.Add(name, 0, row);
            fieldsPanel.Controls.Add(editor, 1, row);
            fieldsPanel.Controls.Add(unit, 2, row);
            editors.Add(editor);
        }

        /// <summary>
        /// Builds a field and its controls for every key of the section but windows and title, and
        /// returns their number.
        /// </summary>
        private int
            Build(string devFile, string section, ref string messages)
        {
            IniFileName ini = new IniFileName(devFile);
            IniFileName.IniFileElement[] keys;
            int p = ini.ReadSection(section, out keys);

            this.Text = ini.ReadString(section, "title", this.Text);

            for (int i = 0; i < p; i++)
            {
                string key = keys[i].Key;
                string error;

                if (key == "windows" || key == "title") continue;

                FieldElement f = NewField(key, ini.ReadString(section, key, ""), out error);
                if (f == null)
                {
                    if (messages.Length > 0) messages += "\r\n";
                    messages += "[" + section + "] " + key + ": " + error;
                    continue;
                }
                AddEditor(key, f);
            }

            Size s = fieldsPanel.PreferredSize;
            this.ClientSize = new Size(Math.Max(this.ClientSize.Width, s.Width + 16), s.Height + statusLab.Height + 16);
            return editors.Count;
        }

        #endregion

        #region Wymiana danych z urzadzeniem

        private static bool
            IsHex(FieldElement f)
        {
            return f.Type == FieldElement.typeEnum.edith || f.Type == FieldElement.typeEnum.comboh;
        }

        private static int
            Registers(FieldElement f)
        {
            switch (f.Type)
            {
                case FieldElement.typeEnum.editl:
                case FieldElement.typeEnum.combol:
                case FieldElement.typeEnum.editf:
                case FieldElement.typeEnum.combof:
                    return 2;
                case FieldElement.typeEnum.editd:
                case FieldElement.typeEnum.combod:
                    return 4;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The value shown: raw * scale + offset (scale 1 and offset 0 when not set). Hexadecimal
        /// fields show the raw value.
        /// </summary>
        private static double
            Shown(FieldElement f, double raw)
        {
            if (IsHex(f)) return raw;
            return raw * (f.scale.exist ? f.scale.v : 1) + (f.offset.exist ? f.offset.v : 0);
        }

        private static double
            Raw(FieldElement f, double shown)
        {
            if (IsHex(f)) return shown;
            return (shown - (f.offset.exist ? f.offset.v : 0)) / (f.scale.exist ? f.scale.v : 1);
        }

        private BufferT<byte>
            Question(int mEvent, int reg, int quantity)
        {
            BufferT<byte> q = new BufferT<byte>();
            q.PutModbusQuestion(address, mEvent, reg, quantity);
            return q;
        }

        private void
            Status(string s)
        {
            statusLab.Text = s;
        }

        /// <summary>
        /// Sends the question and reads the reply, holding the port that all windows share. A
        /// good reply (CRC right, no exception bit) sets timer2ErrorCounter to 0 and leaves the
        /// reply without its CRC; any other outcome adds one to it.
        /// </summary>
        private bool
            Exchange(BufferT<byte> question, out BufferT<byte> reply)
        {
            byte[] tablica = new byte[256];
            uint count = 0;

            reply = null;
            if (!Port.IsOpen() || Port.SemaphoreTest())
            {
                timer2ErrorCounter++;
                return false;
            }
            try
            {
                Port.ClearAll();
                Port.Write(question.Bytes);
                Port.WaitToEndWrite(question.Length);
                Port.Read(ref tablica, out count, 200);
            }
            finally
            {
                Port.SemaphoreReset();
            }

            reply = new BufferT<byte>(tablica, (int)count);
            if (count > 0 && reply.VerifyCrc16() && (reply[1] & 0x80) == 0)
            {
                timer2ErrorCounter = 0;
                return true;
            }
            timer2ErrorCounter++;
            return false;
        }

        /// <summary>
        /// The raw value of a field in a reply: address, function, byte count, then the data.
        /// Registers of 32 and 64 bits come low word first.
        /// </summary>
        private static double
            Decode(FieldElement f, BufferT<byte> reply)
        {
            ContainerValue c = new ContainerValue();
            switch (f.Type)
            {
                case FieldElement.typeEnum.coil:
                    return reply[3] & 1;
                case FieldElement.typeEnum.bit:
                    return (reply.GetInt16(3) & f.mask) != 0 ? 1 : 0;
                case FieldElement.typeEnum.edith:
                case FieldElement.typeEnum.comboh:
                    return reply.GetInt16(3);
                case FieldElement.typeEnum.editl:
                case FieldElement.typeEnum.combol:
                    return reply.GetModbusInt32(3);
                case FieldElement.typeEnum.editf:
                case FieldElement.typeEnum.combof:
                    c.int32Value = reply.GetModbusInt32(3);
                    return c.floatValue;
                case FieldElement.typeEnum.editd:
                case FieldElement.typeEnum.combod:
                    c.int64Value = reply.GetModbusInt64(3);
                    return c.doubleValue;
                default:
                    return (short)reply.GetInt16(3);
            }
        }

        private void
            ShowValue(Control editor, double raw)
        {
            FieldElement f = (FieldElement)editor.Tag;
            double v = Shown(f, raw);

            if (editor is CheckBox)
                ((CheckBox)editor).Checked = raw != 0;
            else if (editor is ComboBox)
                ((ComboBox)editor).SelectedIndex = Choices(f).FindIndex(c => c.Key == v);
            else if (IsHex(f))
                editor.Text = ((int)raw).ToString("X4");
            else
                editor.Text = v.ToString(f.Type == FieldElement.typeEnum.editf ? "G7" : "G15");
        }

        private bool
            ReadField(Control editor)
        {
            FieldElement f = (FieldElement)editor.Tag;
            BufferT<byte> reply;

            if (!Exchange(Question(f.readEvent, f.Addr, Registers(f)), out reply))
            {
                Status(Language["readError"] + " " + f.name);
                return false;
            }
            ShowValue(editor, Decode(f, reply));
            return true;
        }

        /// <summary>
        /// Writes a value given as shown: refused outside min/max, else turned back to raw and
        /// sent with the field's writeEvent, then read back.
        /// </summary>
        private void
            WriteValue(Control editor, double value)
        {
            FieldElement f = (FieldElement)editor.Tag;
            BufferT<byte> q, reply;

            if ((f.min.exist && value < f.min.v) || (f.max.exist && value > f.max.v))
            {
                Status(Language["range"] + " " + (f.min.exist ? f.min.v.ToString() : "") + " .. " + (f.max.exist ? f.max.v.ToString() : ""));
                return;
            }

            double raw = Raw(f, value);
            if (f.writeEvent == 16)
            {
                ContainerValue c = new ContainerValue();
                long bits;
                int n = Registers(f);
                if (n == 4) { c.doubleValue = raw; bits = c.int64Value; }
                else if (f.Type == FieldElement.typeEnum.editf || f.Type == FieldElement.typeEnum.combof) { c.floatValue = (float)raw; bits = c.int32Value; }
                else bits = (long)Math.Round(raw);

                q = new BufferT<byte>();
                q.PutByte(address);
                q.PutByte(16);
                q.PutInt16(f.Addr);
                q.PutInt16(n);
                q.PutByte(2 * n);
                for (int i = 0; i < n; i++) q.PutInt16((int)(bits >> (16 * i)) & 0xffff);
                q.PutCrc16();
            }
            else q = Question(f.writeEvent, f.Addr, (int)Math.Round(raw) & 0xffff);

            if (Exchange(q, out reply)) ReadField(editor);
            else Status(Language["writeError"] + " " + f.name);
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox t = (TextBox)sender;
            FieldElement f = (FieldElement)t.Tag;
            ContainerValue c = new ContainerValue();

            if (e.KeyCode != Keys.Enter || f.readOnlyFlag) return;
            e.SuppressKeyPress = true;

            if (IsHex(f)) c.uint16HString = t.Text.Trim();
            else c.doubleString = t.Text.Trim();
            if (!c.result)
            {
                Status(Language["notNumber"] + " " + t.Text);
                return;
            }
            WriteValue(t, IsHex(f) ? c.uint16Value : c.doubleValue);
            t.Modified = false;
        }

        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            FieldElement f = (FieldElement)combo.Tag;
            List<KeyValuePair<double, string>> c = Choices(f);

            if (f.readOnlyFlag || combo.SelectedIndex < 0 || combo.SelectedIndex >= c.Count) return;
            WriteValue(combo, c[combo.SelectedIndex].Key);
        }

        /// <summary>
        /// A coil is written with FF00 or 0000; a bit field by reading the register, changing the
        /// bits of the mask and writing it back.
        /// </summary>
        private void checkBox_Click(object sender, EventArgs e)
        {
            CheckBox check = (CheckBox)sender;
            FieldElement f = (FieldElement)check.Tag;
            BufferT<byte> q, reply;

            if (f.readOnlyFlag) return;
            if (f.Type == FieldElement.typeEnum.coil)
                q = Question(f.writeEvent, f.Addr, check.Checked ? 0xFF00 : 0);
            else
            {
                if (!Exchange(Question(f.readEvent, f.Addr, 1), out reply))
                {
                    Status(Language["readError"] + " " + f.name);
                    return;
                }
                int v = reply.GetInt16(3);
                v = check.Checked ? v | f.mask : v & ~f.mask;
                q = Question(f.writeEvent, f.Addr, v & 0xffff);
            }

            if (Exchange(q, out reply)) ReadField(check);
            else Status(Language["writeError"] + " " + f.name);
        }

        /// <summary>
        /// Reads again the fields flagged A, but not an edit box whose text the user is changing.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            foreach (Control c in editors)
            {
                if (!((FieldElement)c.Tag).refreshFlag) continue;
                if (c is TextBox && ((TextBox)c).Modified) continue;
                ReadField(c);
            }
        }

        #endregion

        #region Polozenie okna

        /// <summary>
        /// The window opens where it was last closed, as saved in the program's settings file.
        /// </summary>
        private void
            RestorePosition()
        {
            formValues settings = new formValues();
            string s = this.Name + number;

            if (settings.IniFile.ReadString(s, "left", "").Length == 0) return;

            this.StartPosition = FormStartPosition.Manual;
            Left = settings.IniFile.ReadInteger(s, "left", Left);
            Top = settings.IniFile.ReadInteger(s, "top", Top);
            Width = settings.IniFile.ReadInteger(s, "width", Width);
            Height = settings.IniFile.ReadInteger(s, "height", Height);
        }

        /// <summary>
        /// The stored geometry is applied when the window is first shown, after MainForm has given
        /// it its font, so the font's autoscaling does not scale the stored size once more.
        /// </summary>
        private void UniwersalForm_Load(object sender, EventArgs e)
        {
            if (!defaultPosition) RestorePosition();
        }

        private void UniwersalForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer2.Enabled = false;
            if (editors.Count == 0) return;

            try
            {
                formValues settings = new formValues();
                string s = this.Name + number;

                settings.IniFile.Write(s, "left", Left);
                settings.IniFile.Write(s, "top", Top);
                settings.IniFile.Write(s, "width", Width);
                settings.IniFile.Write(s, "height", Height);
                settings.IniFile.Update();
            }
            catch (Exception) { }
        }

        #endregion
    }
}
