/*
 * Turns a binary answer-sheet format file into one JSON description by calling the native
 * NewFormat_zsysb library. InitDll and ReadSubFile load the file; then the first subject's pages
 * are walked with GetNextPageId, and each page's blocks with GetNextBlockId. For every page, the
 * template image is saved under tmpimg and collected as base64 in templateImages, and a flag goes
 * into gomrregflag. Its OMR blocks become key, choice and subjective entries in the static
 * paraobj. The result is serialized, written to tmpimg\myjson.txt and returned. All working state
 * is static and reset at the start of ReadSubFormat, so calls must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace HTTPScan
{
    /// <summary>
    /// Holds the native entry points and the static results of the last parse; templateImages and
    /// gomrregflag stay valid until the next ReadSubFormat call.
    /// </summary>
    class ReadSubFormatForJson
    {

        /// <summary>
        /// Codes shared with the native format library. ReadSubFormat compares the block type from
        /// GetNextBlockId against BLOCKTYPE_* and the result of GetUsedByOmrinfoId against USED_*.
        /// </summary>
        public const int DEF_SUB = 1;
        public const int DEF_PAGE = 2;
        public const int DEF_OMR_INFO = 3;
        public const int DEF_OMR_POINT = 4;
        public const int DEF_TXT = 5;
        public const int DEF_CODE = 6;
        public const int DEF_CODE8 = 7;
        public const int DEF_IMG = 8;
        public const int DEF_SYN = 9;
        public const int DEF_OCR = 10;
        public const int USED_QK = 1;
        public const int USED_WJ = 2;
        public const int USED_KEY = 3;
        public const int USED_OMR = 4;
        public const int USED_ZH = 5;
        public const int USED_XZT = 6;
        public const int USED_KM = 7;
        public const int USED_SJLX = 8;
        public const int USED_OMRSCORE = 9;
        public const int OMR_SEL_TYPE_S = 1;
        public const int OMR_SEL_TYPE_M = 2;
        public const int BLOCKTYPE_CODE = 0;
        public const int BLOCKTYPE_OMR = 1;
        public const int BLOCKTYPE_OCR = 2;
        public const int BLOCKTYPE_CODE8 = 3;
        public const int BLOCKTYPE_TEXT = 4;
        public const int OMRDESTYPE_QK = 0;
        public const int OMRDESTYPE_WJ = 1;
        public const int OMRDESTYPE_KGT = 2;
        public const int OMRDESTYPE_SJLS = 3;
        public const int OMRDESTYPE_XZT = 4;
        public const int OMRDESTYPE_KH = 5;
        public const int OMRDESTYPE_ZHGJZ = 7;
        public const int OMRDESTYPE_QT = 6;//其他

        /// <summary>
        /// Root of the JSON built by ReadSubFormat; it is replaced on each call, so a reference
        /// kept from an earlier call still points at the old tree.
        /// </summary>
        public static Newtonsoft.Json.Linq.JObject paraobj;

        [DllImport("NewFormat_zsysb.dll")]   //读文件
        public static extern int Read_File(string filepath, byte[] imgbuff);

        [DllImport("NewFormat_zsysb.dll")]   //保存文件
        public static extern int Save_File(string filepath, byte[] imgbuff, int buflen);

        [DllImport("NewFormat_zsysb.dll")]   //初始化
        public static extern void InitDll();

        [DllImport("NewFormat_zsysb.dll")]   //科目张数
        public static extern Int32 GetSubSheetCnt(byte SubId);

        [DllImport("NewFormat_zsysb.dll")]   //科目页数
        public static extern Int32 GetSubPageCnt(byte SubId);

        [DllImport("NewFormat_zsysb.dll")]   //科目代码姓名
        public static extern Int32 GetSubKm(byte SubId, StringBuilder Code, StringBuilder Name);

        /// <summary>
        /// Loads a format file into the library's own memory, with a negative return meaning
        /// failure. ReadSubFormat calls it after InitDll and before any of the Get* calls that read
        /// from that loaded state.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //读ksb格式文件
        public static extern Int32 ReadSubFile(String FileName);

        /// <summary>
        /// These enumerators take a zero-based index and return an id, and a value of 0 or less
        /// ends the walk. Several take the id narrowed to byte or ushort.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //获取科目ID
        public static extern Int32 GetNextSubId(Int32 Index);

        [DllImport("NewFormat_zsysb.dll")]   //获取页面ID
        public static extern Int32 GetNextPageId(byte SubId, Int32 Index);

        [DllImport("NewFormat_zsysb.dll")]   //获取页面宽高
        public static extern  Int32 GetPageWH(Int32 pageid,ref Int32 w,ref Int32 h,ref Int32 d);

        [DllImport("NewFormat_zsysb.dll")]   //获取页码
        public static extern Int32 GetPageNumberByPageId(byte Pageid);

        [DllImport("NewFormat_zsysb.dll")]   //获取科目编号根据页面编号
        public static extern Int32 GetSubIdByPageId(Int32 PageId);

        [DllImport("NewFormat_zsysb.dll")]   //获取模板对象根据页面编号
        public static extern Int32 GetNextBlockId(Int32 index,byte PageId,ref byte BlockType);

        [DllImport("NewFormat_zsysb.dll")]   //获取页面邻接页面的标识值
        public static extern Int32 GetNeighborByPageId(Int32 PageId);

        [DllImport("NewFormat_zsysb.dll")]   //模板中是否有考生号
        public static extern Int32 HaveKeyInPage(Int32 PageId);

        /// <summary>
        /// Fills imgbuff with the page image and returns its byte count, which ReadSubFormat treats
        /// as valid only when positive. The buffer passed is ImgBuf, so an image must fit in its 15
        /// MiB.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //获取页面图片对象根据页面编号
        public static extern Int32 GetImgByPageId(byte pageid,byte[] imgbuff);

        [DllImport("NewFormat_zsysb.dll")]   //根据模块ID获取omr坐标
        public static extern Int32 GetNextOmrPointId(ushort omrid,Int32 Index);

        /// <summary>
        /// x, y and outchar come back through ref; outchar is the option character that becomes an
        /// option's index in the JSON.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //获取OMR坐标XY位置及对应的字符
        public static extern Int32 GetOmrPointInfo(ushort omrblockid, ref Int32 x, ref Int32 y, ref char outchar);

        [DllImport("NewFormat_zsysb.dll")]   //获取段模块用途
        public static extern Int32 GetUsedByOmrinfoId(Int32 Blockid);

        [DllImport("NewFormat_zsysb.dll")]   //获取OMR的选择类型
        public static extern Int32 GetOmrSelType(ushort Blockid);

        [DllImport("NewFormat_zsysb.dll")]   //根据ocr模板ID获取有关分区
        public static extern Int32 GetOcrInfoA(ushort blockid, ref byte regcnt, ref byte used, ref byte score);

        [DllImport("NewFormat_zsysb.dll")]   //根据文字块ID获取专业志愿文字信息
        public static extern Int32 GetTxtInfoById(ushort blockid,ref byte outid,ref byte bTopArea,ref ushort selectid);

        /// <summary>
        /// Fills sscore and writes two doubles through ref, which ReadSubFormat stores as stmf and
        /// step.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //根据主观题块获取序列号
        public static extern Int32 GetOmrScore(ushort OmrId, StringBuilder sscore, ref double dmf,ref double dbc);

        /// <summary>
        /// Returns one corner in x1,y1 and the opposite corner in x2,y2; ReadSubFormat flips both y
        /// values against the page height.
        /// </summary>
        [DllImport("NewFormat_zsysb.dll")]   //根据块ID读取块坐标
        public static extern Int32 GetBlockPos(ushort blockId, ref Int32 x1, ref Int32 y1,ref Int32 x2,ref Int32 y2);

        /// <summary>
        /// One shared buffer of 15*1024*1024 = 15,728,640 bytes, reused for every page image. Being
        /// static, it would be overwritten by any concurrent parse.
        /// </summary>
        public static byte[] ImgBuf = new byte[15 * 1024 * 1024];  

        /// <summary>
        /// Sets the first size bytes to val; size must not exceed buf.Length, or the indexing
        /// throws.
        /// </summary>
        public static void memset(byte[] buf,byte val,int size)
        {
            for (int i = 0; i < size; i++)
            {
                buf[i] = val;
            }
        }

        /// <summary>
        /// Gets an entry only for pages whose image came back with a positive length, so its
        /// positions need not line up with the pages in gsdy.
        /// </summary>
        public static List<String> templateImages = new List<String>();  //模板图片队列
        public static string stemplate_key = "";
        public static List<String> gomrregflag = new List<String>(); //给结果文件读传回标志位

        /// <summary>
        /// Only the value 2 changes behaviour: choice blocks are then kept only from the first two
        /// pages walked.
        /// </summary>
        public static int iab = 1; //模块中AB卷的处理方式，不再以考生号分AB卷模板，二是都置起来，写入JSON格式时进行过滤处理。
        /// <summary>
        /// GetOmrScore fills these through ref; being static, they keep the last subjective block's
        /// values between calls.
        /// </summary>
        public static double dmff = 0.00;
        public static double dbcc = 0.00; //存储主观题满分及步长


        /// <summary>
        /// Returns the JSON text, or an empty string when the native read fails. A format file with
        /// no subject still produces JSON holding only ksid and writes it to myjson.txt.
        /// </summary>
        public static String ReadSubFormat(String subFilepath)
        {
            paraobj = new JObject(); //总参数对象
            paraobj.Add("ksid", getpara.scurksdm); //考试ID放置于JSON串中

            //另存为IMG文件名
            templateImages.Clear(); //先清空队列
            gomrregflag.Clear();

            // Starts as index 0 for GetNextSubId and is then overwritten with the returned subject
            // id, so only that one subject is ever expanded.
            int subid = 0;   //科目索引起始值为0
            // Zero-based count of pages walked so far. It is the index for GetNextPageId and is
            // also tested by the iab == 2 filter.
            int pageindex = 0; //sheetid是从1开始

            Int32 subsheetcount;     //科目中的总张数

            int pageid, m,blockid;

            int qkNo = 0;
            int omrKhNo = 0;
            int zgtsl = 0;//主观题题数

            int w = 0, h = 0,x = 0,y = 0,x1=0,y1=0,x2=0,y2=0;
            byte blocktype = 0;
            int OmrSel = 0;
            int dbkcount = 0;   //单页中的标记块数量
            int dpi=150;
            char svalue = 'A';

            InitDll();

            //判断格式文件读入
            int result = ReadSubFile(subFilepath); 
            // A negative result stops here with a message box and an empty string, and nothing is
            // written to myjson.txt.
            if (result < 0)
            {
                MessageBox.Show("内存读取格式文件出错！", "错误");
                return "";
            }

            subid = GetNextSubId(subid);

            if (subid > 0)
            {
                //科目展开
                subsheetcount = GetSubSheetCnt((byte)subid);
                paraobj.Add("dtkzs", subsheetcount);                //增加科目张数

                // gsdy collects one object per page. subObjectiveList and subjectiveList gather
                // questions across all pages, and objectiveList finally becomes jxxx.
                JArray gsdy = new JArray();
                JArray subObjectiveList = new JArray();
                JArray subSubjectiveList = new JArray();
                JObject subObjectiveObj = new JObject();
                JObject subSubjectiveObj = new JObject();
                JArray objectiveList = new JArray();
                JArray subjectiveList = new JArray();
                JArray omrKhList = new JArray();
                // Walks pages until GetNextPageId returns 0 or less. Later calls narrow pageid to
                // byte, so they assume ids from 0 to 255.
                while ((pageid = GetNextPageId((byte)subid, pageindex)) > 0)
                {
                    JObject page = new JObject();
                    page.Add("index", pageid);                            
                    // sjcc holds [w, h]. h is read here before the block loop because every
                    // block's y coordinates are flipped against it.
                    result = GetPageWH(pageid, ref w, ref h, ref dpi);
                    JArray wh = new JArray();
                    wh.Add(w);
                    wh.Add(h);
                    page.Add("sjcc", wh);                               

                    //生成图片
                    m = 0;
                    GetPageNumberByPageId((byte)pageid);
                    // Zeroes the whole buffer so no bytes from the previous page remain beyond
                    // this page's image.
                    memset(ImgBuf, 0x00, ImgBuf.Length);
                    result = GetImgByPageId((byte)pageid, ImgBuf);
                    if (result > 0)
                    {
                        String templateimghead = "";
                        // Builds the path tmpimg\sample_<pageid>.jpg under the startup folder;
                        // nothing here creates tmpimg, so that folder must already exist.
                        templateimghead = String.Format("{0}\\{1}\\sample_{2}.jpg",Application.StartupPath, "tmpimg", pageid);
                        if (File.Exists(templateimghead)) //存在就删除再创建
                        {
                            try
                            {
                                // A failed delete is ignored, and the save below is attempted
                                // anyway.
                                File.Delete(templateimghead);
                            }
                            catch (IOException)
                            {

                            }
                        }

                        // Writes exactly result bytes from ImgBuf; the file is then read back and
                        // stored as base64, so the file and templateImages hold the same bytes.
                        Save_File(templateimghead, ImgBuf,result);

                        //将文件转为base64格式字符串 
                        byte[] arr = File.ReadAllBytes(templateimghead);//将文件读入内存 
                        templateImages.Add(Convert.ToBase64String(arr));
                    }
                    
                    //模板友好习惯上要求按照先读考号，再读几个b卷信息模块（越往左上越好），再读选择题客观题位置，最后读取主观题块位置，反序也可以工作。
                    blockid = 0;
                    dbkcount = 0;
                    // m is this page's zero-based block index (reset to 0 above) and advances
                    // after every block, handled or not. Only BLOCKTYPE_CODE8 blocks are examined;
                    // all other types fall to default.
                    while ((blockid = GetNextBlockId(m, (byte)pageid, ref blocktype)) > 0)
                    {
                        
                        switch (blocktype)
                        {
                            case BLOCKTYPE_CODE8:  //读B卷识别框信息
                                // Each branch asks GetUsedByOmrinfoId again for the same block,
                                // testing in the order KEY, SJLX, QK, WJ, OMR or XZT, then
                                // OMRSCORE. Key blocks do not raise dbkcount, so a page with only
                                // key blocks gets flag "0".
                                if (GetUsedByOmrinfoId(blockid) == USED_KEY)
                                {
                                    omrKhNo++;
                                    JObject omrKhObj = new JObject();//选择区域对象
                                    omrKhObj.Add("index", omrKhNo);
                                    JArray selItemList = new JArray();//选择点列表

                                    int jj = 0;
                                    Int32 omrpointid;

                                    jj = 0;
                                    x2 = 0;
                                    y2 = 0;
                                    x1 = 0;
                                    y1 = 0;
                                    // Each point of the key block becomes {index: option char,
                                    // location: [[x1, h-y2], [x2, h-y1]]}. With h = 2000, y1 = 100
                                    // and y2 = 150, the box runs from 1850 to 1900 vertically.
                                    while ((omrpointid = GetNextOmrPointId((ushort)blockid, jj)) > 0)
                                    {
                                        result = GetOmrPointInfo((ushort)omrpointid, ref x, ref y, ref svalue);
                                        result = GetBlockPos((ushort)omrpointid,ref x1,ref y1,ref x2, ref y2);
                                        //读取坐标位置
                                        JArray lefttop = new JArray();
                                        lefttop.Add(x1);
                                        lefttop.Add(h - y2);

                                        JArray bottomright = new JArray();
                                        bottomright.Add(x2);
                                        bottomright.Add(h - y1);
                                        JArray position = new JArray();
                                        position.Add(lefttop);
                                        position.Add(bottomright);

                                        JObject itemContext = new JObject();//题目选中拍照图片

                                        itemContext.Add("index", String.Format("{0}", svalue));
                                        itemContext.Add("location", position);
                                        selItemList.Add(itemContext);
                                        jj++;
                                    }
                                    omrKhObj.Add("positionArea", selItemList);
                                    omrKhList.Add(omrKhObj);
                                    
                                }
                                else if (GetUsedByOmrinfoId(blockid) == USED_SJLX)    //识别模式选择
                                {
                                    dbkcount++;

                                    int jj;
                                    Int32 omrpointid;
                                    String sint="";

                                    jj = 0;

                                    while ((omrpointid = GetNextOmrPointId((ushort)blockid, jj)) > 0)
                                    {
                                        result = GetOmrPointInfo((ushort)omrpointid, ref x, ref y, ref svalue);
                                        result = GetBlockPos((ushort)omrpointid, ref x1, ref y1, ref x2, ref y2);
                                        // Builds "A,B,C," with one character per point. The
                                        // Substring below drops the trailing comma and needs at
                                        // least one point, since an empty string gives
                                        // Substring(0, -1), which throws.
                                        sint = String.Format("{0}{1},", sint, svalue);
                                        jj++;
                                    }
                                    // Written with the indexer, so a second such block overwrites
                                    // the value instead of throwing as Add would.
                                    paraobj["sjlx"] = 1;
                                    paraobj["sjlxOption"] = sint.Substring(0,sint.Length-1);
                                }
                                else if (GetUsedByOmrinfoId(blockid) == USED_QK)
                                {
                                    dbkcount++;
                                    paraobj["qk"] = 1;                                  
                                }
                                else if (GetUsedByOmrinfoId(blockid) == USED_WJ)//无基点情况用OMR块替代
                                {
                                    dbkcount++;
                                    paraobj["wj"] = 1;
                                }
                                else if (GetUsedByOmrinfoId(blockid) == USED_OMR || GetUsedByOmrinfoId(blockid) == USED_XZT)
                                {
                                    dbkcount++;
                                    JObject xzqy = new JObject();//选择区域对象
                                    // qkNo is never reset between pages, so choice blocks are
                                    // numbered 1, 2, 3 and so on across the whole subject.
                                    qkNo++;
                                    

                                    // The library's selection type is shifted up by one before it
                                    // is stored as stlx, so a returned 0 becomes 1.
                                    OmrSel = GetOmrSelType((ushort)blockid);
                                    OmrSel++;//以1为开始序号

                                    xzqy.Add("stlx", OmrSel);
                                    xzqy.Add("stbh", qkNo);        
                                    xzqy.Add("paperIndex", pageid);
                                    int jj = 0;
                                    Int32 omrpointid;

                                    jj = 0;
                                    x2 = 0;
                                    y2 = 0;
                                    x1 = 0;
                                    y1 = 0;

                                    JArray xzfw = new JArray();//选择方位列表
                                    JArray positionArea = new JArray();    //选择区域坐标列表

                                    while ((omrpointid = GetNextOmrPointId((ushort)blockid, jj)) > 0)
                                    {
                                        result = GetOmrPointInfo((ushort)omrpointid, ref x, ref y, ref svalue);
                                        result = GetBlockPos((ushort)omrpointid, ref x1, ref y1, ref x2, ref y2);
                                        xzfw.Add(svalue.ToString());
                                        //读取坐标位置
                                        JArray lefttop = new JArray();
                                        lefttop.Add(x1);
                                        lefttop.Add(h - y2);

                                        JArray bottomright = new JArray();
                                        bottomright.Add(x2);
                                        bottomright.Add(h - y1);
                                        JArray position = new JArray();
                                        position.Add(lefttop);
                                        position.Add(bottomright);

                                        JObject itemContext = new JObject();//题目选中拍照图片
                                        itemContext.Add("index", svalue.ToString());
                                        itemContext.Add("paperIndex", pageid);
                                        itemContext.Add("location", position);
                                        positionArea.Add(itemContext);
                                        
                                        jj++;
                                    }
                                    xzqy.Add("xzfw", xzfw);
                                    xzqy.Add("positionArea", positionArea);
                                    
                                    if (iab == 2)//AB卷分两面处理，本面是B卷
                                    {
                                       // pageindex is zero-based, so this keeps only blocks from
                                       // the first two pages walked (indexes 0 and 1).
                                       if(pageindex<2)
                                        subObjectiveList.Add(xzqy);
                                    }
                                    else
                                    {
                                        subObjectiveList.Add(xzqy);
                                    }
                                    
                                    
                                }
                                else if (GetUsedByOmrinfoId(blockid) == USED_OMRSCORE)
                                {
                                    //主观题
                                    dbkcount++;

                                    StringBuilder sscore = new StringBuilder(200);
                                    result = GetOmrScore((ushort)blockid, sscore,ref dmff,ref dbcc);
                                    JObject subZgtObj = new JObject();
                                    // zgtsl numbers subjective blocks across all pages, so names
                                    // run 主观题1, 主观题2 and so on in walk order. stlx here is the
                                    // string "5", while choice blocks store a number.
                                    zgtsl++;
                                    string stmc = String.Format("主观题{0}", zgtsl);
                                    subZgtObj.Add("stlx", "5");
                                    subZgtObj.Add("stbh", zgtsl);
                                    subZgtObj.Add("stmf", dmff);
                                    subZgtObj.Add("stmc", stmc);
                                    subZgtObj.Add("step", dbcc);

                                    subjectiveList.Add(subZgtObj);
                                }


                                break;

                            default:
                                break;
                        }
                        
                        m++;
                    }
                    // Key blocks are attached to the page that contained them. The list and
                    // counter are then reset, so each page's key entries restart at index 1.
                    if(omrKhNo>0)
                    {
                        page.Add("omrKh",omrKhList);
                        omrKhList = new JArray();
                        omrKhNo=0;
                    }
                    gsdy.Add(page);
                    // Adds one flag per page in page order, parallel to gsdy: "1" when the page
                    // had at least one counted block (any usage but KEY), else "0".
                    if(dbkcount>0)
                    {
                        gomrregflag.Add("1");
                    }
                    else
                    {
                        gomrregflag.Add("0");
                    }
                    pageindex++;     //此索引用以页面号的截取
                }
                // Added after the loop, so every page appears exactly once, in walk order.
                paraobj.Add("gsdy", gsdy);

                //加入试题结构公共头部
                subObjectiveObj.Add("tzmc", "选择题");
                subObjectiveObj.Add("stlx", 1);
                subObjectiveObj.Add("tmsl", subObjectiveList.Count);
                subObjectiveObj.Add("stxx", subObjectiveList);
                objectiveList.Add(subObjectiveObj);

                subSubjectiveObj.Add("tzmc", "主观题");
                subSubjectiveObj.Add("tmsl", subjectiveList.Count);
                subSubjectiveObj.Add("stxx", subjectiveList);
                objectiveList.Add(subSubjectiveObj);
                paraobj.Add("jxxx", objectiveList);
            }
            else
            {
                MessageBox.Show("格式文件里没有正确的格式定义!", "错误");
            }

            // Also reached when no subject was found, in which case the file holds the partial
            // object.
            string stdata=Newtonsoft.Json.JsonConvert.SerializeObject(paraobj);
            string strfilename = String.Format("{0}\\{1}\\myjson.txt", Application.StartupPath, "tmpimg");
            if (File.Exists(strfilename)) //存在就删除再创建
            {
                File.Delete(strfilename);
            }
            // Written as UTF-16 (Encoding.Unicode) with a byte-order mark and one trailing
            // newline. The tmpimg folder must exist, or FileStream throws.
            FileStream f = new FileStream(strfilename, FileMode.Create);
            StreamWriter sr = new StreamWriter(f, System.Text.Encoding.Unicode);
            sr.WriteLine(stdata);
            sr.Flush();
            sr.Close();
            f.Close();
            
            // Returns the same JSON text that was written, without the newline.
            return stdata;
        }
    }
}
