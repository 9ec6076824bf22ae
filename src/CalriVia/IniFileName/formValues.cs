/*
 * Saves and restores the user-entered state of a form in an INI file: the text of numbered text
 * and combo boxes, the Checked state of numbered check boxes and radio buttons, and the form's
 * size and position. Saving writes all of these under a section named after the form and then
 * calls Update. Loading applies each key of that section to the control of the same name, then
 * restores size and position. IniFile is public, so callers can also read or write the same file
 * directly.
 */
using System;
using System.Windows.Forms;

namespace CalriVia.IniFileName
{
    public class formValues
    {
        public IniFileName IniFile;

        public formValues()
        {
            IniFile = new IniFileName();
        }

        public formValues(string s)
        {
            IniFile = new IniFileName(s);
        }

        public void ClearChangeFlag()
        {
            IniFile.ClearChangeFlag();
        }

        public void Saving(Form f)
        {
            string s = f.Name;
            string b = "textBox";
            string a;
            Control[] c;
            // Each of the four loops scans its prefix from 1 and stops at the first missing
            // number, so a gap ends it. A control with a matching name but another type makes the
            // cast throw InvalidCastException.
            int i = 1;

            while (true)
            {
                a = b + i.ToString();
                c = f.Controls.Find(a, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    TextBox tb = (TextBox)c[0];

                    IniFile.Write(s, a, tb.Text);
                }

                i++;
            }

            b = "comboBox";
            i = 1;

            while (true)
            {
                a = b + i.ToString();
                c = f.Controls.Find(a, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    ComboBox cb = (ComboBox)c[0];

                    IniFile.Write(s, a, cb.Text);
                }

                i++;
            }

            b = "checkBox";
            i = 1;

            while (true)
            {
                a = b + i.ToString();
                c = f.Controls.Find(a, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    CheckBox cb = (CheckBox)c[0];

                    // Stored through the bool overload of Write, which Loading reads back with
                    // ReadBoolean.
                    IniFile.Write(s, a, cb.Checked);
                }

                i++;
            }

            b = "radioButton";
            i = 1;

            while (true)
            {
                a = b + i.ToString();
                c = f.Controls.Find(a, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    RadioButton rb = (RadioButton)c[0];

                    IniFile.Write(s, a, rb.Checked);
                }

                i++;
            }

            // Size and position are written as decimal text and read back by ReadInteger in
            // Loading.
            IniFile.Write(s, "width", f.Width.ToString());
            IniFile.Write(s, "height", f.Height.ToString());
            IniFile.Write(s, "top", f.Top.ToString());
            IniFile.Write(s, "left", f.Left.ToString());

            IniFile.Update();
        }


        public void Loading(Form f)
        {
            string form = f.Name;


            {
                int p;
                IniFileName.IniFileElement[] e;
                string key;
                Control[] sc;


                // Only keys present in the section are applied, so controls the file does not
                // mention keep their current state.
                p = IniFile.ReadSection(form, out e);

                for (int i = 0; i < p; i++)
                {
                    key = e[i].Key;
                    sc = f.Controls.Find(key, true);

                    if (sc != null && sc.Length > 0)
                    {
                        if (key.IndexOf("textBox") >= 0)
                        {
                            TextBox tb = (TextBox)sc[0];

                            // Text and combo boxes fall back to an empty string, and check boxes
                            // and radio buttons to unchecked. formLanguage.LoadingValues differs
                            // here, keeping the current text as its fallback.
                            tb.Text = IniFile.ReadString(form, key, "");
                        }
                        else if (key.IndexOf("comboBox") >= 0)
                        {
                            ComboBox tb = (ComboBox)sc[0];

                            tb.Text = IniFile.ReadString(form, key, "");
                        }
                        else if (key.IndexOf("checkBox") >= 0)
                        {
                            CheckBox tb = (CheckBox)sc[0];

                            tb.Checked = IniFile.ReadBoolean(form, key, false);
                        }
                        else if (key.IndexOf("radioButton") >= 0)
                        {
                            RadioButton tb = (RadioButton)sc[0];

                            // Setting Checked to true on a radio button with AutoCheck on clears
                            // the other radio buttons in its container.
                            tb.Checked = IniFile.ReadBoolean(form, key, false);
                        }
                    }
                }
            }

            // The width, height, top and left entries match none of the four prefixes, so the loop
            // above does nothing with them. They are applied here instead, each falling back to
            // the form's current value.
            f.Width = IniFile.ReadInteger(form, "width", f.Width);
            f.Height = IniFile.ReadInteger(form, "height", f.Height);
            f.Top = IniFile.ReadInteger(form, "top", f.Top);
            f.Left = IniFile.ReadInteger(form, "left", f.Left);
        }
    }
}
