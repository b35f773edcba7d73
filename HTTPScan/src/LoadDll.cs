/*
 * Declares the entry points of five native libraries as static extern methods so that managed code
 * can call them directly: NewFormat_scan.dll, RegDll.dll, ScanDll.dll, MOmrComU.dll and
 * OMRReg.dll. It also adds one shared byte buffer and two fill helpers. Each library is loaded by
 * the runtime only on the first call into it, so a missing DLL surfaces as a DllNotFoundException
 * at that call. Strings are marshaled per declaration: ANSI for NewFormat_scan.dll and
 * ScanDll.dll, wide strings for RegDll.dll and OMRReg.dll, and a BSTR for OmrS. Output arrays and
 * StringBuilders are filled by the native side, so callers must size them before the call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace HTTPScan
{
    class LoadDll
    {
        /// <summary>
        /// One array is shared by every caller of this class, allocated once when the class is
        /// first used; 3*1024*1024*5 gives 15,728,640 bytes.
        /// </summary>
        public static byte[] ImgBuf = new byte[3 * 1024 * 1024 * 5];

        /// <summary>
        /// No length goes with the array, so the native code cannot see its size, and the array
        /// passed in (for example ImgBuf) must already be large enough for whatever is written. The
        /// path uses default ANSI marshaling.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int Read_File(string filepath, [Out] byte[] imgbuff);

        /// <summary>
        /// Unlike Read_File, a length travels with the array here.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int Save_File(string filepath, [Out] byte[] imgbuff,int buflen);

        [DllImport("NewFormat_scan.dll")]
        public static extern void InitDll();  //调用C++DLL中的函数

        /// <summary>
        /// Sub ids are declared as byte, so only 0 to 255 can be passed, and an int from
        /// GetNextSubId must be cast first.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetSubSheetCnt(byte SubId);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetSubPageCnt(byte SubId);

        /// <summary>
        /// The native side writes into each StringBuilder's buffer, whose size comes from its
        /// Capacity, so set a large enough capacity before calling.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetSubKm(byte SubId, StringBuilder Code, StringBuilder Name);

        [DllImport("NewFormat_scan.dll")]
        public static extern int ReadSubFile(string FileName);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetNextSubId(int Index);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetNextPageId(byte SubId, int Index);

        /// <summary>
        /// The page id is a byte here but an int in GetSubIdByPageId and GetNeighborByPageId, so
        /// ids above 255 cannot reach this call.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetImgByPageId(byte pageid, [Out] byte[] imgbuff);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetPageNumberByPageId(byte Pageid);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetSubIdByPageId(int PageId);

        /// <summary>
        /// BlockType is passed by reference, so the native code can write into the caller's
        /// variable as well as returning the int result.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetNextBlockId(int index, byte PageId, ref byte BlockType);

        /// <summary>
        /// The three ref arguments can be written by the native code in the same way as BlockType
        /// above.
        /// </summary>
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetTxtInfoById(UInt16 blockid, ref byte outid, ref byte bTopArea, ref UInt16 selectid);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetNeighborByPageId(int PageId);


        [DllImport("NewFormat_scan.dll")]
        public static extern int HaveKeyInPage(int PageId);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetCodeInfo(UInt16 blockid, ref byte codetype, ref byte used, ref byte begin, ref byte end);
        
        [DllImport("NewFormat_scan.dll")]
        public static extern int GetUsedByOmrinfoId(int Blockid);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetOmrSelType(UInt16 Blockid);

        [DllImport("NewFormat_scan.dll")]
        public static extern int GetOcrInfoA(UInt16 blockid, ref byte regcnt, ref byte used, ref byte score);

        [DllImport("RegDll.dll")]
        public static extern int SendSubFile([MarshalAs(UnmanagedType.LPWStr)] string SubPath);

        [DllImport("RegDll.dll")]
        public static extern int GetScanState();

        [DllImport("RegDll.dll")]
        public static extern int GetScanIndex();

        /// <summary>
        /// With the default ANSI character set a C# char crosses as a single byte, so face must be
        /// a character that fits in one ANSI byte.
        /// </summary>
        [DllImport("RegDll.dll")]
        public static extern int GetRegTable(char face);

        [DllImport("RegDll.dll")]
        public static extern int GetErrCode(char face);

        [DllImport("RegDll.dll")]
        public static extern int GetRegResult(StringBuilder regresult, StringBuilder variable);

        [DllImport("RegDll.dll")]
        public static extern int GetBlockImg([Out] byte[] ImgBuf, StringBuilder variable);

        [DllImport("RegDll.dll")]
        public static extern int GetImg([Out] byte[] ImgBuf, char face);

        /// <summary>
        /// Len is shared by reference, so both sides read and write the same int; set it before the
        /// call in case the native code reads it.
        /// </summary>
        [DllImport("RegDll.dll")]
        public static extern int GetOmrImg_GetImg(int OmrInfoId, [Out] byte[] buf, ref int Len);

        [DllImport("RegDll.dll")]
        public static extern int RegFullFile([MarshalAs(UnmanagedType.LPWStr)] string FileA, [MarshalAs(UnmanagedType.LPWStr)] string FileB, int Dpi, byte ImgType);

        [DllImport("RegDll.dll")]
        public static extern int CheckDog_et199();

        [DllImport("RegDll.dll")]
        public static extern int SetOmrPara(int txmj, int sbhd);

        [DllImport("RegDll.dll")]
        public static extern int SetLswy(int lswy);

        [DllImport("RegDll.dll")]
        public static extern int SetMathine(int type);

        [DllImport("RegDll.dll")]
        public static extern int SaveMarkFullImag(int page, [MarshalAs(UnmanagedType.LPWStr)] string filename);

        [DllImport("RegDll.dll")]
        public static extern int SaveFullImg(char face, [MarshalAs(UnmanagedType.LPWStr)] string path, byte imgType);

        [DllImport("RegDll.dll")]
        public static extern int GetCredibility(char face);

        [DllImport("RegDll.dll")]
        public static extern int ClrImgHW();

        [DllImport("RegDll.dll")]
        public static extern int RegFullFileA([MarshalAs(UnmanagedType.LPWStr)] string FileA, [MarshalAs(UnmanagedType.LPWStr)] string FileB,int Dpi, byte ImgType,int icursheet);

        [DllImport("ScanDll.dll")]
        public static extern int GetSpeed();

        [DllImport("ScanDll.dll")]
        public static extern int GetLight();

        [DllImport("ScanDll.dll")]
        public static extern int GetBright();

        [DllImport("ScanDll.dll")]
        public static extern int WriteFlash();

        [DllImport("ScanDll.dll")]
        public static extern int WriteFpeed(int i);

        [DllImport("ScanDll.dll")]
        public static extern int WriteLight(int i);

        [DllImport("ScanDll.dll")]
        public static extern int WriteBright(int i);

        /// <summary>
        /// CharSet.Ansi matches the default and is stated explicitly here, so all three paths go as
        /// ANSI strings.
        /// </summary>
        [DllImport("ScanDll.dll", CharSet = CharSet.Ansi)]
        public static extern int JpgJoinJpg(string f1, string f2, string f3);

        //for OMR 
        [DllImport("MOmrComU.dll")]
        public static extern int OmrS([MarshalAs(UnmanagedType.BStr)] string sbcmd);

        /// <summary>
        /// The builder goes across as a wide-string buffer, unlike OmrS above, which sends a BSTR;
        /// its capacity must be set before calling.
        /// </summary>
        [DllImport("MOmrComU.dll")]
        public static extern int OmrG([MarshalAs(UnmanagedType.LPWStr)] StringBuilder sbcmd);

        [DllImport("MOmrComU.dll")]
        public static extern int GetOmrResult([MarshalAs(UnmanagedType.LPWStr)] StringBuilder sbcmd);

        [DllImport("MOmrComU.dll")]
        public static extern int SetOutMode(int imode);



        //for OMR 
        [DllImport("OMRReg.dll", CharSet= CharSet.Unicode)]
        public static extern int LoadFormFile(string sfilename);

        /// <summary>
        /// CharSet.Unicode makes the strings and StringBuilders in the OMRReg.dll calls cross as
        /// UTF-16 wide strings.
        /// </summary>
        [DllImport("OMRReg.dll", CharSet = CharSet.Unicode)]
        public static extern int LoadOmrJpgFile(string sfilename);

        [DllImport("OMRReg.dll", CharSet = CharSet.Unicode)]
        public static extern int GetOmrResultA(StringBuilder sbcmd);

        [DllImport("OMRReg.dll", CharSet = CharSet.Unicode)]
        public static extern int SetOutModeA(int imode);

        [DllImport("OMRReg.dll", CharSet = CharSet.Unicode)]
        public static extern int SetRegBd(int imode);

        [DllImport("OMRReg.dll", CharSet = CharSet.Unicode)]
        public static extern int SetRegBdBuf(string sfilename);



        /// <summary>
        /// Fills the first size elements with val, counting elements rather than bytes. A size of 0
        /// or less writes nothing, and a size above buf.Length fills to the end and then throws
        /// IndexOutOfRangeException. For example, memset(ImgBuf, 0, 4) clears ImgBuf[0] to
        /// ImgBuf[3].
        /// </summary>
        public static void memset(byte[] buf, byte val, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buf[i] = val;
            }
        }

        /// <summary>
        /// Uses the same loop for char arrays; memsetc(buf, ' ', 3) sets buf[0], buf[1] and buf[2]
        /// to spaces.
        /// </summary>
        public static void memsetc(char[] buf, char val, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buf[i] = val;
            }
        }
    }
}
