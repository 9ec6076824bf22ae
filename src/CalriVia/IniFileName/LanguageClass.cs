/*
 * Keeps a list of text rows, each a key with a default text and an optional alternate text, and
 * moves them between Windows Forms controls and an INI file. A typical sequence is this:
 * InitFromForm captures the current captions of numbered controls (label1, label2, and so on) as
 * defaults, LanguageSet loads alternates from the file section named after the form, and
 * ChangingForm writes the chosen text back to the same controls. alternateFlag is set by the load,
 * clear and copy methods, and it decides whether the string indexer returns alternates or
 * defaults. The file-set methods write defaults or alternates back to a file, and Clone and Read
 * copy rows between instances.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CalriVia.IniFileName
{
    /// <summary>
    /// 多国語を実現するためのクラス
    /// </summary>
    public class LanguageClass
    {
        /// <summary>
        /// Row texts are held to BUFFER_SIZE - 1 = 259 characters. The public Append overloads
        /// reject longer input, and the row constructors truncate it; for example, a 300-character
        /// caption read by LoadingElement is stored as its first 259 characters.
        /// </summary>
        private const int BUFFER_SIZE = 260;
        /// <summary>
        /// 押しのけの読込が行われたか
        /// </summary>
        private bool alternateFlag;
        /// <summary>
        /// iniから読み込んだ文字列
        /// </summary>
        private List<LanguageRowStruct> LanguageText;

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public LanguageClass()
        {
            // alternateFlag starts false, so the string indexer returns defaults until
            // AlternateLanguageSet, Clone or Read sets it.
            LanguageText = new List<LanguageRowStruct>();
        }

        /// <summary>
        /// 指定したインスタンスに文字列をコピーする。
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public int Clone(ref LanguageClass l)
        {
            // Counts the rows copied into l; the target's previous rows are discarded first, so l
            // ends up an exact copy of this list, the choice of the translated text included.
            int num = 0;
            l.LanguageText.Clear();
            l.alternateFlag = alternateFlag;

            foreach (LanguageRowStruct r in LanguageText)
            {
                l.Append(r);
                num++;
            }

            return num;
        }

        /// <summary>
        /// 指定した文字列をコピーする
        /// </summary>
        /// <param name="l"></param>
        /// <returns></returns>
        public int Read(ref LanguageClass l)
        {
            // Works like Clone in the opposite direction: this instance's rows and alternateFlag
            // are replaced by l's, and the count of l's rows is returned. Rows pass through the
            // private Append, so a row with an empty key is not copied.
            int num = 0;
            LanguageText.Clear();
            alternateFlag = l.alternateFlag;

            foreach (LanguageRowStruct r in l.LanguageText)
            {
                Append(r);
                num++;
            }

            return num;
        }

        public void Clear()
        {
            // Only the rows are removed; alternateFlag keeps its value.
            LanguageText.Clear();
        }

        public void Sort()
        {
            // Orders rows by key with LanguageRowStruct.CompareSort; a list of fewer than two rows
            // is left as it is.
            if (LanguageText.Count > 1)
            {
                LanguageText.Sort(LanguageRowStruct.CompareSort);
            }
        }



        /// <summary>
        /// 行を追加する
        /// </summary>
        /// <param name="st"></param>
        /// <returns></returns>
        private bool Append(LanguageRowStruct st)
        {
            // Clone, Read and both public Append overloads insert through here. LoadingElement and
            // the InitFromForm overloads add to the list directly and bypass this check.
            if (st.key.Length > 0)
            {
                LanguageText.Add(st);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 行を追加する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defa"></param>
        /// <returns></returns>
        public bool Append(string key, string defa)
        {
            // Accepts keys of 1 to 259 characters and defaults of up to 259; for example, a
            // 260-character default returns false and adds nothing. Duplicate keys are accepted,
            // although both string indexers only reach the first row with a given key.
            if (key.Length > 0 && key.Length < BUFFER_SIZE && defa.Length < BUFFER_SIZE)
            {
                return Append(new LanguageRowStruct(key, defa));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 行を追加する
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defa"></param>
        /// <returns></returns>
        public bool Append(string key, string defa, string alternate)
        {
            // The alternate is stored but alternateFlag is not set. The string indexer therefore
            // keeps returning defaults until AlternateLanguageSet, Clone or Read raises the flag.
            if (key.Length > 0 && key.Length < BUFFER_SIZE && defa.Length < BUFFER_SIZE && alternate.Length < BUFFER_SIZE)
            {
                return Append(new LanguageRowStruct(key, defa, alternate));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 全てのalternateを消す
        /// </summary>
        public void AlternateClear()
        {
            // LanguageRowStruct is a struct, so LanguageText[i] yields a copy. The changed copy is
            // written back by removing it and inserting it again at index i, which keeps the list
            // order, and every row edit in this class follows the same pattern.
            for (int i = 0; i < LanguageText.Count; i++)
            {
                LanguageRowStruct a;
                a = LanguageText[i];
                LanguageText.Remove(a);
                a.alternate = "";
                LanguageText.Insert(i, a);
            }

            // After this, the string indexer returns defaults even for rows that the indexers
            // later give an alternate, because they do not raise the flag.
            alternateFlag = false;
        }

        /// <summary>
        /// ファイルからalternateのelementをかぶせ付ける
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int AlternateLanguageSet(string section, string filename)
        {
            int num = 0;

            // Every file method uppercases the section. Sections written by DefaultFileSet and
            // AlternateFileSet and read back here therefore match whatever case the caller passes.
            section = section.ToUpper();

            IniFileName IniFile = new IniFileName(filename);

            // Every row is visited and counted, so num ends equal to the row count.
            for (int i = 0; i < LanguageText.Count; i++)
            {
                LanguageRowStruct r;
                string s;


                r = LanguageText[i];
                // A key missing from the file yields an empty string, which replaces any earlier
                // alternate for that row, so the row shows its default text.
                s = IniFile.ReadString(section, r.key, "");

                LanguageText.Remove(r);
                r.Value = s;
                LanguageText.Insert(i, r);

                num++;
            }

            // The flag is therefore true for any non-empty list, even when the file held none of
            // the keys, and false for an empty list.
            if (num > 0)
            {
                alternateFlag = true;
            }
            else
            {
                alternateFlag = false;
            }

            return num;
        }

        /// <summary>
        /// こちらの情報でファイルを更新する
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int DefaultFileSet(string section, string filename)
        {
            // Returns the number of rows written.
            int num = 0;
            IniFileName IniFile = new IniFileName(filename);

            section = section.ToUpper();

            foreach (LanguageRowStruct a in LanguageText)
            {
                IniFile.Write(section, a.key, a.defa);
                num++;
            }

            IniFile.Update();

            return num;
        }


        /// <summary>
        /// alternateで、ファイルを更新する
        /// </summary>
        /// <param name="section"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int AlternateFileSet(string section, string filename)
        {
            // As in DefaultFileSet, returns the number of rows written.
            int num = 0;
            IniFileName IniFile = new IniFileName(filename);

            section = section.ToUpper();

            foreach (LanguageRowStruct a in LanguageText)
            {
                // Writes the stored alternate field, not Value, so a row without an alternate
                // writes an empty string rather than its default.
                IniFile.Write(section, a.key, a.alternate);
                num++;
            }

            IniFile.Update();

            return num;
        }



        /// <summary>
        /// パターンにマッチする文字列を抜き取ってファイルに落とす
        /// control.Findで検索するパターンを設定します。文字列の後ろに連番が付いているものを
        /// 探します。
        /// "label"で探すと"label1"から順に見つかったものを文字列で落とし込みます
        /// </summary>
        /// <param name="f"></param>
        /// <param name="IniFile"></param>
        /// <param name="section"></param>
        /// <param name="pattern"></param>
        private void SavingElement(Form f, ref IniFileName IniFile, string section, string pattern)
        {
            // Probes pattern1, pattern2 and so on, and stops at the first number with no control,
            // so a gap ends the scan. For example, with label1, label2 and label4 on the form,
            // label4 is not saved.
            int num = 1;
            string s;
            Control[] c;

            while (true)
            {
                s = pattern + num.ToString();
                // Controls.Find with true also searches nested containers such as group boxes and
                // tab pages; only the first match's text is used.
                c = f.Controls.Find(s, true);

                if (c == null || c.Length == 0)
                {
                    break;
                }
                else
                {
                    IniFile.Write(section, s, c[0].Text);
                }
                num++;
            }
        }


        /// <summary>
        /// パターンにマッチする文字列を抜き取って、即ち、連番のついた文字列を抜き取って、
        /// 登録する
        /// </summary>
        /// <param name="f"></param>
        /// <param name="pattern"></param>
        private void LoadingElement(ref Form f, string pattern)
        {
            // Uses the same numbering scan as SavingElement, but finds the end through the
            // exception that c[0] throws on an empty result array. Rows are added directly, so the
            // public Append length checks are skipped and the row constructor's 259-character
            // truncation applies instead.
            int num = 1;
            string s, sVal;
            Control[] c;


            while (true)
            {
                s = pattern + num.ToString();
                c = f.Controls.Find(s, true);
                try
                {
                    sVal = c[0].Text;
                }
                catch (Exception)
                {
                    break;
                }

                // The key is the constructed name (pattern plus number), which is the same string
                // ChangingElement builds and looks up later.
                LanguageText.Add(new LanguageRowStruct(s, sVal));
                num++;
            }
        }


        /// <summary>
        /// パターンにマッチするコントロールに登録されている文字列を設定する
        /// </summary>
        /// <param name="f"></param>
        /// <param name="pattern"></param>
        private void ChangingElement(ref Form f, string pattern)
        {
            int num = 1;
            Control[] c;
            string s;


            while (true)
            {
                s = pattern + num.ToString();
                c = f.Controls.Find(s, true);
                try
                {
                    // If the control exists but no row has its key, the indexer returns "no
                    // element" and that text is shown. The loop ends only when a numbered control
                    // is missing.
                    c[0].Text = this[s];
                }
                catch (Exception)
                {
                    break;
                }
                num++;
            }
        }

        /// <summary>
        /// ファイルからalternateを取り込んで、LanguageTextのデータを上書きする
        /// </summary>
        /// <param name="f"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int LanguageSet(Form f, string filename)
        {
            // An unnamed form loads nothing, returns 0 and leaves the rows and alternateFlag
            // unchanged.
            string s = f.Name;

            if (s.Length > 0)
            {
                return AlternateLanguageSet(s.ToUpper(), filename);
            }

            return 0;
        }

        /// <summary>
        /// LanguageTextのデータをdefaultに従ってファイルに落とす
        /// </summary>
        /// <param name="f"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int LanguageDefaultFileSet(Form f, string filename)
        {
            // As with LanguageSet, an empty form name writes nothing and returns 0, and
            // LanguageAlternateFileSet behaves the same way.
            string s = f.Name;

            if (s.Length > 0)
            {
                return DefaultFileSet(s.ToUpper(), filename);
            }

            return 0;
        }

        /// <summary>
        /// LanguageTextのデータをalternateに従ってファイルに落とす
        /// </summary>
        /// <param name="f"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public int LanguageAlternateFileSet(Form f, string filename)
        {
            string s = f.Name;

            if (s.Length > 0)
            {
                return AlternateFileSet(s.ToUpper(), filename);
            }

            return 0;
        }



        /// <summary>
        /// fromにあるラベル、グループ、ボタンの文言を読込む
        /// </summary>
        /// <param name="f"></param>
        public void InitFromForm(Form f)
        {
            // The six prefixes must match those in ChangingForm(Form), which rebuilds the same
            // keys from them. Rows are appended, so a second call adds duplicate keys that the
            // indexer never reaches.
            LoadingElement(ref f, "label");
            LoadingElement(ref f, "checkBox");
            LoadingElement(ref f, "radioButton");
            LoadingElement(ref f, "groupBox");
            LoadingElement(ref f, "tabpage");
            LoadingElement(ref f, "button");
        }

        /// <summary>
        /// 指定したControlに名前をつけてinitする
        /// </summary>
        /// <param name="f"></param>
        /// <param name="c"></param>
        public void InitFromForm(Form f, ref Control[] c)
        {
            // The key is the name of the array's first control, the key ChangingForm(f, ref c)
            // looks up.
            LanguageText.Add(new LanguageRowStruct(c[0].Name, c[0].Text));
        }

        /// <summary>
        /// formから読込んで登録する
        /// </summary>
        /// <param name="f"></param>
        /// <param name="c"></param>
        public void InitFromForm(Form f, ref Form c)
        {
            // Keyed by the form's Name, as ChangingForm(f, ref c) looks it up. An empty name is
            // stored too, since this path skips Append.
            LanguageText.Add(new LanguageRowStruct(c.Name, c.Text));
        }



        /// <summary>
        /// alternateで認められたfromの文字列に置き換える
        /// </summary>
        /// <param name="f"></param>
        public void ChangingForm(Form f)
        {
            ChangingElement(ref f, "label");
            ChangingElement(ref f, "checkBox");
            ChangingElement(ref f, "radioButton");
            ChangingElement(ref f, "groupBox");
            ChangingElement(ref f, "tabpage");
            ChangingElement(ref f, "button");
        }

        /// <summary>
        /// alternateで認められた文字列に置き換える
        /// </summary>
        /// <param name="f"></param>
        /// <param name="c"></param>
        public void ChangingForm(Form f, ref Control[] c)
        {
            // Looks up the row under the first control's name, the same key InitFromForm(f, ref
            // c) stored.
            c[0].Text = this[c[0].Name];
        }

        /// <summary>
        /// alternateで認められた文字列に置き換える
        /// </summary>
        /// <param name="f"></param>
        /// <param name="c"></param>
        public void ChangingForm(Form f, ref Form c)
        {
            // If no row has the form's name as its key, the caption becomes "no element".
            c.Text = this[c.Name];
        }

        /// <summary>
        /// 配列でアクセスする
        /// </summary>
        public string this[int i]
        {
            get
            {
                // Out-of-range indexes return marker strings instead of throwing: -1 gives "error"
                // and Count gives "overload". Unlike the string indexer, this one returns Value
                // whatever alternateFlag holds.
                if (i < 0)
                {
                    return "error";
                }
                else if (i >= LanguageText.Count)
                {
                    return "overload";
                }
                else
                {
                    return LanguageText[i].Value;
                }
            }

            set
            {
                // Out-of-range writes are ignored. The value goes into the row's alternate, not
                // its default, and alternateFlag is left unchanged.
                if (i >= 0 && i < LanguageText.Count)
                {
                    LanguageRowStruct a;

                    a = LanguageText[i];
                    LanguageText.Remove(a);
                    a.Value = value;
                    LanguageText.Insert(i, a);
                }
            }
        }


        /// <summary>
        /// 押しのけができているか
        /// </summary>
        public bool alternate
        {
            get { return alternateFlag; }
        }

        /// <summary>
        /// 文字列でアクセスする
        /// </summary>
        /// <param name="k"></param>
        /// <returns></returns>
        public string this[string k]
        {
            get
            {
                // Joins continuation rows. For k = "msg", a row "msg" gives the first line, then
                // target becomes "msg$1", then "msg$2", and each further match adds CRLF and its
                // text. Matches are taken in list order, so a continuation row placed earlier than
                // the row it continues is skipped; when alternateFlag is false, the defaults are
                // joined.
                string text = "";
                string target = k;
                int num = 0;

                foreach (LanguageRowStruct l in LanguageText)
                {
                    if (target == l.Key)
                    {
                        if (num == 0)
                        {
                            text = (alternateFlag ? l.Value : l.defa);
                            k += "$";
                        }
                        else
                        {
                            text += "\r\n" + (alternateFlag ? l.Value : l.defa);
                        }

                        num++;
                        target = k + num.ToString();
                    }
                }

                // With no match text stays empty, so the else branch is never reached and "no
                // element" is returned.
                if (num > 0)
                {
                    return text;
                }
                else if (text.Length == 0)
                {
                    return "no element";
                }
                else
                {
                    return text;
                }
            }

            set
            {
                // Only the first row with key k is changed, and an unknown key adds nothing. The
                // text goes into alternate, and alternateFlag is not touched.
                for (int i = 0; i < LanguageText.Count; i++)
                {
                    LanguageRowStruct a;

                    if (k == LanguageText[i].Key)
                    {
                        a = LanguageText[i];
                        LanguageText.Remove(a);
                        a.Value = value;
                        LanguageText.Insert(i, a);

                        return;
                    }
                }
            }
        }


        /// <summary>
        /// 言語の入れ物
        /// </summary>
        private struct LanguageRowStruct
        {
            /// <summary>
            /// MarshalAs only affects how the struct is marshaled to unmanaged code; in managed
            /// code each string keeps its own length.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string key;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string defa;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = BUFFER_SIZE)]
            public string alternate;



            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="b"></param>
            public LanguageRowStruct(LanguageRowStruct b)
            {
                this.key = b.key;
                this.defa = b.defa;
                this.alternate = b.alternate;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="k">キー</param>
            /// <param name="d">キーに対応するデフォルトの文章</param>
            public LanguageRowStruct(string k, string d)
            {
                // Texts of 259 characters or more are cut to BUFFER_SIZE - 1 = 259. For example, a
                // 300-character key keeps its first 259, and a 258-character key is stored as it
                // is.
                if (k.Length < (BUFFER_SIZE - 1))
                {
                    this.key = k;
                }
                else
                {
                    this.key = k.Substring(0, BUFFER_SIZE - 1);
                }

                if (d.Length < (BUFFER_SIZE - 1))
                {
                    this.defa = d;
                }
                else
                {
                    this.defa = d.Substring(0, BUFFER_SIZE - 1);
                }

                // A new row starts with an empty alternate, so Value returns the default.
                this.alternate = "";
            }

            /// <summary>
            /// 構造体の初期化
            /// </summary>
            /// <param name="k">キー</param>
            /// <param name="d">キーに対応するデフォルトの文章</param>
            /// <param name="a">キーに対応するオルタネートの文章</param>
            public LanguageRowStruct(string k, string d, string a)
            {
                if (k.Length < (BUFFER_SIZE - 1))
                {
                    this.key = k;
                }
                else
                {
                    this.key = k.Substring(0, BUFFER_SIZE - 1);
                }

                if (d.Length < (BUFFER_SIZE - 1))
                {
                    this.defa = d;
                }
                else
                {
                    this.defa = d.Substring(0, BUFFER_SIZE - 1);
                }

                if (a.Length < (BUFFER_SIZE - 1))
                {
                    this.alternate = a;
                }
                else
                {
                    this.alternate = a.Substring(0, BUFFER_SIZE - 1);
                }
            }

            /// <summary>
            /// キーと文章を文字列にする
            /// </summary>
            public override string ToString()
            {
                // Shows the alternate text only when it is non-empty, as Value does.
                if (alternate != null && alternate.Length > 0)
                {
                    return key + "." + alternate;
                }
                else
                {
                    return key + "." + defa;
                }
            }

            public void Clear()
            {
                // Because the struct is a value type, this clears only the copy it is called on. A
                // row taken from the list must be stored back for the change to show.
                alternate = "";
            }

            /// <summary>
            /// 並べ替えの基準
            /// </summary>
            /// <param name="first"></param>
            /// <param name="second"></param>
            /// <returns></returns>
            public static int CompareSort(LanguageRowStruct first, LanguageRowStruct second)
            {
                try
                {
                    // String.Compare here is culture-sensitive and orders a null key before any
                    // string.
                    return String.Compare(first.key, second.key);
                }
                catch (Exception)
                {
                    return 0;
                }
            }

            /// <summary>
            /// Key
            /// </summary>
            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            /// <summary>
            /// Value
            /// </summary>
            public string Value
            {
                get
                {
                    // An empty or null alternate falls back to the default.
                    if (alternate != null && alternate.Length > 0)
                    {
                        return alternate;
                    }
                    else
                    {
                        return defa;
                    }
                }

                set
                {
                    // Only alternate is written and defa is untouched, so assigning an empty
                    // string makes the getter return the default again.
                    alternate = value;
                }
            }
        }
    }
}
