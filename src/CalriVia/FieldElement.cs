/*
 * Describes one field as a plain settings record: a sort key, a type from typeEnum and an address,
 * all fixed by the constructor, plus public display, range and scaling fields that callers fill in
 * afterwards. The constructor gives every field a default and picks readEvent and writeEvent from
 * the type's group, so those two depend only on the type passed in. doubleType lets min, max,
 * offset and scale tell an unset value apart from one set to 0 on purpose. CompareSort orders
 * elements by key and has the Comparison<FieldElement> shape that List.Sort accepts.
 */
using System;

namespace CalriVia
{
    /// <summary>
    /// フィールドごとの情報を持つ
    /// </summary>
    public class FieldElement
    {
        /// <summary>
        /// この書式でCSVに記録する
        /// </summary>
        public enum typeEnum
        {
            /// <summary>
            /// none has no case in the constructor's switch, so an element of this type keeps
            /// readEvent and writeEvent at 0.
            /// </summary>
            none = 0,
            edit = 1,
            editf = 2,
            edith = 3,
            editd = 4,
            editl = 5,
            combo = 6,
            comboh = 7,
            combof = 8,
            combod = 9,
            combol = 10,
            coil = 11,
            bit = 12
        }

        /// <summary>
        /// doubleに設定済みかどうかの情報を持たせる
        /// </summary>
        public struct doubleType
        {
            /// <summary>
            /// Stays false until a value is assigned through v, and nothing in the struct resets
            /// it.
            /// </summary>
            private bool existFlag;
            private double val;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="d"></param>
            public doubleType(double d)
            {
                // The constructor stores d but leaves exist false, so new doubleType(0) reads as 0
                // while still reporting that no value was set.
                this.val = d;
                this.existFlag = false;
            }

            /// <summary>
            /// 値
            /// </summary>
            public double v
            {
                get { return val; }
                set
                {
                    // Any assignment marks the value as set, even 0 or a value equal to the one
                    // already held.
                    this.existFlag = true;
                    this.val = value;
                }
            }

            /// <summary>
            /// 存在するか
            /// </summary>
            public bool exist
            {
                get { return this.existFlag; }
            }

        }


        /// <summary>
        /// 鍵
        /// </summary>
        private string key;

        /// <summary>
        /// 書式
        /// </summary>
        private typeEnum type;

        /// <summary>
        /// 書式に対応する文字列
        /// </summary>
        public string description;

        /// <summary>
        /// アドレス
        /// </summary>
        private int address;

        /// <summary>
        /// 読込イベント
        /// </summary>
        public int readEvent;

        /// <summary>
        /// 書込みイベント
        /// </summary>
        public int writeEvent;

        /// <summary>
        /// 説明情報
        /// </summary>
        public int mdValue;

        /// <summary>
        /// 説明情報
        /// </summary>
        public int mdScale;

        /// <summary>
        /// 単位
        /// </summary>
        public string miano;

        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 列ラベルの名称
        /// </summary>
        public string labelMN;

        /// <summary>
        /// 列ラベルの説明
        /// </summary>
        public string labelDesc;

        /// <summary>
        /// 選択項目の名称
        /// </summary>
        public string comboData;

        /// <summary>
        /// 最少
        /// </summary>
        public doubleType min;

        /// <summary>
        /// 最大
        /// </summary>
        public doubleType max;

        /// <summary>
        /// オフセット
        /// </summary>
        public doubleType offset;

        /// <summary>
        /// スケール
        /// </summary>
        public doubleType scale;
        /// <summary>
        /// マスク
        /// </summary>
        public int mask;

        /// <summary>
        /// 縦連番
        /// </summary>
        public int row;
        /// <summary>
        /// 横連番
        /// </summary>
        public int col;

        /// <summary>
        /// スキャン周期(フィールド自身の持つRefreshサイクル)
        /// </summary>
        public int interval;

        /// <summary>
        /// Description属性の文字色
        /// </summary>
        public string descriptionColor;

        /// <summary>
        /// 入力属性の文字色
        /// </summary>
        public string editionColor;

        /// <summary>
        /// 入力属性の読込専用属性
        /// </summary>
        public bool readOnlyFlag;

        /// <summary>
        /// 入力属性の同時送出属性
        /// </summary>
        public bool immediatelyFlag;

        /// <summary>
        /// 入力属性の自動更新属性
        /// </summary>
        public bool refreshFlag;

        /// <summary>
        /// 入力属性の入力可能属性
        /// </summary>
        public bool enableChangeFlag;

        /// <summary>
        /// 文字の大きさ
        /// </summary>
        public int charSize;

        /// <summary>
        /// 書式
        /// </summary>
        public typeEnum Type
        {
            // There is only a getter: the type is fixed at construction, and the readEvent and
            // writeEvent defaults were chosen from it there.
            get { return this.type; }
        }

        /// <summary>
        /// アドレス
        /// </summary>
        public int Addr
        {
            get { return this.address; }
        }


        /// <summary>
        /// k is read only by CompareSort, while t and a are exposed read-only through Type and
        /// Addr.
        /// </summary>
        public FieldElement(string k, typeEnum t, int a)
        {
            this.key = k;
            this.type = t;
            this.row = 0;
            this.col = 0;
            this.address = a;
            this.description = "";
            this.miano = "";
            this.min = new doubleType(0);
            this.max = new doubleType(0);
            this.offset = new doubleType(0);
            this.scale = new doubleType(0);
            this.name = "";
            this.labelMN = "";
            this.labelDesc = "";
            this.comboData = "";
            this.mdValue = 0;
            this.mdScale = 1;
            // -1 has all 32 bits set in two's complement, so the default mask has every bit set.
            this.mask = -1;
            this.readOnlyFlag = false;
            this.immediatelyFlag = false;
            this.refreshFlag = false;
            this.enableChangeFlag = false;
            this.descriptionColor = "black";
            this.editionColor = "black";
            this.charSize = 12;
            this.interval = 0;

            // Sets the two event numbers by type group. For example, editf gives readEvent 4 and
            // writeEvent 16, coil gives 1 and 5, and edit gives 4 and 6.
            switch (t)
            {
                case typeEnum.edit:
                case typeEnum.edith:
                case typeEnum.combo:
                case typeEnum.comboh:
                case typeEnum.bit:
                    this.readEvent = 4;
                    this.writeEvent = 6;
                    break;
                case typeEnum.coil:
                    this.readEvent = 1;
                    this.writeEvent = 5;
                    break;
                case typeEnum.editf:
                case typeEnum.editd:
                case typeEnum.editl:
                case typeEnum.combof:
                case typeEnum.combod:
                case typeEnum.combol:
                    this.readEvent = 4;
                    this.writeEvent = 16;
                    break;
                // none, and any integer cast to typeEnum outside the listed values, leave both
                // fields at the int default of 0.
                default:
                    break;
            }
        }

        /// <summary>
        /// 並べ替えの基準
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        public static int CompareSort(FieldElement first, FieldElement second)
        {
            // String.Compare orders a null key before any string without throwing. A null element
            // throws when its key is read, and the catch then reports the pair as equal (0).
            try
            {
                return String.Compare(first.key, second.key);
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
