/*
 * Declares the managed entry points into three native libraries, NewFormat_def.dll, FastDeSkew.dll
 * and ImgReg.dll, and adds two array-fill helpers and one shared byte buffer. Add and Set calls
 * write records into NewFormat_def.dll, and Get calls read values back through ref or out
 * parameters or through buffers the caller allocates. Ids link the calls: AddPage takes a SubId,
 * AddImg and AddOmrInfo take a page id, and block calls take a UInt16 id. Apart from ImgBuf, this
 * class holds no state of its own.
 */
using System;
using System.Text;

namespace FormatDef
{
    class LoadDll
    {
        /// <summary>
        /// No CharSet is given, so every string parameter below is passed as a null-terminated ANSI
        /// copy. The library is loaded on the first call, so a missing DLL throws
        /// DllNotFoundException only then, and a missing export throws EntryPointNotFoundException
        /// only when that method is first called.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern void InitDll();
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddOmrScore(UInt16 OmrId, string sscore,double dmf,double dbc);
        /// <summary>
        /// The StringBuilder is passed as a writable buffer of its current Capacity, and the native
        /// side gets no length. The caller must therefore create it with enough room before the
        /// call, and its contents are copied back afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrScore(UInt16 OmrId, System.Text.StringBuilder sscore,ref double dmf, ref double dbc);
        /// <summary>
        /// All eight values come back through ref, and C# requires each variable to be assigned
        /// before it is passed. Callers must initialise them even though the call overwrites them.
        /// SetOmrPara takes the same eight values in the same order.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrPara(ref int txmj, ref int sxtj, ref int mxtj, ref int tdx, ref int tdy, ref int dshd, ref int hdhd, ref int sbhd);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetOmrPara(int txmj, int sxtj, int mxtj, int tdx, int tdy, int dshd, int hdhd, int sbhd);

        /// <summary>
        /// code and name are converted to the system ANSI code page, so characters that code page
        /// cannot represent may be replaced in what the native side receives.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddSub(string code, string name, byte Sheet,byte FormatType);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddPage(byte SubId, byte Sheet, byte FaceAB,byte PageNumber);

        /// <summary>
        /// The byte array is passed as a pointer to its first element, and ImgLength tells the
        /// native side how many bytes to read. ImgLength must not exceed ImgBuf.Length.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddImg(byte Pageid,int ImgDpi, byte[] ImgBuf, int ImgLength, byte ImgType, int imgh, int imgw);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddOmrInfo(byte PageId, byte Used, byte SelType);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetOmrInfo(UInt16 Blockid, byte Used,byte SelTpye);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddOmrPoint(UInt16 OmrId, byte OutChar, int x, int y, int x1, int y1, int x2, int y2);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddCodeInfo(byte PageId, int x1, int y1, int x2, int y2, byte tpye, byte Used, byte begin, byte end);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddCode8Info(byte PageId, int x1, int y1, int x2, int y2,byte regcnt);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddOcrInfoA(byte PageId, int x1, int y1, int x2, int y2, byte regcnt, byte used, byte score);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetOcrInfoA(UInt16 blockId, byte regcnt, byte used, byte score);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetOutDpi(byte Table, byte OutDpi);

        /// <summary>
        /// Both StringBuilders follow the same capacity rule as in GetOmrScore: each must be sized
        /// beforehand, because only pointers reach the native side.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetSubKm(byte SubId, System.Text.StringBuilder Code, System.Text.StringBuilder Name);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetSubSheetCnt(byte SubId);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetSubPageCnt(byte SubId);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetSynInfo(UInt16 blockid, ref int dis);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetCodeInfo(UInt16 blockid, ref byte codetype, ref byte used, ref byte begin, ref byte end);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SaveSubFile(string FileName);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int ReadSubFile(string FileName);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextSubId(int Index);
        /// <summary>
        /// No buffer length is passed, so imgbuff must already be large enough for everything the
        /// native side writes. The array is pinned during the call, so those writes land directly
        /// in the managed array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetImgByPageId(byte pageid, byte[] imgbuff);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextSynId(byte pageid, int Index);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextCodeId(byte pageid, int Index);

        /// <summary>
        /// As with GetImgByPageId, the destination array carries no length, so the caller sizes it
        /// in advance.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int Read_File(string filepath, byte[] imgbuff);

        /// <summary>
        /// buflen states how many bytes of imgbuff the native side should take, so it must be no
        /// larger than the array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int Save_File(string filepath, byte[] imgbuff, int buflen);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetBlockPos(UInt16 blockId, ref int x1, ref int y1, ref int x2, ref int y2);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextPageId(byte SubId, int Index);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextTxtId(byte PageId, int Index);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextCode8Id(byte PageId, int Index);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextOcrId(byte PageId, int Index);
        
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextOmrPointId(UInt16 omrid, int Index);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetUsedByOmrinfoId(UInt16 omrid);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextOmrId(byte pageid, int Index);

        /// <summary>
        /// outchar is marshalled as a one-byte ANSI char under the default char set, which matches
        /// the byte written by AddOmrPoint.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrPointInfo(UInt16 omrblockid, ref int x, ref int y, ref char outchar);
        /// <summary>
        /// This overload and the one taking an int both bind to the same GetPageWH export. C# picks
        /// between them by the argument type. A byte variable selects this one, while a plain
        /// literal such as 3 is an int and selects the other, which passes a four-byte first
        /// argument.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetPageWH(byte PageId, ref int w, ref int h, ref int dpi);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddZgt(byte PageId, int x1, int y1, int x2, int y2,byte outid,byte bTopArea,UInt16 selectid);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int AddSynInfo(byte PageId, int x1, int y1, int x2, int y2,byte dis);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetMainSyn(int synId);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int BeMainSyn(UInt16 blockId);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetPageInfoByPageId(byte pageid, ref byte sheet, ref byte face);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetTxtInfoById(UInt16 blockid, ref byte outid, ref byte bTopArea, ref UInt16 selectid);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetCode8Info(UInt16 blockid, ref byte regcnt);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOcrInfoA(UInt16 blockid, ref byte regcnt, ref byte used, ref byte score);
        
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetBlockPos(UInt16 blockId, int x1, int y1, int x2, int y2);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetCodeInfo(UInt16 blockId,byte type,byte used,byte begin,byte end);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetCode8Info(UInt16 blockId, byte RegCnt);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetOcrInfo(UInt16 blockId, byte RegCnt);
        
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int SetTxtInfo(UInt16 blockid, byte outid, byte toparea,UInt16 SelectId);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrinfoByOmrPoint(UInt16 blockid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int DeletBlock(UInt16 Blockid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrSelType(UInt16 Blockid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int bTxtOutIdExist(byte outid);

        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrInfoCnt(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetTxtCnt(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetSynCnt(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int bDefQK(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int bDefWj(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int bDefOtherMark(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetOmrKeyCnt(byte subid);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetCodeKeyCnt(byte subid);

        /// <summary>
        /// This is the int-typed twin of the byte overload above, bound to the same export. Only
        /// the argument's static type decides which declaration a call uses.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetPageWH(int pageid, ref int w, ref int h, ref int d);
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetPageNumberByPageId(byte Pageid);
        /// <summary>
        /// This shares its export with the UInt16 overload of GetUsedByOmrinfoId. A ushort variable
        /// resolves to that overload, while an int variable or a literal such as 5 resolves here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetUsedByOmrinfoId(int Blockid);

        /// <summary>
        /// BlockType is returned through ref, so the caller must initialise the byte before the
        /// call and reads it afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("NewFormat_def.dll")]
        public static extern int GetNextBlockId(int index,byte PageId, ref byte BlockType);
        /// <summary>
        /// BlackLineFlag and SkewAngle are out parameters, so unlike the ref parameters elsewhere
        /// they need no value before the call. Neither array carries a length, so lpNewDIBBits must
        /// be allocated in advance.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("FastDeSkew.dll")]
        public static extern int GetBmpFile(byte[] lpDIBBits, out int BlackLineFlag, out double SkewAngle, byte[] lpNewDIBBits, int isContent, int isRepair);
        /// <summary>
        /// imgbuf's size is given by bmplen, but omrbuf has none. omrlen is ref, so the caller
        /// supplies it and reads it back after the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetOmrArea(int bmplen, int dpi, int x1, int y1, int x2, int y2, int xcnt, int ycnt, byte[] imgbuf, byte[] omrbuf, ref int omrlen);
        /// <summary>
        /// Each coordinate of an indexed point takes its own call, so reading one point's four
        /// corners takes four calls with the same index.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetRegOmrPointPosX1(int index);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetRegOmrPointPosX2(int index);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetRegOmrPointPosY1(int index);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetRegOmrPointPosY2(int index);

        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int RegMark(byte[] imgbuf, int bmplen, int x1, int y1, int x2, int y2, int dpi);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetMarkType(int Index);

        /// <summary>
        /// Both file names are passed as ANSI strings, so paths containing characters outside the
        /// system code page may not reach the native side intact.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_ComputeAngle(string filenameIn, byte TypeIn, string filenameOut, byte TypeOut);

        /// <summary>
        /// imgbuf has no length argument, so the caller sizes it before the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int MyJpg2Bmp(string filename, byte[] imgbuf);

        /// <summary>
        /// The four corner values are ref, so they go in and come back changed. omrlen follows the
        /// same ref rule.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int GetOcrArea(int bmplen, int dpi, ref int x1, ref int y1, ref int x2, ref int y2, byte[] imgbuf, byte[] omrbuf, ref int omrlen);

        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_LoadSubFile(string file);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_RegFullFileA(string filea, string fileb, int dpi, byte ImgType, int icursheet);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_GetX(int X, int y, int pageid);
        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_GetY(int x, int y, int pageid);

        [System.Runtime.InteropServices.DllImport("ImgReg.dll")]
        public static extern int new_setdef(int idef);

        /// <summary>
        /// This fills the first size elements with val. For example, memset(buf, 0, 4) sets buf[0]
        /// through buf[3] to 0. A size of zero or less does nothing, and a size above buf.Length
        /// throws IndexOutOfRangeException once i reaches the array's end.
        /// </summary>
        public static void memset(byte[] buf, byte val, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buf[i] = val;
            }
        }
        /// <summary>
        /// This is the char counterpart of memset, with the same rules. For example, memsetc(buf, '
        /// ', 2) sets buf[0] and buf[1] to a space.
        /// </summary>
        public static void memsetc(char[] buf, char val, int size)
        {
            for (int i = 0; i < size; i++)
            {
                buf[i] = val;
            }
        }
        /// <summary>
        /// 15 * 1024 * 1024 is 15,728,640 bytes, allocated once before first use and shared by
        /// every caller in the process. Whatever one caller writes into it remains for the next
        /// caller to see or overwrite. At this size it lives on the large object heap.
        /// </summary>
        public static byte[] ImgBuf = new byte[15 * 1024 * 1024];
    }
}
