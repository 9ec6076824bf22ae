/*
 * Loads an INI-style text file into one char buffer, answers key lookups by section from that
 * buffer, edits rows in place, and writes the whole buffer back when Update runs with the change
 * flag set. Init expands %...% tokens in the file name and, when a %security% token appears, reads
 * the file through MemoryOper's Decrypt instead of as plain text. It then ends the buffer with a
 * line break. Lookups share one cursor: MoveToSection finds a header row, GiveSectionEnd finds the
 * start of the next header, MoveToNextRow steps over rows while skipping comment rows, and
 * MoveToIdent with ReadIdentRow splits a key row into key and value. The found section's name,
 * start and end are cached across calls, and SetRow and DeleteKey shift sectionEnd so later calls
 * for the same section still use correct offsets. The finalizer calls Update, so edits not saved
 * earlier are written when the object is collected.
 */
using System;
using System.Runtime.InteropServices;

namespace CalriVia.IniFileName
{
    public class IniFileName
    {
        /// <summary>
        /// Caps key and section names: IniFileElement marshals Key as a fixed MAX_PATH-char string,
        /// and ReadSection and ReadSections keep only names shorter than this, at most 259 chars.
        /// </summary>
        private const int MAX_PATH = 260;

        // 変数定義

        BufferT<char> buf;
        bool securityFlag;		// true:暗号化する。false:暗号化しない。
        bool changeFlag;		// true:変更されている。false:変更されていない。
        /// <summary>
        /// index is the cursor for every scan; helpers start from it and leave it moved, so each
        /// public method that scans resets it through MoveToSection, MoveToIdent or a direct
        /// assignment first.
        /// </summary>
        int index;					// バッファ位置。
        string sectionName;	// セクションの名前。
        int sectionBegin;		// セクション行の先頭位置。
        int sectionEnd;		// セクション内の最終行終わり位置に+1。
        int identBegin;			// 識別子の先頭位置。
        int identEnd;				// 識別子の終わり位置に+1。
        int valueBegin;			// 値の文字列先頭位置。
        int valueEnd;				// 値の文字列の終わり位置に+1。
        /// <summary>
        /// rowBegin and rowEnd cache the current row for MoveToNextRow and SetRow; rowEnd is the
        /// start of the next non-empty row, so the span includes the line break and any blank rows
        /// after it, and rowBegin == rowEnd means no current row, making SetRow insert instead of
        /// replace.
        /// </summary>
        int rowBegin;				// １行のテキストの先頭位置。
        int rowEnd;					// １行のテキストの終わり位置に+1。
        string name;					// ファイル名。
        string fileName;			// ファイル名。省略されていない。
        string valueString;		// 値の文字列。

        /// <summary>
        /// Holds one name returned by ReadSection or ReadSections; the MarshalAs attribute fixes
        /// its marshalled form to MAX_PATH chars.
        /// </summary>
        public struct IniFileElement
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string Key;
        }

        /// <summary>
        /// Resets every cursor position to the buffer start before a fresh scan and creates buf on
        /// first use, which is why Init calls it before buf.Clear.
        /// </summary>
        void ClearValue()
        {
            this.index = 0;
            this.sectionBegin = 0;
            this.sectionEnd = 0;
            this.identBegin = 0;
            this.identEnd = 0;
            this.rowBegin = 0;
            this.rowEnd = 0;
            this.valueBegin = 0;
            this.valueEnd = 0;
            if (this.buf == null) this.buf = new BufferT<char>();
        }

        /// <summary>
        /// Sets each element of the array to '\0'.
        /// </summary>
        void Clear(ref char[] b)
        {
            int i = 0;
            while (i < b.Length) b[i++] = '\0';
        }

        void Clear(ref byte[] b)
        {
            int i = 0;
            while (i < b.Length) b[i++] = 0;
        }

        /// <summary>
        /// Builds fileName from name and reloads buf from that file, dropping any edits not yet
        /// written; the loop expands one %...% token per pass and stops once no '%' is left.
        /// </summary>
        void Init()
        {
            int i = 0, j = 0;
            this.changeFlag = false;
            this.index = 0;
            this.sectionName = null;	// a new file: no section is cached
            this.securityFlag = false;
            // With no name given, the file is config.cfg in the executing assembly's folder.
            if (this.name == null) name = "%app%config.cfg";

            BufferT<char> bufName = new BufferT<char>(this.name);

            for (; ; )
            {
                //ファイル名に含まれているコマンド文字列を最初に見つけます。
                for (i = 0; i < bufName.Length; i++)
                {
                    if (bufName[i] == '%')
                    {
                        // j stops on the closing '%', or at the buffer length when there is none.
                        for (j = i + 1; j < bufName.Length; j++)
                        {
                            if (bufName[j] == '%') break;
                        }
                        break;
                    }
                }
                if (i == bufName.Length) break;		//最後までコマンド文字列は見つかりませんでした。

                //ファイル名にあるコマンド文字列を見つけました。内容を解析します。
                string str1 = bufName.ToString().Substring(i, Math.Min(j - i + 1, bufName.Length - i));	//コマンド文字列を抜き取る。
                // The whole %...% token, both percent signs included, is removed before any
                // replacement is inserted at i. A token with no closing '%' leaves j at the buffer
                // length, so the token and the removal run to the end of the name.
                bufName.Remove(i, j - i + 1);	//コマンド文字列全てを、ファイル名から削除する。
                // Token names match without regard to case; an unknown token such as %x% is only
                // removed, so "%x%a.cfg" becomes "a.cfg".
                switch (str1.ToLower())
                {
                    case "%app%":
                        {
                            string str2, str3;
                            str2 = System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase;
                            if (str2.ToUpper().IndexOf("FILE:///") == 0)
                            {
                                // "file:///C:/..." on Windows, "file:///home/..." elsewhere, where the path keeps its '/'.
                                str2 = str2.Remove(0, System.IO.Path.DirectorySeparatorChar == '/' ? 7 : 8);	//変な文字列が前についていたら、消しちゃいます。
                            }
                            str3 = System.IO.Path.GetDirectoryName(str2) + "\\";	//ファイル名を抜き取る。ファイルは忘れて。
                            bufName.Insert(i, str3);	//%App%コマンド文字列の位置に挿入する。
                        }
                        break;

                    case "%work%":
                        //%Work%コマンド文字列の位置にカレントディレクトリを挿入する。
                        bufName.Insert(i, System.Environment.CurrentDirectory + "\\");
                        break;

                    // Inserts nothing; it only switches reading here and writing in Update to the
                    // Decrypt and Encrypt calls of MemoryOper.
                    case "%security%":	//暗号化フラグをON にする。
                        this.securityFlag = true;
                        break;

                    case "%name%":
                        //%Name%コマンド文字列の位置に自分の名前を挿入する。
                        bufName.Insert(i, System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase));
                        break;

                    default:
                        break;
                }
            }
            // For the default name this is the assembly folder, a backslash and config.cfg.
            this.fileName = bufName.ToString();	//最終的に検索するファイル名

            //ファイル名の検索・作成が終わったので、ファイルを読む。
            if (this.securityFlag)
            {
                //暗号化されているから解除する。
                // The encrypted bytes are read into a byte buffer, so they reach Decrypt unchanged;
                // a missing or empty file gives an empty buffer.
                BufferT<byte> crmBuf = new BufferT<byte>();
                crmBuf.ReadFromFile(fileName);
                MemoryOper oper = new MemoryOper();	//暗号解読クラスを作る
                this.ClearValue();	//値をクリアする。
                this.buf.Clear();		//まず、バッファを空っぽにする
                // Decrypt is not called for an empty file, so buf stays empty.
                if (crmBuf.Length > 0) this.buf.Append(oper.Decrypt(crmBuf.ToByte()));
            }
            else
            {
                //バッファを空っぽにしてファイルを読む。
                this.ClearValue();	//値をクリアする。
                this.buf.Clear();		//まず、バッファを空っぽにする
                this.buf.ReadFromFile(fileName, StringConverter.auto);
            }
            // A last row without a line break gets one, so a section or key added after it starts
            // a row of its own.
            if (this.buf.Length > 0 && "\r\n".IndexOf(this.buf[this.buf.Length - 1]) < 0) this.buf.Append("\r\n");
            // Loading is not an edit, so the line break appended above does not by itself cause a
            // write.
            this.changeFlag = false;
        }

        //単量版コンストラクタ
        public IniFileName()
        {
            this.Init();
        }

        //二量版コンストラクタ
        public IniFileName(string s)
        {
            // name must be set before Init, which reads it to build fileName.
            this.name = s;
            this.Init();
        }

        //デストラクタ
        ~IniFileName()
        {
            // The garbage collector picks when this runs, so Update is the way to write pending
            // edits at a known point.
            this.Update();
        }

        //データに変更がないようにする
        public void ClearChangeFlag()
        {
            // Later Update calls skip writing until another edit sets the flag; buf still holds
            // the edits in memory.
            this.changeFlag = false;
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //比較と移動関数
        ////////////////////////////////////////////////////////////////////////////////////////////

        //指定個所からキーで示された文字列が完全に一致していればtrue,そうでなければfalse
        bool Compare(int begin, ref string key)
        {
            // Returns false rather than reading past the buffer when key would run beyond its end,
            // and treats a negative begin as 0. Matching is char by char and case-sensitive, so
            // "[a]" does not match "[A]".
            int i;
            if (begin < 0) begin = 0;
            if (begin > this.buf.Length - key.Length) return false;
            for (i = 0; i < key.Length; i++)
            {
                if (this.buf[begin + i] != key[i]) return false;
            }
            return true;
        }

        //終端位置なら true
        bool eof()
        {
            return this.index >= this.buf.Length;
        }

        //セクションの終わりに達したならtrue
        bool eofSection()
        {
            return this.index >= this.sectionEnd;
        }

        //１行の終端記号ならば true
        bool terminator()
        {
            // MoveToLn and MoveToEndTerminator test eof before calling this, since it reads buf at
            // index.
            return this.buf[this.index] == '\r' || this.buf[this.index] == '\n';
        }

        //行の終わりのEOLの手前へ移動する
        void MoveToLn()
        {
            while (!this.eof() && !this.terminator()) this.index++;
        }

        //現在位置からEOL以降のコントロールコードなどのスキップ
        void MoveToEndTerminator()
        {
            while (!this.eof() && this.terminator()) this.index++;
        }

        //次の有効な行に移動する
        void MoveToNextRow()
        {
            // A rowBegin below 0 or past index means the cache no longer describes the cursor, so
            // it is reset to an empty row at index; callers set rowBegin to -1 to force this.
            if (this.rowBegin < 0 || this.rowBegin > this.index)
            {
                this.rowBegin = this.index;
                this.rowEnd = this.index;
            }
            // Each pass steps to the next row and measures it, repeating while that row starts
            // with ';'; on return index equals rowBegin on a non-comment row.
            do
            {
                //行開始位置はコメント行であり、先頭まで戻すと次の行頭になる。
                if (this.rowEnd > this.rowBegin)
                {
                    // With a valid cache, rowEnd already is the start of the next row, so no scan
                    // is needed.
                    this.index = this.rowEnd;
                    this.rowBegin = this.index;
                }
                //戻れないなら通常の前方行検索をやる。
                else
                {
                    // Without a cached row, the rest of the current row, its line breaks and any
                    // blank rows are skipped.
                    this.MoveToLn();	//行末の1byte 前へ
                    this.MoveToEndTerminator();	//EOL以後のコントロールコードなどのスキップ
                    this.rowBegin = this.index;
                    this.rowEnd = this.index;
                }
                if (this.eof())
                {
                    this.rowEnd = this.index; //終端なら行末をEOF位置にする。
                    return;
                }

                //行末の検索。
                while (!this.eof() && !this.terminator()) this.index++;
                // Blank rows are folded into this row. Example: in "[A]\r\nx=1\r\n" from index 0
                // with rowBegin -1, the result is index = rowBegin = 5 on x and rowEnd = 10.
                this.MoveToEndTerminator();	//EOL以後のコントロールコードなどのスキップ
                this.rowEnd = this.index;

                this.index = this.rowBegin;

            } while (this.buf[this.index] == ';');
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //変更関数
        ////////////////////////////////////////////////////////////////////////////////////////////

        //現在の行を上書きする
        void SetRow(string s)
        {
            // tmp stays 0 when there is no current row, so the new row is only inserted and
            // sectionEnd grows by its length plus 2.
            int tmp = 0;
            //現在の行を消す
            if (this.rowBegin != this.rowEnd)
            {
                tmp = this.rowEnd - this.rowBegin;
                this.buf.Remove(this.rowBegin,tmp);
            }
            //新しい行を作る
            this.buf.Insert(this.rowBegin, s + "\r\n");
            this.rowEnd = this.rowBegin + s.Length + 2;

            // Keeps the cached section end valid: replacing the 5-char span "x=1\r\n" with "x=10"
            // adds -5 + 6, moving sectionEnd 1 later.
            this.sectionEnd = this.sectionEnd - tmp + s.Length + 2;
            this.changeFlag = true;
        }

        //新しいセクションを作る
        void SetSection(string s)
        {
            // After a failed MoveToSection the row start is the buffer end, so the header is
            // appended; sectionBegin and sectionEnd start there and SetRow then moves sectionEnd
            // past the header.
            this.sectionEnd = this.sectionBegin = this.rowEnd = this.rowBegin;
            this.SetRow("[" + s + "]");
            this.sectionName = s;
            // The empty row just after the header makes the next SetRow insert the first key
            // directly below it.
            this.rowBegin = this.rowEnd;
        }

        //セクションの終端位置を調べる
        int GiveSectionEnd()
        {
            // index is restored afterwards, but rowBegin and rowEnd are left on the last row
            // scanned.
            int posSave = this.index;
            this.index = this.sectionBegin;
            this.rowBegin = -1;
            this.MoveToNextRow();
            while (!this.eof() && this.buf[this.index] != '[') this.MoveToNextRow();
            this.sectionEnd = this.index;
            this.index = posSave;
            return this.sectionEnd;
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //指定位置移動関数
        ////////////////////////////////////////////////////////////////////////////////////////////

        //与えられたセクション名の位置にindexを移動する。見つからなければnameに新たなセクション名を
        //セットして、falseを返す。
        //見つかった時はindexをセクション名の行頭に合わせてtrueを返す
        bool MoveToSection(string Section)
        {
            // sectionName is set before the search so the cache names this section when found; a
            // miss resets it to "".
            this.sectionName = Section;
            Section = "[" + Section + "]";
            this.ClearValue();
            while (!this.eof())
            {
                // Only a '[' in the first column of a row is taken as a header here.
                if (this.buf[this.index] != '[')
                {
                    this.MoveToNextRow();
                    continue;	// 行頭が'['でない
                }
                //行頭は[だったので比較する
                if (this.Compare(this.index, ref Section))
                {
                    this.sectionBegin = this.index;
                    this.GiveSectionEnd();
                    return true;
                }
                this.MoveToNextRow();
            }
            this.sectionName = "";
            return false;
        }

        //空白をスキップするだけの関数
        void MoveSpace()
        {
            while (this.buf[this.index] == ' ') this.index++;
        }

        //現在行を識別子として空白を飛ばし'='を認識させた後、値の文字列へ移動する
        void ReadIdentRow(int identLen)
        {
            // Only spaces are skipped around '='; a key row with no '=' after the key yields an
            // empty value.
            this.identEnd = this.identBegin + identLen;
            this.index = this.identEnd;
            this.MoveSpace();
            this.valueBegin = this.index;
            this.valueEnd = this.index;
            //条件分岐式を使用する
            if (this.buf[index] == '=')
            {
                this.index++;
                this.MoveSpace();
                this.valueBegin = this.index;
                this.valueEnd = this.index;
                //値が無ければ空の文字列にする。
                if (this.terminator())
                {
                    this.valueString = "";
                    return;
                }
                //EOFか、EOLだったら値のEnd位置は現在位置。
                while (!this.eofSection() && !this.terminator()) this.index++;
                // valueEnd is the offset of the value's last char, so its length is valueEnd -
                // valueBegin + 1. Example: "x = 12\r\n" at 0 gives valueBegin 4, valueEnd 5 and
                // "12"; trailing spaces stay until ReadString trims them.
                this.valueEnd = this.index - 1;
                this.valueString = this.buf.SubString(this.valueBegin, this.valueEnd - this.valueBegin + 1);
            }
            else
            {
                this.valueString = "";
            }
        }

        /// <summary>
        /// Searches only rows from sectionBegin to sectionEnd, so the section must first be found
        /// by MoveToSection or taken from the cache; on a hit the row cache points at the key row
        /// for SetRow or DeleteKey.
        /// </summary>
        bool MoveToIdent(string Ident)
        {
            //セクションをサーチしてindexをその先頭(セクションの名称行の先頭)に合わせる。
            this.index = this.sectionBegin;
            this.rowBegin = -1;
            this.MoveToNextRow();
            this.MoveSpace();
            this.identBegin = this.identEnd = this.index;
            while (!this.eofSection())
            {
                // The key must be followed by '=', a space or the end of the row, so the key "a"
                // does not match a row starting "ab=". Ident must not be empty.
                if (Ident[0] == this.buf[this.index] && this.Compare(this.index, ref Ident)
                    && "= \r\n\0".IndexOf(this.buf[this.index + Ident.Length]) >= 0)
                {
                    //字句を発見できたのでtrueを帰す
                    //indexはキーの先頭になっている
                    this.identBegin = this.index;
                    this.ReadIdentRow(Ident.Length);
                    return true;
                }
                this.MoveToNextRow();	//次の行へ行く
                this.MoveSpace();	//空白をスキップする
                this.identBegin = this.identEnd = this.index;
            }
            this.valueString = "";
            // On a miss, the empty row at the section end becomes the place where Write inserts a
            // new key.
            this.rowBegin = this.rowEnd = this.index;
            return false;
        }

        //フラグが立っていたら、ファイルに更新を行う。
        public void Update()
        {
            //ファイルに更新が無かったら帰します。
            if (!this.changeFlag) return;

            //暗号化する場合としない場合で処理が異なります。
            if (this.securityFlag)
            {
                // The whole buffer goes to Encrypt as one string, and the bytes built from its
                // result replace the file.
                BufferT<byte> crmBuf;
                MemoryOper oper = new MemoryOper();
                crmBuf = new BufferT<byte>(oper.Encrypt(this.buf.ToString()));
                crmBuf.WriteToFile(this.fileName);
            }
            else
            {
                this.buf.WriteToFile(this.fileName);
            }
            // If a write throws, this line is not reached and the edits stay pending.
            this.changeFlag = false;
        }

        //与えられたセクションと識別子のキーを探し、完全に一致していたら消去してtrueを帰す
        public bool DeleteKey(string Section, string Ident)
        {
            // A missing section or key leaves the buffer unchanged and returns false.
            if (this.MoveToSection(Section) && this.MoveToIdent(Ident))
            {
                // rowBegin..rowEnd includes the line break, so the whole line goes, and the
                // section ends that much earlier.
                this.buf.Remove(this.rowBegin, this.rowEnd - this.rowBegin);
                this.sectionEnd -= this.rowEnd - this.rowBegin;
                this.changeFlag = true;
                return true;
            }
            return false;
        }

        //セクションといっても「キーで示された行に続く行すべて」の事だけど
        //与えられたセクションを消去してtrueを帰す
        public bool EraseSection(string Section)
        {
            if (this.MoveToSection(Section))
            {
                // Removes the header and every row up to the next header; the section is no longer
                // cached.
                this.buf.Remove(this.sectionBegin, this.sectionEnd - this.sectionBegin);
                this.sectionName = null;
                this.changeFlag = true;
                return true;
            }
            return false;
        }

        //与えられたセクション中にある識別子名をすべて探し出し、リストを作ります。
        // 成功した場合は返される配列に値が代入され、返り値として項目数を返します
        // 失敗した場合は、空の配列と、返り値として0を返します。
        public int ReadSection(string Section, out IniFileElement[] list)
        {
            // A missing section yields 0 and an empty array; comment rows and rows outside the
            // section never become entries.
            System.Collections.Generic.List<IniFileElement> pList = new System.Collections.Generic.List<IniFileElement>();
            string str;
            IniFileElement pList_tmp;
            pList_tmp = new IniFileElement();
            bool flag_fail;
            int item_num = 0;

            flag_fail = false;
            if (this.MoveToSection(Section))
            {
                while (!this.eofSection())
                {
                    // The first call steps over the header row, since GiveSectionEnd left rowBegin
                    // past index; later calls reuse the row cache to jump past the row GetSymbol
                    // just read.
                    this.MoveToNextRow();
                    //次のセクションの行頭なら終わり
                    if (this.eofSection()) break;
                    this.MoveSpace();	//空白をスキップする
                    //コメント行は飛ばす
                    if (this.buf[this.index] == ';') continue;

                    str = this.buf.GetSymbol
                        (ref this.index, true, '=', '\r', '\n');
                    // A key is kept only when it has 1 to MAX_PATH - 1 chars.
                    if (str.Length < MAX_PATH && str.Length > 0)
                    {
                        pList_tmp.Key = str;
                    }
                    else
                    {
                        flag_fail = true;
                    }

                    if (!flag_fail)
                    {
                        // IniFileElement is a struct, so Add stores a copy and reusing pList_tmp
                        // does not alter earlier entries.
                        pList.Add(pList_tmp);
                        item_num++;
                    }
                }
            }
            list = new IniFileElement[item_num];
            pList.CopyTo(list);
            return item_num;
        }

        //ファイル中に位置するセクション名をすべて探し出し、リストを作ります。
        // 成功した場合は返される配列に値が代入され、返り値として項目数を返します
        // 失敗した場合は、空の配列と、返り値として0を返します。
        public int ReadSections(out IniFileName.IniFileElement[] list)
        {

            IniFileElement pList_tmp;       //一時保存用バッファ
            pList_tmp = new IniFileElement();
            System.Collections.Generic.List<IniFileElement> pList =
                new System.Collections.Generic.List<IniFileElement>();
            string str;
            int item_num = 0;

            // Scans the whole buffer from the start; the cached sectionName, sectionBegin and
            // sectionEnd are not touched.
            this.index = 0;

            while (!this.eof())
            {
                // Unlike MoveToSection, this also lists a header indented by spaces.
                this.MoveSpace();	//空白をスキップする
                //セクション行じゃないから飛ばす
                if (this.buf[this.index] != '[')
                {
                    this.MoveToNextRow();
                    continue;
                }

                //セクション行の中身を切り出す
                int i;
                i = this.index + 1;
                while (!eof())
                {
                    if (this.buf[this.index] == ']' || this.buf[this.index] == '\r') break;
                    this.index++;
                }
                // A header with no ']' before the line break is skipped. Example: "[Main]\r\n" at
                // 0 gives i = 1, stops at 5 and yields "Main".
                if (this.buf[this.index] == ']')
                {
                    str = this.buf.SubString(i, this.index - i);
                    if (str.Length < MAX_PATH)
                    {
                        pList_tmp.Key = str;
                        pList.Add(pList_tmp);
                        item_num++;
                    }
                }

                this.MoveToNextRow();
            }
            list = new IniFileElement[item_num];
            pList.CopyTo(list);
            return item_num;
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //行内容の読み込み関数
        ////////////////////////////////////////////////////////////////////////////////////////////

        //文字列の先頭と終わりの空白をなくす
        void NoSpace(ref string s)
        {
            // Trims ' ' only, not tabs; "  ab " gives a = 2, b = 3 and "ab". A new string is made
            // only when something was trimmed.
            int a = 0, b = s.Length - 1;
            if (b > 1)
            {
                //文字列の最初の空白をとばす
                while (a < b && s[a] == ' ') a++;
                //文字列の最後の空白をとばす
                while (b > a && s[b] == ' ') b--;
            }
            //本当に何らかの変化があるなら新規に作り直す。
            if (a != 0 || b != s.Length - 1) s = s.Substring(a, b - a + 1);
        }

        //指定されたセクションの識別子を読み込み、文字列として返す
        // ReadSection で返した配列を使い
        // ReadString(IniFileElement[j].Key, のように大抵はつかう)
        public string ReadString(string Section, string Ident, string Default)
        {
            // A Section that differs from the cached sectionName triggers a full lookup. The value
            // is trimmed on both paths.
            if (this.sectionName != Section)
            {
                if (this.MoveToSection(Section) && this.MoveToIdent(Ident))
                {
                    // Trimming writes back into valueString, which ReadInteger and ReadDouble then
                    // convert.
                    this.NoSpace(ref this.valueString);
                    return this.valueString;
                }
                //指定したセクション・キーが無ければデフォルトの値を返す
                return Default;
            }
            if (this.sectionEnd < 0)
            {
                this.sectionEnd = this.GiveSectionEnd();
            }
            // With the section cached, only its rows are searched and the header lookup from the
            // buffer start is skipped.
            if (this.MoveToIdent(Ident))
            {
                this.NoSpace(ref this.valueString);
                return this.valueString;
            }
            return Default;
        }

        public string ReadString(string Section, string Ident)
        {
            return this.ReadString(Section, Ident, "");
        }

        //指定された識別子の値を読み込みbool値として返す
        public bool ReadBoolean(string Section, string Ident, bool Default)
        {
            // A missing key returns Default's spelling, which the test below maps back to Default.
            // Only a first char of 't', 'T' or '1' counts as true, so "yes" gives false and "True"
            // gives true.
            string s = this.ReadString(Section, Ident, Default ? "true" : "false");
            if (s.Length > 0)
            {
                if (s[0] == 't') return true;
                if (s[0] == '1') return true;
                if (s[0] == 'T') return true;
                return false;
            }
            //指定したセクション・キーが無ければデフォルトの値を返す
            return Default;
        }

        //指定された識別子の値を読み込み整数値として返す
        public int ReadInteger(string Section, string Ident, int Default)
        {
            // The "" default sends a missing or empty value to Default; a present value is
            // converted from valueString, which ReadString left trimmed and equal to s, by
            // BufferT<char>.ToInteger.
            string s = this.ReadString(Section, Ident, "");
            if (s.Length > 0)
            {
                return BufferT<char>.ToInteger(this.valueString);
            }
            //指定したセクション・キーが無ければデフォルトの値を返す
            return Default;
        }

        public int ReadInteger(string Section, string Ident)
        {
            return this.ReadInteger(Section, Ident, 0);
        }

        //指定された識別子の値を読み込んで実数値として返す
        public double ReadDouble(string Section, string Ident, double Default)
        {
            string s = this.ReadString(Section, Ident, "");
            if (s.Length > 0)
            {
                return BufferT<char>.ToDouble(this.valueString);
            }
            //指定したセクション・キーが無ければデフォルトの値を返す
            return Default;
        }

        public double ReadDouble(string Section, string Ident)
        {
            return this.ReadDouble(Section, Ident, 0.0);
        }


        ////////////////////////////////////////////////////////////////////////////////////////////
        //キー書き込み関数
        ////////////////////////////////////////////////////////////////////////////////////////////


        //与えられたセクションの識別子を読み込んだ値、または有効な値を書き込む
        public bool Write(string Section, string Ident, string Value)
        {
            //与えられたセクションを探し出す
            if (this.sectionName != Section)
            {
                if (this.MoveToSection(Section))
                {
                    // MoveToIdent leaves the row cache on the key row, or on an empty row at the
                    // section end when the key is missing, and SetRow replaces or inserts there.
                    this.MoveToIdent(Ident);
                    // The comparison uses the stored value before trimming; when it equals Value
                    // nothing is written and the change flag is left as it was.
                    if (this.valueString != Value)
                    {
                        //同じセクションだったが別の変数の値だったので
                        this.SetRow(Ident + "=" + Value);
                    }
                    return true;
                }
                //ファイル中に一致するセクションが１つも無かったので
                this.SetSection(Section);
                this.SetRow(Ident + "=" + Value);
                return true;
            }
            if (this.sectionEnd < 0)
            {
                this.sectionEnd = this.GiveSectionEnd();
            }
            // With the section cached, the row is written every time, even when its value is
            // unchanged.
            this.MoveToIdent(Ident);
            this.SetRow(Ident + "=" + Value);
            // Every path returns true; a failed lookup leads to an insert, not to false.
            return true;
        }

        //指定されたセクションの識別子を読み込んだ値、または有効な値を書き込む
        public bool Write(string Section, string Ident, int Value)
        {
            return this.Write(Section, Ident, Value.ToString());
        }
        //指定されたセクションの識別子を読み込んだ値、または有効な値を書き込む
        public bool Write(string Section, string Ident, bool Value)
        {
            // Stored as "true" or "false", which ReadBoolean reads back by first char.
            return this.Write(Section, Ident, Value ? "true" : "false");
        }

        //ファイル名の設定・取得を行う
        public string nameFile
        {
            get
            {
                return name;
            }
            set
            {
                // Reloads the file through Init, which drops edits not yet written by Update.
                name = value;
                this.Init();
            }
        }
    };
}
