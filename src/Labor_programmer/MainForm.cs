/*
 * Drives a serial-port device reader and its translation support. The Start button applies the
 * port settings from the combo boxes, opens Port and calls MainForm_ReadDevice. That method sends
 * one request to the typed address, decodes a version string and a device name from the reply, and
 * opens up to ten UniwersalForm windows described by "<device name>.dev" next to the executable.
 * Language state (Language, languageName, LanguageFullFileName) is shared with Usb, Port, the
 * child windows and Help. timer1, which is enabled only after a successful read, restores the
 * saved window geometry once, watches the first child window's error counter and closes the port
 * when it stops.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalriVia;
using System.IO;
using CalriVia.FastComClass;
using CalriVia.IniFileName;

namespace Labor_programmer
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Left edge of comboBox1 as laid out by the designer, captured in the constructor.
        /// Km_Resize uses it as both the left margin and the right margin when stretching the combo
        /// box.
        /// </summary>
        int margin;

        /// <summary>
        /// Slave address last used by MainForm_ReadDevice. It is kept in 1..255, and out-of-range
        /// input becomes 127.
        /// </summary>
        private int address;

        public CalriVia.UsbClass.UsbClass Usb;
 
        
        private LanguageClass Language;

        private FastComClass Port;

        /// <summary>
        /// Both buffers are created in the constructor.
        /// </summary>
        private BufferT<byte> Receiving;
        private BufferT<byte> LastSending;

        directoryOperator dir;

        /// <summary>
        /// Main window for the detected device. CloseForms, LanguageSet,
        /// restoreDefaultFileToolStripMenuItem_Click and timer1_Tick all reach it inside try
        /// blocks, because it stays null until the first device read.
        /// </summary>
        private UniwersalForm mForm;
        /// <summary>
        /// mForm1..mForm9 are the extra windows. Only those with index not above formsQuantity are
        /// created or touched.
        /// </summary>
        private UniwersalForm mForm1;
        private UniwersalForm mForm2;
        private UniwersalForm mForm3;
        private UniwersalForm mForm4;
        private UniwersalForm mForm5;
        private UniwersalForm mForm6;
        private UniwersalForm mForm7;
        private UniwersalForm mForm8;
        private UniwersalForm mForm9;

        /// <summary>
        /// Number of extra windows (0..9) beyond mForm, taken from the "windows" key of the device
        /// file minus one. CloseForms and the language reset use it to decide which of
        /// mForm1..mForm9 to touch.
        /// </summary>
        private int formsQuantity;

        private HelpForm Help;



        /// <summary>
        /// Closes mForm and the extra windows counted by the current formsQuantity. Each Close sits
        /// in its own try so that a null or already disposed form does not stop the rest.
        /// MainForm_ReadDevice calls this before it recomputes formsQuantity, so the count still
        /// describes the windows opened by the previous read.
        /// </summary>
        private void CloseForms()
        {
            try { mForm.Close(); }
            catch (Exception) { }

            if (formsQuantity > 0) { try { mForm1.Close(); } catch (Exception) { } }
            if (formsQuantity > 1) { try { mForm2.Close(); } catch (Exception) { } }
            if (formsQuantity > 2) { try { mForm3.Close(); } catch (Exception) { } }
            if (formsQuantity > 3) { try { mForm4.Close(); } catch (Exception) { } }
            if (formsQuantity > 4) { try { mForm5.Close(); } catch (Exception) { } }
            if (formsQuantity > 5) { try { mForm6.Close(); } catch (Exception) { } }
            if (formsQuantity > 6) { try { mForm7.Close(); } catch (Exception) { } }
            if (formsQuantity > 7) { try { mForm8.Close(); } catch (Exception) { } }
            if (formsQuantity > 8) { try { mForm9.Close(); } catch (Exception) { } }
        }


        /// <summary>
        /// Full path of the device description file ("&lt;exe dir&gt;\&lt;deviceName&gt;.dev")
        /// built by MainForm_ReadDevice and passed to every UniwersalForm.
        /// </summary>
        private String fileName = "";

        private String deviceName = "DEFAULT";
        private String languageName = "POLSKI";

        /// <summary>
        /// Path of the selected .lng file. When empty, no alternate language file is in use and
        /// Help keeps its built-in texts.
        /// </summary>
        private string LanguageFullFileName = "";

        /// <summary>
        /// Construction order matters. RefreshCom fills comboBox1 before RefreshSettingSerialPort
        /// copies its text into Port. LanguageInitTab registers the default texts before any .lng
        /// file is applied to them.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            // Must be read before any resize changes comboBox1.
            margin = comboBox1.Left;

            Usb = new CalriVia.UsbClass.UsbClass();
            Language = new LanguageClass();

            Port = new FastComClass();

            Receiving = new BufferT<byte>();
            LastSending = new BufferT<byte>();



            RefreshCom();
            RefreshSettingSerialPort();

            // formValues restores saved form values. The four reads below use the current geometry
            // as defaults, so a missing ini entry leaves the window where it is.
            formValues f = new formValues();
            f.Loading(this);

            tw = f.IniFile.ReadInteger(this.Name, "width", this.Width);
            th = f.IniFile.ReadInteger(this.Name, "height", this.Height);
            tt = f.IniFile.ReadInteger(this.Name, "top", this.Top);
            tl = f.IniFile.ReadInteger(this.Name, "left", this.Left);

            Left = tl;
            Top = tt;
            Width = tw;
            Height = th;

            // timer1 applies the saved size and position again on its first tick, because timer1
            // only starts after a successful device read.
            windowsNeedChangeSizeFlag = true;


            // The language saved in the ini, "English" if absent. LanguageLab.Text keeps the
            // spelling as stored, and languageName is the upper-case form used as the section name
            // in .dev files.
            LanguageLab.Text = languageName = f.IniFile.ReadString(this.Name, "language", "English");
            languageName = languageName.ToUpper();

          
            // Registers the default texts under their keys. LanguageChanging and the Message calls
            // look these keys up later.
            LanguageInitTab();


            // pobranie listy plików w katalogu roboczym

            dir = new directoryOperator(Path.GetDirectoryName(Application.ExecutablePath), "*.lng", true);


            int i;
            ToolStripMenuItem subItem;

            // Adds one menu item per .lng file. The item Name "LangMenu"+i carries the dir index
            // that languageUniversalToolStripMenuItem_Click reads back.
            for (i = 0; i < dir.Length; ++i)
            {
                subItem = new ToolStripMenuItem(Path.GetFileNameWithoutExtension(dir[i].Name), null, new System.EventHandler(languageUniversalToolStripMenuItem_Click), "LangMenu" + i);
                subItem.Visible = true;
                subItem.Enabled = true;

                languagesToolStripMenuItem.DropDownItems.Add(subItem);

                // The comparison with the stored language is case-sensitive, so "english" in the
                // ini does not match English.lng. In that case the default texts stay in use.
                if (LanguageLab.Text == Path.GetFileNameWithoutExtension(dir[i].Name))
                {
                    LanguageFullFileName = dir[i].FullName;
                    LanguageSet(LanguageFullFileName);
                    LanguageChanging();
                }

            }


            // The Start and Stop buttons share one location, and only one is visible at a time.
            // SetResult and button2_Click switch them.
            button2.Visible = false;
            button1.Visible = true;

            device.Text = "";
            version.Text = "";

        }

        #region Obsługa dodatkowych okienek

        /// <summary>
        /// Returns true only when the user answers Yes.
        /// </summary>
        private bool
            MessageOkNo(string s)
        {
            return (DialogResult.Yes == MessageBox.Show(s, this.Text, MessageBoxButtons.YesNo));

        }

        /// <summary>
        /// Reads the device identity at the address in textBox1. It then rebuilds the child windows
        /// from the matching .dev file, or from DEFAULT.dev if the user agrees. It returns false
        /// when the port is closed, when nothing answers after three tries, or on a CRC or error
        /// reply. It also returns false when no window could be built.
        /// </summary>
        private bool
            MainForm_ReadDevice()
        {
            BufferT<byte> bufBCD = new BufferT<byte>();


            Byte[] tablica = new Byte[256];
            UInt32 quantity = 0;

            String
                s = textBox1.Text;

            String
                opis = "";

            int Counter = 0;



            if (!Port.IsOpen()) return false;

            // Non-numeric text is expected to give a value outside 1..255, which the next check
            // replaces with 127.
            address = BufferT<char>.ToInteger(ref s);

            if (address <= 0 || address > 255)
            {
                address = 127;
                textBox1.Text = address.ToString();

            }

            // The request is built once and resent unchanged on each retry.
            bufBCD.PutModbusQuestion(address, 4, 0xFFEF, 16);

            // The request is sent up to three times, until a reply comes. Each pass clears the port
            // first. "No device" is reported only when the third pass receives nothing.
            for(int test=0;test<3; ++test)
            {
                quantity = 0;
                Port.ClearAll();
                Port.Write(bufBCD.Bytes);
                Port.WaitToEndWrite(bufBCD.Length);
                // Waits up to 200 for the reply. quantity is the number of bytes actually read
                // into the 256-byte table.
                Port.Read(ref tablica, out quantity, 200);
                if (quantity > 0) break;
                if (quantity == 0 && test == 2)
                {
                    this.Message(Language["noDevice"] + " " + Port.ToString());
                    return false;
                }
            }

            bufBCD.Clear();
            // Only the quantity bytes actually received are copied, not the whole 256-byte table.
            bufBCD.PutStruct(ref tablica, (int)quantity);

            if (!bufBCD.VerifyCrc16())
            {
                this.Message(Language["crcError"] + " " + Port.ToString() + " " + address);
                return false;
            }


            // A set high bit in byte 1, the function byte of a Modbus reply, marks an error reply,
            // reported as "noData".
            if ((bufBCD[1] & 0x80) != 0)
            {
                this.Message(Language["noData"] + " " + Port.ToString() + " " + address);
                return false;
            }

            // The version text is built as: offset 3 (2 BCD bytes), ".", offset 6, ".", offset 5,
            // a space, offset 7, ".", offset 8. Offsets 6 and 5 are taken in that order.
            version.Text = bufBCD.GetBcdString(3, 2) + "." + bufBCD.GetBcdString(6, 1) + "." + bufBCD.GetBcdString(5, 1) + " "
                + bufBCD.GetBcdString(7, 1) + "." + bufBCD.GetBcdString(8, 1);


            // Drops the first nine bytes so that ToString0 starts at the device name that follows
            // the version fields.
            bufBCD.DeleteArea(0, 9);


            deviceName = bufBCD.ToString0();
            device.Text = deviceName;

            // For example, a reply naming "ABC" selects "<exe dir>\ABC.dev".
            fileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + deviceName + ".dev";


            CloseForms();

            IniFileName ini = new IniFileName(this.fileName);
            // For example, windows=3 gives formsQuantity 2, so mForm1 and mForm2 are built. A
            // missing key gives 0-1=-1, which is clamped to 0. windows=15 gives 14, which is
            // clamped to 9.
            formsQuantity = ini.ReadInteger(languageName, "windows", 0) - 1;
            if (formsQuantity > 9) formsQuantity = 9;
            if (formsQuantity < 0) formsQuantity = 0;


            // Counter and opis come back by ref. The code treats Counter above zero as a usable
            // window, and any opis text is gathered for one message at the end.
            mForm = new UniwersalForm(ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter, ref opis); ;

            // Extra windows are tried only when the main window was built. Each extra window that
            // reports Counter zero is closed at once, while the others stay open.
            if (Counter > 0)
            {
                mForm.Font = this.Font;
                mForm.Visible = true;
                mForm.Focus();


                //--------------------
                if (formsQuantity > 0)
                {
                    int Counter1 = 0;
                    string opis1 = "";

                    mForm1 = new UniwersalForm("1", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter1, ref opis1);
                    // Descriptions from each window are appended on new lines, so one MessageBox
                    // shows them all.
                    if (opis1.Length > 0) opis = opis + "\r\n" + opis1;

                    if (Counter1 > 0)
                    {
                        mForm1.Font = this.Font;
                        mForm1.Visible = true;
                        mForm1.Focus();
                    }
                    else
                    { try { mForm1.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 1)
                {
                    int Counter2 = 0;
                    string opis2 = "";

                    mForm2 = new UniwersalForm("2", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter2, ref opis2);
                    if (opis2.Length > 0) opis = opis + "\r\n" + opis2;

                    if (Counter2 > 0)
                    {
                        mForm2.Font = this.Font;
                        mForm2.Visible = true;
                        mForm2.Focus();
                    }
                    else
                    { try { mForm2.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 2)
                {
                    int Counter3 = 0;
                    string opis3 = "";

                    mForm3 = new UniwersalForm("3", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter3, ref opis3);
                    if (opis3.Length > 0) opis = opis + "\r\n" + opis3;

                    if (Counter3 > 0)
                    {
                        mForm3.Font = this.Font;
                        mForm3.Visible = true;
                        mForm3.Focus();
                    }
                    else
                    { try { mForm3.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 3)
                {
                    int Counter4 = 0;
                    string opis4 = "";

                    mForm4 = new UniwersalForm("4", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter4, ref opis4);
                    if (opis4.Length > 0) opis = opis + "\r\n" + opis4;

                    if (Counter4 > 0)
                    {
                        mForm4.Font = this.Font;
                        mForm4.Visible = true;
                        mForm4.Focus();
                    }
                    else
                    { try { mForm4.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 4)
                {
                    int Counter5 = 0;
                    string opis5 = "";

                    mForm5 = new UniwersalForm("5", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter5, ref opis5);
                    if (opis5.Length > 0) opis = opis + "\r\n" + opis5;

                    if (Counter5 > 0)
                    {
                        mForm5.Font = this.Font;
                        mForm5.Visible = true;
                        mForm5.Focus();
                    }
                    else
                    { try { mForm5.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 5)
                {
                    int Counter6 = 0;
                    string opis6 = "";

                    mForm6 = new UniwersalForm("6", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter6, ref opis6);
                    if (opis6.Length > 0) opis = opis + "\r\n" + opis6;

                    if (Counter6 > 0)
                    {
                        mForm6.Font = this.Font;
                        mForm6.Visible = true;
                        mForm6.Focus();
                    }
                    else
                    { try { mForm6.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 6)
                {
                    int Counter7 = 0;
                    string opis7 = "";

                    mForm7 = new UniwersalForm("7", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter7, ref opis7);
                    if (opis7.Length > 0) opis = opis + "\r\n" + opis7;

                    if (Counter7 > 0)
                    {
                        mForm7.Font = this.Font;
                        mForm7.Visible = true;
                        mForm7.Focus();
                    }
                    else
                    { try { mForm7.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 7)
                {
                    int Counter8 = 0;
                    string opis8 = "";

                    mForm8 = new UniwersalForm("8", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter8, ref opis8);
                    if (opis8.Length > 0) opis = opis + "\r\n" + opis8;

                    if (Counter8 > 0)
                    {
                        mForm8.Font = this.Font;
                        mForm8.Visible = true;
                        mForm8.Focus();
                    }
                    else
                    { try { mForm8.Close(); } catch (Exception) { } }
                }

                //--------------------
                if (formsQuantity > 8)
                {
                    int Counter9 = 0;
                    string opis9 = "";

                    mForm9 = new UniwersalForm("9", ref Port, address, fileName, LanguageFullFileName, languageName, checkBox1.Checked, ref Counter9, ref opis9);
                    if (opis9.Length > 0) opis = opis + "\r\n" + opis9;

                    if (Counter9 > 0)
                    {
                        mForm9.Font = this.Font;
                        mForm9.Visible = true;
                        mForm9.Focus();
                    }
                    else
                    { try { mForm9.Close(); } catch (Exception) { } }
                }


                //--------------------

                if (opis.Length > 0)
                    this.Message(opis);


                // Showing and focusing mForm again after the extra windows leaves it as the last
                // window focused.
                mForm.Font = this.Font;

                mForm.Visible = true;
                mForm.Focus();
                // Starting timer1 begins error monitoring and the one-time geometry restore.
                this.timer1.Enabled = true;



                return true;
            }
            else
            {
                // No usable window came from the device's own file. The user may fall back to
                // DEFAULT.dev, which is opened through the constructor overload without the
                // position flag. Extra windows are not built in this path.
                opis = "";

                if (MessageOkNo(Language["noDescrib2"] + " (" + deviceName + ")"))
                {
                    deviceName = "DEFAULT";
                    fileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + deviceName + ".dev";

                    try { mForm.Close(); }
                    catch (Exception) { }


                    mForm = new UniwersalForm(ref Port, address, fileName, LanguageFullFileName, languageName, ref Counter, ref opis); ;

                    if (Counter > 0)
                    {
                        mForm.Font = this.Font;

                        mForm.Visible = true;
                        mForm.Focus();
                        if (opis.Length > 0)
                            this.Message(opis);


                        this.timer1.Enabled = true;



                        return true;
                    }
                    else
                    {
                        this.Message(Language["noDescrib"] + " (" + deviceName + ")");
                        // Clearing deviceName means a later read starts with no name kept from
                        // this failure.
                        deviceName = "";

                        return false;

                    }
                }
                else return false;
            }

        }

        private void
            Message(string s)
        {
            MessageBox.Show(s, this.Text, MessageBoxButtons.OK);
        }

        /// <summary>
        /// The four SetFace helpers pick imageList1 entries by index. The designer keys are 0
        /// buzka_zaplakana, 1 buzka_badajaca, 2 buzka_OK and 3 buzka_myslaca.
        /// </summary>
        private void
            SetFaceOK()
        {
            pictureBox1.Image = imageList1.Images[2];
            pictureBox1.Visible = true;
        }

        private void
            SetFaceCry()
        {
            pictureBox1.Image = imageList1.Images[0];
            pictureBox1.Visible = true;
        }

        private void
            SetFaceBrain()
        {
            pictureBox1.Image = imageList1.Images[3];
            pictureBox1.Visible = true;
        }

        private void
            SetFaceInvestigation()
        {
            pictureBox1.Image = imageList1.Images[1];
            pictureBox1.Visible = true;
        }
        #endregion /Obsługa dodatkowych okienek

        #region Tlumaczenie programu

        /// <summary>
        /// Collects the form's texts and adds the menu items separately, because ToolStripMenuItems
        /// are not in the Controls collection. The fixed message texts are registered under the
        /// keys used elsewhere.
        /// </summary>
        private void
            LanguageInitTab()
        {
            Language.InitFromForm(this);

            Language.Append(languagesToolStripMenuItem.Name, languagesToolStripMenuItem.Text);
            Language.Append("saveFileDialog1_lng1", "Writting default language file to disc.");

            Language.Append(writeToDefaultFileToolStripMenuItem.Name, writeToDefaultFileToolStripMenuItem.Text);
            Language.Append(restoreDefaultFileToolStripMenuItem.Name, restoreDefaultFileToolStripMenuItem.Text);

            Language.Append(installedPortsToolStripMenuItem.Name, installedPortsToolStripMenuItem.Text);
            Language.Append(allSerialPortsToolStripMenuItem.Name, allSerialPortsToolStripMenuItem.Text);

            Language.Append(informationToolStripMenuItem.Name, informationToolStripMenuItem.Text);
            Language.Append("close", closeToolStripMenuItem.Text);

            Language.Append("USB_1", "Serial com ports installed in this time");
            Language.Append("USB_2", "Serial com ports installed in all time");

            Language.Append(serialInterfaceInstalledToolStripMenuItem.Name, serialInterfaceInstalledToolStripMenuItem.Text);


            Language.Append("portNO", "Serial port isn't opened.");
            Language.Append("portOpenError", "Cannot open serial port. ");
            Language.Append("portIsClosed", "Serial port is already closed.");
            Language.Append("portCannotClosed", "Serial port cannot be closed.");
            Language.Append("noDevice", "Device isn't found in selected port.");

            // The four "noDevice$n" lines are registered here. This form itself only looks up
            // "noDevice".
            Language.Append("noDevice$1", "In case communication by RS-485, you have to turn on device and wait");
            Language.Append("noDevice$2", "to flashing the PWR led. After that you have to press the START button.");
            Language.Append("noDevice$3", "For your convenience during programming it is recommended to set the address");
            Language.Append("noDevice$4", "of 127 in the device.");

            Language.Append("crcError", "Device conntrol sum error.");
            Language.Append("noData", "Empty receive record.");

            Language.Append("noDescrib", "Describing file of device hasn't been found.");
            Language.Append("noDescrib2", "Describing file of device hasn't found. Do you want call default device?");



            Language.Append("noAdmin", "Program hasn't administration access level. Parameters haven't written to disk.");



        }

        /// <summary>
        /// Applies the current translation to the form, then sets each menu item by the same Name
        /// key it was registered under in LanguageInitTab.
        /// </summary>
        private void
            LanguageChanging()
        {
            Language.ChangingForm(this);

            languagesToolStripMenuItem.Text = Language[languagesToolStripMenuItem.Name];

            writeToDefaultFileToolStripMenuItem.Text = Language[writeToDefaultFileToolStripMenuItem.Name];
            restoreDefaultFileToolStripMenuItem.Text = Language[restoreDefaultFileToolStripMenuItem.Name];

            installedPortsToolStripMenuItem.Text = Language[installedPortsToolStripMenuItem.Name];
            allSerialPortsToolStripMenuItem.Text = Language[allSerialPortsToolStripMenuItem.Name];

            serialInterfaceInstalledToolStripMenuItem.Text = Language[serialInterfaceInstalledToolStripMenuItem.Name];

            informationToolStripMenuItem.Text = Language[informationToolStripMenuItem.Name];
            closeToolStripMenuItem.Text = Language["close"];


        }

        /// <summary>
        /// Loads the language file into every translating object. mForm and Help may still be null,
        /// so their calls are wrapped in try blocks, and a failure in one does not block the other.
        /// </summary>
        private void
            LanguageSet(String fileName)
        {
            Language.LanguageSet(this, fileName);

            Usb.LanguageSet(fileName);

            Port.LanguageSet(fileName);

            try { mForm.LanguageSet(fileName); }
            catch (Exception) { }

            try { Help.LanguageSet(fileName); }
            catch (Exception) { }

        }

        /// <summary>
        /// Writes the default texts of each translating object into fileName. If mForm or Help does
        /// not exist yet, or its call throws, a temporary instance is created only to write its
        /// texts and is closed at once. The temporary mForm stays stored in the field.
        /// </summary>
        private void LanguageDefaultFileSet(String fileName)
        {
            bool f = true;
            int Counter = 0;

            Language.LanguageDefaultFileSet(this, fileName);
            Usb.LanguageDefaultFileSet(fileName);
            Port.LanguageDefaultFileSet(fileName);

            try { mForm.LanguageDefaultFileSet(fileName); }
            catch (Exception) { f = false; }

            if (!f)
            {
                mForm = new UniwersalForm(ref Port, address, "", ref Counter);
                mForm.LanguageDefaultFileSet(fileName);
                mForm.Close();

            }

            f = true;

            try { Help.LanguageDefaultFileSet(fileName); }
            catch (Exception) { f = false; }

            if (!f)
            {
                Help = new HelpForm();
                Help.LanguageDefaultFileSet(fileName);
                Help.Close();
            }

        }

        private void LanguageAlternateFileSet(String fileName)
        {
            Language.LanguageAlternateFileSet(this, fileName);
            Usb.LanguageAlternateFileSet(fileName);
            Port.LanguageAlternateFileSet(fileName);
        }

        #endregion  /Tłumaczenie programu

        /// <summary>
        /// Handler shared by every dynamically added language item. Substring(8) removes the
        /// 8-character "LangMenu" prefix, so "LangMenu3" selects dir[3]. The bounds check ignores
        /// indexes outside the directory list.
        /// </summary>
        private void languageUniversalToolStripMenuItem_Click(object sender, EventArgs e)
        {

            ToolStripMenuItem q = (ToolStripMenuItem)sender;

            string s = q.Name.Substring(8);

            int i = BufferT<char>.ToInteger(s);

            if (i >= 0 && i < dir.Length)
            {
                FileInfo fi = dir[i];

                string s1 = Path.GetFileNameWithoutExtension(fi.Name);

                LanguageLab.Text = s1;
                languageName = s1.ToUpper();

                LanguageFullFileName = fi.FullName;

                LanguageSet(LanguageFullFileName);
                LanguageChanging();
            }

        }

        /// <summary>
        /// Offers "&lt;exe name&gt;.lng" in the exe folder. Whatever extension the user picks, the
        /// name is rewritten to .lng, so "C:\t\de.txt" becomes "C:\t\de.lng".
        /// </summary>
        private void writeToDefaultFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string defPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            string defFileName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);

            saveFileDialog1.Filter =
                "lng(*.lng)|*.lng|Text|*.txt|All files|*.*";

            saveFileDialog1.FilterIndex = 1;
            saveFileDialog1.FileName = defFileName + ".lng";
            saveFileDialog1.Title = Language["saveFileDialog1_lng1"];
            saveFileDialog1.InitialDirectory = defPath;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {

                string Name = saveFileDialog1.FileName;

                Name = Path.GetDirectoryName(Name) + "\\"
                    + Path.GetFileNameWithoutExtension(Name) + ".lng";

                if (Name.Length > 0)

                    try
                    {
                        // Any exception while writing, such as missing rights to the folder, is
                        // reported with the "noAdmin" text.
                        this.LanguageDefaultFileSet(Name);
                    }
                    catch (Exception)
                    {
                        Message(Language["noAdmin"]);
                    }

            }
        }

        /// <summary>
        /// Stretches comboBox1 across the form with equal margins and a further 30 pixels. With
        /// margin 20 and form width 755 the width becomes 755-40-30=685. Nothing happens while no
        /// form of the application is active.
        /// </summary>
        private void Km_Resize()
        {
            Form aForm = ActiveForm;

            if (aForm == null) return;

            comboBox1.Left = margin;
            comboBox1.Width = this.Width - 2 * margin - 30;
        }


        /// <summary>
        /// Lists the serial ports that are present by their friendly names and preselects the
        /// first. After the loop i equals the count, so an empty list leaves the text unchanged.
        /// </summary>
        private void RefreshCom()
        {
            int i = 0;

            comboBox1.Items.Clear();

            Usb.Clear();
            Usb.SeekUsb(ref Usb.GUID_SERIAL_PORT, CalriVia.UsbClass.UsbClass.SeekType.SEEK_PRESENT_COM);

            for (i = 0; i < Usb.GetQuantity(); ++i)
                comboBox1.Items.Add(Usb.GetDescribe(i).FriendlyName);

            if (i > 0)
                this.comboBox1.Text = (string)this.comboBox1.Items[0];

        }

        /// <summary>
        /// Copies the port name from comboBox1 and the baud rate from comboBox2 into Port, with
        /// fixed 8 data bits, no parity and 1 stop bit. It changes settings only, and button1_Click
        /// opens the port afterwards.
        /// </summary>
        private void RefreshSettingSerialPort()
        {
            if (Port == null)
                Port = new FastComClass();

            if (Port != null)
            {
                Port.SetName(comboBox1.Text);

                Port.baudRate = (UInt32)Port.ToInteger(comboBox2.Text);
                Port.wordLength = 8;
                Port.parity = 'N';
                Port.stopLength = 1;
            }
        }


        #region Menu Strip

        /// <summary>
        /// Builds a separate UsbClass sharing Usb's Language, so the report does not disturb the
        /// port list held in Usb.
        /// </summary>
        private void installedPortsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CalriVia.UsbClass.UsbClass usb = new CalriVia.UsbClass.UsbClass(ref Usb.Language);

            usb.SeekUsb(ref Usb.GUID_SERIAL_PORT, CalriVia.UsbClass.UsbClass.SeekType.SEEK_PRESENT_COM);

            usb.ReportAppend();

            InfoForm infoForm = new InfoForm(Language["USB_1"], usb.Report.ToString());
            infoForm.Visible = true;
        }

        /// <summary>
        /// Same as the installed-ports report, but it searches with SEEK_TOTAL_COM instead of
        /// SEEK_PRESENT_COM.
        /// </summary>
        private void allSerialPortsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CalriVia.UsbClass.UsbClass usb = new CalriVia.UsbClass.UsbClass(ref Usb.Language);

            usb.SeekUsb(ref Usb.GUID_SERIAL_PORT, CalriVia.UsbClass.UsbClass.SeekType.SEEK_TOTAL_COM);

            usb.ReportAppend();

            InfoForm infoForm = new InfoForm(Language["USB_2"], usb.Report.ToString());
            infoForm.Visible = true;

        }

        #endregion Menu Strip



        /// <summary>
        /// Saves the language and form values. A write failure shows "noAdmin" but does not cancel
        /// closing. The port and child windows are then closed, each step guarded so one failure
        /// does not stop the others.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            bool f = false;

            {
                formValues settings = new formValues();

                try
                {
                    settings.IniFile.Write(this.Name, "language", LanguageLab.Text);
                    settings.Saving(this);
                }
                catch (Exception) { f = true; }

                if (f) Message(Language["noAdmin"]);

                try
                { settings.ClearChangeFlag(); }
                catch (Exception) { }

                try { if (Port.IsOpen()) Port.Close(); }
                catch (Exception) { }
                CloseForms();


            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            Km_Resize();
        }

        /// <summary>
        /// errorFlag true restores Start and shows the crying face. false shows Stop and the OK
        /// face.
        /// </summary>
        void SetResult(bool errorFlag)
        {
            if (errorFlag)
            {
                button1.Visible = true;
                button2.Visible = false;

                SetFaceCry();

            }
            else
            {
                button1.Visible = false;
                button2.Visible = true;

                SetFaceOK();
            }
        }

        #region Buttons

        /// <summary>
        /// Applies the current settings, then opens the port. An open failure is reported but does
        /// not return early, because the IsOpen check decides whether the device is read.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            bool error = false;
            RefreshSettingSerialPort(); // odczytać ustawienia z programu i ustawić w portu

            try { Port.Open(); }
            catch (Exception r)
            {
                Message(Language["portOpenError"] +
                    Port.ToString() + " " + r.ToString());
                error = true;
            }

            if (Port.IsOpen())
            {
                SetFaceBrain();
                if (!MainForm_ReadDevice()) error = true;
            }

            SetResult(error);


        }



        /// <summary>
        /// Re-reads the device and rebuilds its windows on the port that is already open, without
        /// reopening it.
        /// </summary>
        private void button4_Click_1(object sender, EventArgs e)
        {
            bool error = false;
            if (Port.IsOpen())
            {
                SetFaceBrain();
                if (!MainForm_ReadDevice()) error = true;
            }
            else
            {
                Message(Language["portNO"]);
                error = true;
            }

            SetResult(error);
        }

        /// <summary>
        /// After a close attempt the outcome is taken from IsOpen, not from the exception. A closed
        /// port restores Start, and a port still open shows the crying face with Stop left visible.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (Port.IsOpen())
                {
                    Port.Close();
                }
                else
                {
                    Message(Language["portIsClosed"] + Port.ToString());
                }
            }
            catch (Exception r)
            {
                Message(Language["portCannotClosed"] +
                    Port.ToString() + " " + r.ToString());
            }
            if (!Port.IsOpen())
            {
                button2.Visible = false;
                button1.Visible = true;

                SetFaceInvestigation();
                return;
            }

            SetFaceCry();
        }
        #endregion

        /// <summary>
        /// Attached to button3, the "Refresh serial ports" button, by the designer.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            RefreshCom();
        }


        /// <summary>
        /// Copies the chosen item into the text before RefreshSettingSerialPort reads
        /// comboBox1.Text for the port name.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbox = (ComboBox)sender;

            int Index = cbox.SelectedIndex;

            if (Index >= 0)
                cbox.Text = (string)cbox.Items[Index];

            RefreshSettingSerialPort();

        }


        private void label5_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Saves the form values and flushes the ini before Close. MainForm_FormClosing then runs
        /// and saves again.
        /// </summary>
        private void closeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            formValues f = new formValues();
            f.Saving(this);
            f.IniFile.Update();
            Close();
        }

        /// <summary>
        /// Also attached to the English menu item. It drops the alternate translations everywhere
        /// and returns to the built-in texts. Extra windows are reset only up to formsQuantity,
        /// each in its own try.
        /// </summary>
        private void restoreDefaultFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LanguageFullFileName = "";
            Language.AlternateClear();
            LanguageChanging();
            LanguageLab.Text = "English";
            languageName = "ENGLISH";
            Port.Language.AlternateClear();
            Usb.Language.AlternateClear();

            try { mForm.Language.AlternateClear(); }
            catch (Exception) { }

            if (formsQuantity > 0) { try { mForm1.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 1) { try { mForm2.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 2) { try { mForm3.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 3) { try { mForm4.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 4) { try { mForm5.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 5) { try { mForm6.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 6) { try { mForm7.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 7) { try { mForm8.Language.AlternateClear(); } catch (Exception) { } }
            if (formsQuantity > 8) { try { mForm9.Language.AlternateClear(); } catch (Exception) { } }
        }

        private void textBox1_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void textBox1_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Saved width, height, top and left read in the constructor and applied again by
        /// timer1_Tick.
        /// </summary>
        int tw;
        int th;
        int tt;
        int tl;

        /// <summary>
        /// Set in the constructor and cleared on the first timer tick, so the saved geometry is
        /// applied only once.
        /// </summary>
        bool windowsNeedChangeSizeFlag;


        /// <summary>
        /// Runs every 10000 ms once a device read succeeds. If mForm's timer2ErrorCounter goes past
        /// 4, or mForm is not usable, the timer stops and the error state is shown. Whenever the
        /// timer is left stopped, the port is closed.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (windowsNeedChangeSizeFlag)
            {
                windowsNeedChangeSizeFlag = false;

                Width = tw; Height = th; Left = tl; Top = tt;
            }

            try
            {
                if (mForm.timer2ErrorCounter > 4)
                {
                    SetResult(true);
                    timer1.Enabled = false;
                }
            }
            catch (Exception)
            {
                timer1.Enabled = false;
            }

            if (!timer1.Enabled)
            try { if(Port.IsOpen()) Port.Close(); }
            catch (Exception) { }

        }


        /// <summary>
        /// Replaces any open Help window with a new one. The chosen language file is applied only
        /// when one is set, and otherwise Help keeps its built-in texts.
        /// </summary>
        private void informationToolStripMenuItem_Click(object sender, EventArgs e)
        {

            try
            {
                Help.Close();
            }
            catch (Exception) { }

            try
            {
                Help = new HelpForm();

                Help.Visible = true;

                if (LanguageFullFileName.Length > 0)
                    Help.LanguageSet(LanguageFullFileName);

                Help.HelpSet();

                Help.Focus();
            }
            catch (Exception) { }

         }

        private void MainForm_Load(object sender, EventArgs e)
        {
        }
    }
}
