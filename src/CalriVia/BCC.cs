/*
 * Computes a longitudinal check value by XOR-ing a range of an array of primitive values into a
 * running value seeded by `first`, then stores it in `result` and returns it. Each element is
 * converted to int for the XOR, and the total is converted back to T at the end. The constructors
 * that take an array run the same computation, so `result` is already set after construction.
 */
using System;

namespace CalriVia
{
    public class BCC<T> where T : IConvertible
    {
        public T result;
        /// <summary>
        /// Bcc(BlockCheckCharacter纵向奇偶校验码)利用异或实现
        /// 注意：Bcc算法不需逆解!!
        /// </summary>
        /// <param name="buf">数组</param>
        /// <param name="first">起始值,推荐第一个值为0xff。防止数组的第一个字节为0。</param>
        /// <param name="begin">数组起始索引位置。</param>
        /// <param name="end">数组终结索引位置,包括此位置。-1全部。</param>
        /// <returns>返回一个类型T的结果</returns>
        public T Bcc(ref T[] buf, T first, int begin, int end)
        {
            int i;
                                              
            Type t = typeof(T);
            // The running value is kept as int so one XOR works for every primitive T. For
            // example, first 0xff with elements 0x01 and 0x02 gives 0xff^0x01 = 0xfe, then
            // 0xfe^0x02 = 0xfc.
            int res = (int)Convert.ChangeType(first, typeof(int));
            // A negative end means the range runs to the last element.
            if (end < 0)
                end = buf.Length - 1;
            if (begin <= 0)
                begin = 0;
            // Returns `first` unchanged and leaves `result` as it was.
            if (begin >= buf.Length)
                return first;
            // For a non-primitive T the loop is skipped, so the result is just `first` converted
            // back to T.
            if (t.IsPrimitive)
                for (i = begin; i <= end; i++)
                    res = res ^ (int)Convert.ChangeType(buf[i], typeof(int));
            result = (T)Convert.ChangeType(res, t);
            return result;
        }

        /// <summary>
        /// 纵向奇偶校验码计算(从数组第一个字节开始)
        /// </summary>
        /// <param name="buf">数组</param>
        /// <param name="size">数组大小</param>
        /// <returns>返回一个类型T的结果</returns>
        public T Bcc(ref T[] buf, int size)
        {
            // Seeds with 0xff so that a leading zero byte still changes the running value.
            T first = (T)Convert.ChangeType(0xff, typeof(T));
            // A size of 0 gives end -1, which the range overload treats as the whole array.
            return (Bcc(ref buf, first, 0, size - 1));
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public BCC()
        {
            return;
        }

        /// <summary>
        /// 构造函数初始化对象
        /// </summary>
        /// <param name="buf">数组</param>
        /// <param name="first">起始值,推荐第一个值为0xff。防止数组的第一个字节为0。</param>
        /// <param name="begin">数组起始索引位置。</param>
        /// <param name="end">数组终结索引位置,包括此位置。-1全部。</param>
        public BCC(ref T[] buf, T first, int begin, int end)
        {
            // The return value is dropped; the checksum is read from `result`.
            Bcc(ref buf, first, begin, end);
        }

        /// <summary>
        /// 构造函数初始化对象
        /// </summary>
        /// <param name="buf">数组</param>
        /// <param name="size">数组大小</param>
        public BCC(ref T[] buf, int size)
        {
            Bcc(ref buf, size);
        }
    }
}
