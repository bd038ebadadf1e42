/*
 * Converts an S-record text file into a flat binary image for one of two flash address windows.
 * Only S3 records lying wholly inside the window are copied into a zero-filled buffer. The image
 * is cut at the highest address written, rounded up to a whole kilobyte, and written to the temp
 * folder under the input name with .mot replaced by .bin. The output path is added to Gloval's
 * DelFileList for deletion on Dispose; the method returns that path, or null when the input file
 * does not exist.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics.CodeAnalysis;

namespace VeldaLix.Models
{
    public static class Mot2Bin
    {
        /// <summary>
        /// mot=>bin変換
        /// 成功:出力ファイルのパスを返す。
        /// 失敗:nullを返す。
        /// </summary>
        /// <param name="in_file_name"></param>
        /// <param name="IsChger"></param>
        /// <returns></returns>
        static public String Conv(String in_file_name, bool IsChger)
        {
            uint flashOffset, flashEnd;
            // The flag picks the window: 0xFFF40000 up to 0xFFFA0000 (0x60000 bytes) or 0xFFF00000
            // up to 0xFFF68000 (0x68000 bytes). The buffer covers the whole window, and bytes are
            // stored at their offset from its start.
            if (IsChger)
            {
                flashOffset = 0xFFF40000;
                flashEnd = 0xFFFA0000;
            }
            else
            {
                flashOffset = 0xFFF00000;
                flashEnd = 0xFFF68000;
            }
            String ret = null;
            UInt32 size = flashEnd - flashOffset;
            byte[] b = new byte[size];
            //file check 
            if (!File.Exists(in_file_name))
            {
                Log.GetInstance().Out(String.Format("MotConvErr [{0}]がありません", in_file_name), Log.Level.Debug);
                return null;
            }

            StreamReader _sr = new StreamReader(in_file_name, Encoding.Default);

            String outFileName = Path.GetFileName(in_file_name);
            outFileName = outFileName.Replace(".mot", ".bin");
            ret = Path.GetTempPath() + outFileName;
            // Registered before the file is written, so Gloval.Dispose deletes it later.
            // Converting the same file name twice reuses one path.
            Gloval.GetInstance().DelFileList.Add(ret);
            uint maxAdr = flashOffset;
            for (uint i = 0; i < size; i++)
            {
                b[i] = 0;
            }

            using (_sr)
            while (_sr.Peek() >= 0)
            {
                String readLine;
                // Blank lines and lines not starting with S are skipped. Only S3 records are
                // copied; S1 and S2 records are logged, and other record types are ignored.
                if (String.IsNullOrEmpty(readLine = _sr.ReadLine())) { continue; }
                if (readLine[0] != 'S') { continue; }
                switch (readLine[1])
                {
                    case '1'://S1
                    case '2'://S2
                        Log.GetInstance().Out(String.Format("S3以外未実装 [{0}]", readLine), Log.Level.Debug);
                        break;
                    case '3'://S3
                        // An S3 record is S3, a 2-hex-digit count, an 8-hex-digit address, the
                        // data and a 1-byte checksum. The count covers address, data and checksum,
                        // so 5 is subtracted. For example, count 0x15 at 0xFFF40010 with IsChger
                        // set gives 16 data bytes, read from text index 12 into buffer offsets
                        // 0x10 to 0x1F.
                        UInt32 byteSize = Convert.ToUInt32(readLine.Substring(2, 2), 16);
                        UInt32 adr = Convert.ToUInt32(readLine.Substring(4, 8), 16);
                        if (byteSize == 0) { break; }
                        byteSize = byteSize - 5;//チェックサム(1Byte)＆アドレス(4Byte)
                        // Records that start before the window or end past its end are dropped
                        // whole, so no byte is written outside the buffer.
                        if (adr < flashOffset) { break; }
                        if (flashEnd < (adr + byteSize)) { break; }
                        if (flashEnd <= adr) { break; }
                        // maxAdr tracks the highest end address seen, which decides how much of
                        // the buffer is kept.
                        if (maxAdr <= (adr + byteSize))
                        {
                            maxAdr = (adr + byteSize);
                        }
                        String val;
                        for (uint j = 0; j < byteSize * 2; j+=2)
                        {
                            val = readLine.Substring(12 + (int)j, 2);
                            b[(adr - flashOffset) + (j / 2)] = (byte)Convert.ToUInt32(val, 16);
                        }
                        break;
                }
            }

            // With no S3 record inside the window, maxAdr stays at the window start and an empty
            // file is written. Both window sizes are multiples of 1024, so the rounded size never
            // exceeds the buffer.
            uint trueSize = maxAdr- flashOffset;
            // Rounds up to whole KB; an exact multiple stays as it is, e.g. 0x401 becomes 0x800,
            // and the bytes never written stay 0.
            trueSize = trueSize + ((1024 - (trueSize % 1024)) % 1024);//1K単位に
            byte[] result = new byte[trueSize];
            for (uint j = 0; j < trueSize; j++)
            {
                result[j] = b[j];
            }
            Log.GetInstance().Out(String.Format("バッファ正規化[{0}]→[{1}]byte", size, trueSize), Log.Level.Debug);
            // FileMode.Create replaces any existing file at that path.
            FileStream newDst = new FileStream(ret, FileMode.Create, FileAccess.Write);
            newDst.Write(result, 0, result.Length);
            newDst.Close();
            Log.GetInstance().Out(String.Format("BinFile OK[{0}]", ret), Log.Level.Debug);
            return ret;
        }
    }
}
