using System;

namespace CalriVia
{
    public class CRC16<T> where T : IConvertible
    {
        /// <summary>
        /// Modbus RTU CRC-16 (polynomial 0xA001) over buf[begin] .. buf[begin + end].
        /// The two bytes of the result are swapped, so that BufferT, which appends and reads the
        /// high byte first, carries the CRC low byte first on the wire.
        /// Example: 01 03 00 00 00 0A gives 0xC5CD.
        /// </summary>
        /// <param name="buf">数组</param>
        /// <param name="begin">数组起始索引位置。</param>
        /// <param name="end">begin 之后的最后索引,包括此位置。</param>
        /// <param name="start">起始值,Modbus 为 0xffff。</param>
        /// <returns>返回交换字节后的 CRC</returns>
        public ushort Crc16(ref T[] buf, int begin, int end, int start)
        {
            int i, j;
            int crc = start & 0xffff;

            for (i = begin; i <= begin + end && i < buf.Length; i++)
            {
                crc ^= (int)Convert.ChangeType(buf[i], typeof(int)) & 0xff;
                for (j = 0; j < 8; j++)
                {
                    if ((crc & 1) != 0)
                        crc = (crc >> 1) ^ 0xA001;
                    else
                        crc >>= 1;
                }
            }
            return (ushort)(((crc & 0xff) << 8) | (crc >> 8));
        }
    }
}
