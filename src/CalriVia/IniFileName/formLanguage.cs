/*
 * Saves and restores the captions of a form's controls in an INI file, using the form's Name as
 * the section and each control's name as the key. Saving scans numbered controls under six
 * prefixes (label1, checkBox1 and so on) and writes their current Text. LoadingValues walks the
 * keys of the form's section and puts each saved text back on the control of that name. Without an
 * argument, the file name is Language.ini.
 */
using System;
using System.Windows.Forms;

namespace CalriVia.IniFileName
{
    public class formLanguage
    {
        private IniFileName IniFile;

        public formLanguage()
        {
            IniFile = new IniFileName("Language.ini");
        }

        public formLanguage(string s)
        {
            IniFile = new IniFileName(s);
        }


        /// <summary>
        /// Stops at the first number with no matching control, so only an unbroken run numbered
        /// from 1 is saved.
        /// </summary>
        private void SavingElement(ref Form f, string section, string pattern)
        {
            int i = 1;
            string s;
            Control[] c;

            while (true)
            {
                s = pattern + i.ToString();
                c = f.Controls.Find(s, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    IniFile.Write(section, s, c[0].Text);
                }
                i++;
            }
        }

        public void Saving(ref Form f)
        {
            // The form's Name is used as the section as it is, without the uppercasing
            // LanguageClass applies.
            string s = f.Name;

            SavingElement(ref f, s, "label");
            SavingElement(ref f, s, "checkBox");
            SavingElement(ref f, s, "radioButton");
            SavingElement(ref f, s, "groupBox");
            SavingElement(ref f, s, "tabpage");
            SavingElement(ref f, s, "button");
        }


        public void LoadingValues(ref Form f)
        {
            string form = f.Name;


            int p;
            IniFileName.IniFileElement[] e;
            string key;
            Control[] sc;

            // ReadSection returns the entry count and fills e; keys with no control of that name
            // on the form are skipped.
            p = IniFile.ReadSection(form, out e);

            for (int i = 0; i < p; i++)
            {
                key = e[i].Key;
                sc = f.Controls.Find(key, true);

                if (sc != null && sc.Length > 0)
                {
                    // The control type is chosen from text inside the key, so a control whose name
                    // contains textBox but is not a TextBox makes the cast throw
                    // InvalidCastException. Each branch passes the control's current text as the
                    // fallback.
                    if (key.IndexOf("textBox") >= 0)
                    {
                        TextBox tb = (TextBox)sc[0];

                        tb.Text = IniFile.ReadString(form, key, tb.Text);
                    }
                    else if (key.IndexOf("comboBox") >= 0)
                    {
                        ComboBox tb = (ComboBox)sc[0];

                        tb.Text = IniFile.ReadString(form, key, tb.Text);
                    }
                    else if (key.IndexOf("checkBox") >= 0)
                    {
                        CheckBox tb = (CheckBox)sc[0];

                        // Saving stores the caption, so the caption is what is read back.
                        tb.Text = IniFile.ReadString(form, key, tb.Text);
                    }
                    else if (key.IndexOf("radioButton") >= 0)
                    {
                        RadioButton tb = (RadioButton)sc[0];

                        tb.Text = IniFile.ReadString(form, key, tb.Text);
                    }
                    else
                    {
                        // Labels, group boxes, tab pages and buttons get their saved captions.
                        sc[0].Text = IniFile.ReadString(form, key, sc[0].Text);
                    }
                }
            }
        }
    }
}
