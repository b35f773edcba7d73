/*
 * Reads answer-sheet format files through LoadDll and turns their blocks into SQL statements and
 * position strings, feeds image files to a server over a socket stream, and queries counts and
 * format settings from the server. ReadSubFormat walks the pages and blocks of the first sub. It
 * returns SQL for objective, score and bank-selection items, and it fills form state that other
 * code reads: kgt_sel, zgt_xmlsqls, jsq_xmlsqls, somrzbxx, skgtxtwz and skgtxx. iab, set by
 * getgstx, changes which rows ReadSubFormat keeps, so the order of those two calls matters.
 * ReceiveMsg runs a frame protocol keyed on the first byte and consumes filepaths from its end.
 * The query helpers reuse the same request and response fields, so each call overwrites the
 * previous one's values.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Aliyun.OSS;
using Aliyun.OSS.Common;
using HTTPScan;
namespace FormatDef
{
    public partial class mainFrm : System.Windows.Forms.Form
    {
        #region 格式文件解析
        /// <summary>
        /// Returns the SQL list. If the file cannot be read it shows a message and returns an empty
        /// list, but the shared strings, counters and lists have already been reset by then.
        /// </summary>
        public static System.Collections.Generic.List<string> ReadSubFormat(string subFilepath)
        {
            int iSubId = 0;
            int iPageId = 0;
            int iCurPageId;
            int iCurSubId;
            int iCnt = 0;
            int iPagenum = 0;
            int iTxtCnt = 0;
            int iKsxxCnt = 0;

            int ivalue = 0;
            // Ids for image areas of type 2 and above are counted up from this value, so the first
            // such area gets 201.
            int iSubKGT = 200;
            int n = 150;


            int width = 0;
            int height = 0;
            byte blocktype = 0;
            int id;
            byte txtno = 0;
            byte txttype = 0;
            ushort txtvalue = 0;
            int kgtflag = 0;
            int topic = 0;
            int item = 0;
            char optionchar = 'A';
            int kgtcnt = 0;
            // kgtleftitem, kgtrightitem, leftoptionstr and kgtleftflag describe the current run of
            // consecutive objective items that share one option string and selection type. A run
            // is open while kgtrightitem < kgtleftitem.
            int kgtleftflag = -1;
            string optionstr = "";
            int kgtleftitem = 0;
            int kgtrightitem = 0;
            string leftoptionstr = "";



            // Per page, these hold the smallest and largest topic and item values of objective
            // points; -1 means no point has been seen yet on this page.
            int maxx = -1;
            int minx = -1;
            int maxy = -1;
            int miny = -1;

            int left = 0; int right = 0; int top = 0; int bottom = 0;

            somrzbxx = "";
            skgtxtwz = "";
            skgtxx = "";
            iOmrScorecnt = 0;
            System.Collections.Generic.List<string> sqls = new System.Collections.Generic.List<string>();
            sqls.Clear();
            // kgt_sel is emptied on every call, so it only ever describes the most recently read
            // file.
            kgt_sel.Clear();
            // The area lists are cleared only in mode "2"; in the other modes new entries are
            // appended after whatever they already hold.
            if (getpara.sqyyhms == "2")
            {
            	zgt_xmlsqls.Clear();
                jsq_xmlsqls.Clear();
            }
            string subsql2 = "";

            LoadDll.InitDll();
            int iresult = LoadDll.ReadSubFile(subFilepath);

            if (iresult < 0) { MessageBox.Show("内存读取格式文件出错！", "错误"); return sqls; }
            // Only the first sub id is processed, because iSubId is never advanced here.
            if ((iCurSubId = LoadDll.GetNextSubId(iSubId)) > 0)
            {

                LoadDll.GetSubSheetCnt((byte)iCurSubId);
                // iPageId is a zero-based page index passed to GetNextPageId. It also decides the
                // two-page limit applied when iab is 2.
                while ((iCurPageId = LoadDll.GetNextPageId((byte)iCurSubId, iPageId)) > 0)
                {
                    maxx = -1;
                    minx = -1;
                    maxy = -1;
                    miny = -1;
                    optionstr = "";

                    iCnt = 0;
                    // width and height are filled by reference. Every y value used below is
                    // flipped to height minus the raw value.
                    iresult = LoadDll.GetPageWH(iCurPageId, ref width, ref height, ref n);

                    iPagenum = LoadDll.GetPageNumberByPageId((byte)iCurPageId);
                    // Blocks are fetched by index iCnt until GetNextBlockId returns 0 or less.
                    // blocktype is filled by reference and selects the case.
                    while ((id = LoadDll.GetNextBlockId(iCnt, (byte)iCurPageId, ref blocktype)) > 0)
                    {
                        switch (blocktype)
                        {
                            case 3: //OMR信息块
                                if (LoadDll.GetUsedByOmrinfoId(id) == DefOmrType.TYPE_TMKSLX)
                                {
                                    // Collects this block's option letters into ssjlx, each
                                    // followed by a comma, e.g. "A,B,C,D,".
                                    ssjlx = "";
                                    int pos = 0;
                                    while ((ivalue = LoadDll.GetNextOmrPointId((ushort)id, pos)) > 0)
                                    {
                                        iresult = LoadDll.GetOmrPointInfo((ushort)ivalue, ref topic, ref item, ref optionchar);
                                        ssjlx += optionchar + ",";
                                        pos++;
                                    }

                                    if (ssjlx != "")
                                    {
                                        subsql2 = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,xzfw) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}') ON DUPLICATE KEY UPDATE xzlx = '{5}',xzfw = '{8}'",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kgtcnt.ToString(), kgtcnt, "0", "1", kgtcnt.ToString(), optionstr);

                                    }
                                }
                                else if (LoadDll.GetUsedByOmrinfoId(id) == DefOmrType.TYPE_OBJ)
                                {

                                    // Every counted item (objective, score or bank selection)
                                    // increments kgtcnt and adds exactly one entry to kgt_sel. So
                                    // kgt_sel[i] holds the type of item i + 1: "0", "1", "2" or
                                    // "3".
                                    kgtcnt++;
                                    kgtflag = LoadDll.GetOmrSelType((ushort)id);
                                    int pos = 0;

                                    top = left = bottom = right = 0; optionstr = "";
                                    int firsttopic = -1; int firstitem = -1;
                                    // optionstr collects the points' letters in order, e.g.
                                    // "ABCD". left, top, right and bottom end up holding the
                                    // rectangle of the last point, and that rectangle is what
                                    // skgtxtwz records.
                                    while ((ivalue = LoadDll.GetNextOmrPointId((ushort)id, pos)) > 0)
                                    {
                                        iresult = LoadDll.GetOmrPointInfo((ushort)ivalue, ref topic, ref item, ref optionchar);
                                        if (firsttopic == -1) { firsttopic = topic; firstitem = item; }
                                        LoadDll.GetBlockPos((ushort)ivalue, ref left, ref top, ref right, ref bottom);
                                        if (maxx == -1) maxx = topic; else if (topic > maxx) maxx = topic;
                                        if (minx == -1) minx = topic; else if (topic < minx) minx = topic;
                                        if (maxy == -1) maxy = item; else if (item > maxy) maxy = item;
                                        if (miny == -1) miny = item; else if (item < miny) miny = item;
                                        optionstr = optionstr + optionchar;
                                        pos++;
                                    }

                                    int lasttopic = topic; int lastitem = item;
                                    string isshu = "0";
                                    // Orientation compares how far topic and item move from the
                                    // first point to the last. First (3,1) and last (3,4) gives 0
                                    // < 3, so isshu is "1" and the left edge is recorded;
                                    // otherwise isshu is "0" and the right edge is used. Each
                                    // entry reads "item,x,height-bottom,page,isshu|".
                                    if (System.Math.Abs(lasttopic - firsttopic) < System.Math.Abs(lastitem - firstitem))
                                    {  //横排
                                        isshu = "1";
                                        skgtxtwz = string.Format("{0}{1},{2},{3},{4},{5}|", skgtxtwz, kgtcnt, left, height - bottom, iPagenum.ToString(), isshu);
                                    }
                                    else
                                    {  //纵排
                                        isshu = "0";
                                        skgtxtwz = string.Format("{0}{1},{2},{3},{4},{5}|", skgtxtwz, kgtcnt, right, height - bottom, iPagenum.ToString(), isshu);
                                    }

                                    //以下是处理客观题选项分布信息
                                    if (kgtleftitem == 0) kgtleftitem = kgtcnt;
                                    // A new run takes its first item's options and type here, so
                                    // the mismatch test below never fires on the first item of a
                                    // run.
                                    if (leftoptionstr == "") leftoptionstr = optionstr;
                                    if (kgtleftflag == -1) kgtleftflag = kgtflag;

                                    // A change of option string or selection type closes the
                                    // previous run at kgtcnt - 1. E.g. items 1-5 are "ABCD" with
                                    // type 0 and item 6 is "ABC": skgtxx gets "1_5_ABCD_0|" and a
                                    // new run starts at 6.
                                    if (optionstr != leftoptionstr || kgtflag != kgtleftflag)
                                    {
                                        kgtrightitem = kgtcnt - 1;
                                        skgtxx = string.Format("{0}{1}_{2}_{3}_{4}|", skgtxx, kgtleftitem, kgtrightitem, leftoptionstr, kgtleftflag);
                                        kgtleftitem = kgtcnt;
                                        kgtleftflag = kgtflag;
                                        leftoptionstr = optionstr;
                                    }



                                    // Type 0 writes xzlx "0" and any other type writes "1". kgtbh,
                                    // dawz and xtth take kgtcnt and xzfw takes the letters. ON
                                    // DUPLICATE KEY UPDATE makes a rerun update the type and
                                    // options of an existing row.
                                    if (kgtflag == 0)
                                    {
                                        subsql2 = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,xzfw) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}') ON DUPLICATE KEY UPDATE xzlx = '{5}',xzfw = '{8}'",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kgtcnt.ToString(), kgtcnt, "0", "1", kgtcnt.ToString(), optionstr);
                                        kgt_sel.Add("0");
                                    }
                                    else
                                    {
                                        subsql2 = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,xzfw) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}') ON DUPLICATE KEY UPDATE xzlx = '{5}',xzfw = '{8}' ",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kgtcnt.ToString(), kgtcnt, "1", "1", kgtcnt.ToString(), optionstr);
                                        kgt_sel.Add("1");
                                    }
                                    //插入SQL语句到List里面
                                    if (iab == 2) //只传4题时第2面的客观题信息
                                    {
                                        // When iab is 2, rows are kept only for the first two
                                        // pages (iPageId 0 and 1). kgtcnt and kgt_sel still count
                                        // items on every page, so numbering stays continuous.
                                        if (iPageId < 2)
                                        {
                                            sqls.Add(subsql2);
                                        }

                                    }
                                    else
                                    {
                                        sqls.Add(subsql2);
                                    }

                                }
                                else if (LoadDll.GetUsedByOmrinfoId(id) == DefOmrType.TYPE_SCORE_ZGTDMZK)
                                {   //如果客观题准备做下一个小样，则将下一个小样题号赋值并清空
                                    // A score block closes any open objective run at the current
                                    // kgtcnt and resets the run, so the next objective item starts
                                    // a new one.
                                    if (kgtrightitem < kgtleftitem)
                                    {
                                        kgtrightitem = kgtcnt;
                                        skgtxx = string.Format("{0}{1}_{2}_{3}_{4}|", skgtxx, kgtleftitem, kgtrightitem, leftoptionstr, kgtleftflag);
                                        kgtleftitem = 0;
                                        leftoptionstr = "";
                                        kgtleftflag = -1;

                                    }
                                    kgtcnt++;
                                    iOmrScorecnt++;  //分数+1
                                    kgtflag = 3;//赋值客观题类型为3
                                    kgt_sel.Add("3");

                                    top = left = bottom = right = 0;

                                    StringBuilder subjective = new StringBuilder(200);
                                    // GetOmrScore fills dmff and dbcc. dmff is written as the full
                                    // mark (mffs, STMF and DFDFS) and dbcc as xzfw.
                                    LoadDll.GetOmrScore((ushort)id, subjective, ref dmff, ref dbcc);


                                    // Score items have their own numbering: the third score block
                                    // gets id 3 and title 主观题3, whatever kgtcnt is.
                                    int omrscoreid = iOmrScorecnt;
                                    string omrscoreitle = string.Format("主观题{0}", iOmrScorecnt);
                                    double omrscorevalue = dmff;
                                    string omrscorevalley_msg = "";


                                    subsql2 = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,xzfw,mffs) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}') ON DUPLICATE KEY UPDATE xzlx = '{5}',xzfw = '{8}',mffs = '{9}'",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kgtcnt.ToString(), kgtcnt,
                                        "3", omrscoreid.ToString(), omrscoreitle, dbcc.ToString(), dmff);

                                    
                                    // Adds a subjective-question row with a single scoring point
                                    // whose name and score repeat the title and the full mark.
                                    // Unlike the kgtxxb rows it is a plain insert, with STMF
                                    // written unquoted.
                                    string subsql3 = string.Format("insert {0}.t_{1}_zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{2}','{3}','{4}',{5},'{6}','{7}','{4}','{5}')",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, omrscoreid, omrscoreitle, omrscorevalue, omrscorevalley_msg, "1");

                                    if (iab == 2) //只传4题时第2面的客观题信息
                                    {
                                        if (iPageId < 2)
                                        {

                                            sqls.Add(subsql2);
                                            sqls.Add(subsql3);
                                        }

                                    }
                                    else
                                    {

                                        sqls.Add(subsql2);
                                        sqls.Add(subsql3);
                                    }

                                }
                                else if (LoadDll.GetUsedByOmrinfoId(id) == DefOmrType.TYPE_JUKU_SELQ)
                                {   //如果客观题准备做下一个小样，则将下一个小样题号赋值并清空
                                    // Closes an open objective run exactly as a score block does.
                                    if (kgtrightitem < kgtleftitem)
                                    {
                                        kgtrightitem = kgtcnt;
                                        skgtxx = string.Format("{0}{1}_{2}_{3}_{4}|", skgtxx, kgtleftitem, kgtrightitem, leftoptionstr, kgtleftflag);
                                        kgtleftitem = 0;
                                        leftoptionstr = "";
                                        kgtleftflag = -1;

                                    }
                                    kgtcnt++;
                                    // iKsxxCnt numbers bank-selection blocks separately and goes
                                    // into xtth, while kgtcnt gives kgtbh. xzlx is "2" and xzfw
                                    // holds the concatenated letters.
                                    iKsxxCnt++;

                                    kgtflag = 2;//赋值客观题类型为2
                                    kgt_sel.Add("2");
                                    int pos = 0;
                                    top = left = bottom = right = 0;
                                    string ksxxstr = "";


                                    while ((ivalue = LoadDll.GetNextOmrPointId((ushort)id, pos)) > 0)
                                    {
                                        iresult = LoadDll.GetOmrPointInfo((ushort)ivalue, ref topic, ref item, ref optionchar);

                                        LoadDll.GetBlockPos((ushort)ivalue, ref left, ref top, ref right, ref bottom);

                                        ksxxstr = ksxxstr + optionchar;
                                        pos++;
                                    }
                                    subsql2 = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,xzfw) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}') ON DUPLICATE KEY UPDATE xzlx = '{5}',xzfw = '{8}'",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, kgtcnt.ToString(), kgtcnt,
                                        "2", "1", iKsxxCnt.ToString(), ksxxstr);
                                    //插入SQL语句到List里面
                                    if (iab == 2) //只传4题时第2面的客观题信息
                                    {
                                        if (iPageId < 2) sqls.Add(subsql2);
                                    }
                                    else
                                    {

                                        sqls.Add(subsql2);
                                    }

                                }
                                break;
                            case 5: //图像区域块
                                // An image area's rectangle is flipped to height-based y and
                                // normalised so that x1 <= x2 and y1 <= y2. E.g. height 2000, top
                                // 100 and bottom 400 give y1 1600 and y2 1900.
                                txtvalue = 0; txtno = 0; txttype = 0;
                                LoadDll.GetTxtInfoById((ushort)id, ref txtno, ref txttype, ref txtvalue);
                                LoadDll.GetBlockPos((ushort)id, ref left, ref top, ref right, ref bottom);
                                int y1 = height - bottom;
                                int y2 = height - top;
                                int x1 = left;
                                int x2 = right;
                                if (right < left)
                                {
                                    x1 = right; x2 = left;
                                }
                                if (height - top < height - bottom)
                                {
                                    y1 = height - top;
                                    y2 = height - bottom;
                                }

                                // The area text reads "pageid:x1;y1;x2;y2;width;height;1" and uses
                                // the page id, not the page number used in the other position
                                // strings.
                                string txt_area = string.Format("{0}:{1};{2};{3};{4};{5};{6};1", iCurPageId, x1, y1, x2, y2, width, height);
                                if (getpara.sqyyhms == "2")
                                {
                                    // txttype below 2 goes to zgt_xmlsqls with txtno as both QYID
                                    // and QYMC. Other types go to jsq_xmlsqls with ids from
                                    // iSubKGT and the name 卷首区. replace into overwrites any
                                    // existing row with the same key.
                                    if (txttype < 2)
                                    {

                                        iTxtCnt = iTxtCnt + 1;

                                        string subsql = string.Format("replace into {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, txtno, txt_area);
                                        zgt_xmlsqls.Add(subsql);
                                    }
                                    else
                                    {

                                        iSubKGT = iSubKGT + 1;

                                        string subsql = string.Format("replace into {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'卷首区','{4}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, iSubKGT, txt_area);
                                        jsq_xmlsqls.Add(subsql);

                                    }
                                }
                                else if (getpara.sqyyhms == "1")
                                {
                                    if (txttype < 2)
                                    {

                                        iTxtCnt = iTxtCnt + 1;
                                        string subsql = string.Format("replace into {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, txtno, txt_area);
                                        // Mode "1" builds the same statements but drops them when
                                        // slzxms is "2" or "3", while iTxtCnt and iSubKGT still
                                        // advance. Any other sqyyhms value adds no area statement.
                                        if (getpara.slzxms != "2" && getpara.slzxms != "3")
                                        {

                                            zgt_xmlsqls.Add(subsql);
                                        }
                                    }
                                    else
                                    {

                                        iSubKGT = iSubKGT + 1;
                                        string subsql = string.Format("replace into {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'卷首区','{4}')",getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, iSubKGT, txt_area);
                                        if (getpara.slzxms != "2" && getpara.slzxms != "3")
                                        {

                                            jsq_xmlsqls.Add(subsql);
                                        }

                                   }
                                }

                                break;
                        }
                        // iCnt advances for every block, including block types that no case
                        // handles.
                        iCnt = iCnt + 1;
                    }
                    //显示条码区
                    if (maxx != -1)
                    {

                        // Turns the page's topic/item range into a box padded by 50 and clamped to
                        // the page, with topics as x and items flipped by height as y. E.g. height
                        // 2000 and items 300 to 500 give y from 1450 to 1750. The box is appended
                        // as "page:minx;miny;maxx;maxy|".
                        left = height - maxy;//left
                        int right1 = height - miny;//right
                        miny = left - 50;
                        if (miny < 0) miny = 0;
                        maxy = right1 + 50;
                        if (maxy > height) maxy = height;
                        minx = minx - 50;
                        if (minx < 0) minx = 0;
                        maxx = maxx + 50;
                        if (maxx > width) maxx = width;

                        string blocktext = string.Format("{0}:{1};{2};{3};{4}|", iPagenum.ToString(), minx.ToString(), miny.ToString(), maxx.ToString(), maxy.ToString());
                        somrzbxx = somrzbxx + blocktext;
                    }



                    iPageId++;
                }

            }
            else
            {  //问题格式文件
                MessageBox.Show("格式文件里没有正确的格式定义!", "错误");
            }
            // ysqftsl counts areas of type below 2 even when mode "1" dropped their SQL. ikgtsl1
            // is the total item count.
            ysqftsl = iTxtCnt;
            ikgtsl1 = kgtcnt;
            // Closes a run still open after the last page, using kgtcnt as its last item.
            if (kgtrightitem < kgtleftitem)
            {
                kgtrightitem = kgtcnt;
                skgtxx = string.Format("{0}{1}_{2}_{3}_{4}|", skgtxx, kgtleftitem, kgtrightitem, leftoptionstr, kgtleftflag);
            }


            return sqls;

        }

        #endregion



        #region 检查子文件

        /// <summary>
        /// Resets GlobalX, then registers every text region of every sub and page with it. Kind 0
        /// regions carry the score from their OCR definition and kind 1 regions carry selectid.
        /// Returns false only in mode "1", and only after showing a message, when a kind 0 region
        /// has no OCR definition.
        /// </summary>
        private bool checksubfile(string ssubfile)
        {
            GlobalX.InitSelManage();
            string subfilepath = "";
            string allmessage = "";
            int itxtid = 0;
            int itemp = 0;
            int iCurPageId;
            int iCurSubId;
            int iPageId = 0;
            int iSubId = 0;
            byte outid = 0;
            byte txtkind = 0;
            byte regcnt = 0;
            byte used = 0;
            byte score = 0;

            ushort selectid = 0;
            subfilepath = ssubfile;
            int iresult = LoadDll.ReadSubFile(subfilepath);
            while ((iCurSubId = LoadDll.GetNextSubId(iSubId)) > 0)
            {
                while ((iCurPageId = LoadDll.GetNextPageId((byte)iCurSubId, iPageId)) > 0)
                {
                    itemp = 0;
                    while ((itxtid = LoadDll.GetNextTxtId((byte)iCurPageId, itemp)) > 0)
                    {
                        // Fills the region's output number, its kind, and an id that is used as
                        // the OCR id for kind 0 and as the selection id for kind 1.
                        LoadDll.GetTxtInfoById((ushort)itxtid, ref outid, ref txtkind, ref selectid);
                        if (txtkind == 0)
                        {
                            allmessage = string.Format("输出区域号{0:D2}", outid);
                            iresult = LoadDll.GetOcrInfoA(selectid, ref regcnt, ref used, ref score);
                            if (iresult < 0)
                            {
                                if (getpara.sqyyhms == "1")//判断分数区准考证明版
                                { allmessage = string.Format("输出区域号{0:D2}未找到相对应的分数OCR定义", outid); MessageBox.Show(allmessage); return false; }
                            }

                            GlobalX.AddSelItemA((ushort)itxtid, outid.ToString(), score, 0, 0);

                        }
                        else if (txtkind == 1)
                        {
                            GlobalX.AddSelItemA((ushort)itxtid, outid.ToString(), 0, 1, selectid);
                        }
                        itemp++;
                    }
                    iPageId++;
                }
                iSubId++;
            }

            return true;
        }

        #endregion


        #region 文件操作相关函数
        /// <summary>
        /// 读取图像文件
        /// </summary>
        private static byte[] ReadImageFile(string img)
        {
            // Sizes the array from FileInfo.Length and fills it with a single Read call.
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(img);
            byte[] b = new byte[fileInfo.Length ];
            System.IO.FileStream fs = new System.IO.FileStream(img, FileMode.Open, FileAccess.Read);
            fs.Read(b, 0, b.Length);
            fs.Close();
            GC.ReRegisterForFinalize(fileInfo);
            GC.ReRegisterForFinalize(fs);
            return b;
        }
        #endregion






        #region 接收好服务器端的数据
        /// <summary>
        /// Loops reading frames from _nws until the peer closes (Read returns 0), a read throws, or
        /// the last file is acknowledged. Any other exception is logged and the loop continues.
        /// </summary>
        private void ReceiveMsg()
        {
            // Turns off the WinForms cross-thread check for the whole process, so controls touched
            // from this loop do not raise that exception.
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

            int count =0;
            byte[] datatmp = new byte[4];
            byte[] data;
            bool exitflag = false;
            while (true)
            {
                if (exitflag) break; //退出循环

                try
                {

                    // Each pass reads into a fresh buffer of _maxPacket bytes, and only its first
                    // byte is examined as the frame type.
                    data = new byte[_maxPacket];

                    try
                    {
                        count = _nws.Read(data, 0, data.Length);

                        if (count == 0)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        string s1 = "读数据失败" + ex.Message;
                        gvar.writelog(s1);
                        break;
                    }

                    switch (data[0])
                    {
                        //接收第一帧(命令帧)
                        case 1:

                            // Frame 1 asks for the next file. Files are taken from the end of
                            // filepaths, and an entry is removed only after a success frame or
                            // when its file is missing.
                            _cmdBuff[0] = 2;  //发送第二帧(开始传文件帧)

                            if (filepaths.Count > 0)
                            {
                                string s = filepaths[filepaths.Count - 1];
                                string[] sl = s.Split(' ');
                                s = "";
                                //合并图像路径之间空格【space】
                                int i = 3;
                                // An entry holds three space-separated fields followed by a path
                                // that may contain spaces. E.g. "a b c D:\my scans\1.jpg" splits
                                // into five parts, and parts 3 onward rejoin as "D:\my
                                // scans\1.jpg". An entry with fewer than four parts throws here,
                                // and the outer catch logs it.
                                for (i = 3; i < sl.Length - 1; i++)
                                {
                                    s = s + sl[i] + " ";
                                }
                                s = s + sl[i];
                                if (System.IO.File.Exists(s))
                                {
                                    buffer = ReadImageFile(s);    //从文件中读取数据                      
                                    len = buffer.Length;
                                    // The reply is type 2, then a 4-byte length from
                                    // gvar.ConvertIntToByteArray, then the UTF-16 text
                                    // "path;length;f0;f1;f2;". _cmdBuff must hold 5 plus that
                                    // length in bytes. The file bytes stay in buffer until frame
                                    // 2.
                                    string smsg = string.Format("{0};{1};{2};{3};{4};",s, len.ToString(), sl[0], sl[1], sl[2]);
                                    byte[] tempdata1 = System.Text.Encoding.Unicode.GetBytes(smsg);
                                    int l = tempdata1.Length;

                                    //转换文件大小

                                    gvar.ConvertIntToByteArray(l, ref datatmp);


                                    //发送文件
                                    System.Array.Copy(datatmp, 0, _cmdBuff, 1, 4);
                                    System.Array.Copy(tempdata1, 0, _cmdBuff, 5, l);
                                    senddata(_cmdBuff, 5 + l);

                                }
                                else
                                {

                                    gvar.writelog(s + "文件不存在");

                                    //扫描仪删除错误数据
                                    if (filepaths.Count > 0)
                                    {
                                        // A missing file is dropped and frame 1 is sent, so the
                                        // exchange moves on to the next entry.
                                        int j = filepaths.Count - 1;
                                        filepaths.RemoveAt(j);


                                        _cmdBuff[0] = 1;
                                        senddata(_cmdBuff, 1);

                                    }

                                }

                                // curbmh and curfilename are set even when the file was missing.
                                curbmh = sl[2];//当前考生编号


                                curfilename = s;
                            }
                            break;
                        //接收第二帧(开始传文件命令)
                        case 2:
                            //发送文件数据
                            _nws.Write(buffer, 0, buffer.Length);

                            break;
                        //接收第三帧(文件传输成功)
                        case 3:

                            //从文件表中删除该文件
                            if (filepaths.Count > 0)
                            {
                                // Frame 3 confirms the current file, which is removed. If none
                                // remain, frame 4 is sent, the stream is closed and the loop ends;
                                // otherwise frame 1 starts the next file.
                                int j = filepaths.Count - 1;
                                filepaths.RemoveAt(j);

                                if (filepaths.Count == 0)
                                {
                                    _cmdBuff[0] = 4;
                                    senddata(_cmdBuff, 1);
                                    _nws.Close();//关闭当前服务器连接
                                    exitflag = true;
                                }
                                else
                                {
                                    _cmdBuff[0] = 1;
                                    senddata(_cmdBuff, 1);
                                }
                            }
                            break;
                        //传文件失败，重发
                        case 4:
                            // Frame 4 means a failed transfer. Because nothing was removed,
                            // sending frame 1 retries the same last entry.
                            gvar.writelog("数据发送失败，重新发送");
                            if (filepaths.Count > 0)
                            {
                                _cmdBuff[0] = 1;
                                senddata(_cmdBuff, 1);
                            }
                            break;
                        
                        //服务器更新记录有误
                        case 6:
                            string s5 = "服务器更新记录有误";
                            gvar.writelog(s5);
                            break;
                        //服务器接收文件数有误
                        case 7:

                            string s6 = "服务器接收文件数有误";
                            gvar.writelog(s6);
                            break;
                        //服务器正在准备，扫描仪应该进入等待状态
                        case 5:
                            // Frame 5 means the server is preparing; nothing is sent and the loop
                            // waits for the next frame.
                            break;
                        default://捡到不是我的数据

                            string s2 = "从服务器接收不识别的数据";

                            // Unknown data is logged as ASCII with trailing zero bytes trimmed,
                            // then frame 1 is sent again if files remain.
                            string s3 = System.Text.Encoding.ASCII.GetString(data);

                            s2 = s2 + s3.TrimEnd('\0');

                            gvar.writelog(s2);
                            if (filepaths.Count > 0)
                            {
                                _cmdBuff[0] = 1;
                                senddata(_cmdBuff, 1);
                            }

                            break;
                    }
                }
                catch (Exception tt)
                {
                    gvar.writelog("接收线程出错" + tt.Message);
                }
            }
        }
        #endregion

        #region 向发送发送数据
        /// <summary>
        /// Writes the first len bytes of data and returns false on any exception instead of
        /// throwing. The calls in ReceiveMsg ignore the result.
        /// </summary>
        private bool senddata(byte[] data, int len)
        {
            try
            {
                _nws.Write(data, 0, len);
            }
            catch (Exception s)
            {
                return false;
            }
            return true;

        }
        #endregion

        /// <summary>
        /// Counts the zgtxxb rows for the current exam and subject by posting DES-encrypted SQL
        /// with encryption=1. Returns 0 when the server reports failure (after showing msg) or when
        /// JS does not parse. Network and JSON errors are not caught here and reach the caller.
        /// </summary>
        private int getzgtcnt()
        {
            int num = 0;
            smysql = string.Format("select count(*) as  JS from {0}.t_{1}_zgtxxb where kmdm = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            smysql = getpara.DES(smysql, "CHANGEME");
            spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {

                // JS is read from the first result row; an empty result array throws here.
                Newtonsoft.Json.Linq.JObject subObj = (Newtonsoft.Json.Linq.JObject)resultarr[0];
                string sts = subObj["JS"].ToString();
                int.TryParse(sts, out num);

            }
           
            return num;
        }
        /// <summary>
        /// Same steps as getzgtcnt, counting rows in txqyxxb, the table the area statements in
        /// zgt_xmlsqls and jsq_xmlsqls write to.
        /// </summary>
        private int gettxqycnt()
        {
            int num = 0;
            smysql = string.Format("select count(*) as  JS from {0}.t_{1}_txqyxxb where kmdm = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            smysql = getpara.DES(smysql, "CHANGEME");
            spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {

                Newtonsoft.Json.Linq.JObject subObj = (Newtonsoft.Json.Linq.JObject)resultarr[0];
                string sts = subObj["JS"].ToString();
                int.TryParse(sts, out num);

            }
           
            return num;
        }
        /// <summary>
        /// Reads the subject's rows from gsdyxxb into itxsl, itxzs, sDKGTXTWZ, sDKGTXX and sDTKEWM;
        /// when there are several rows, the last one wins. Any exception is swallowed, and itxsl is
        /// returned as far as it got, which is 0 if the failure came before parsing.
        /// </summary>
        private int getgstx()
        {
        try
        {
            itxsl = 0;
            itxzs = 0;
            sDKGTXTWZ = "";
            sDKGTXX = "";
            sDTKEWM = "";

            smysql = string.Format("select * from {0}.t_{1}_gsdyxxb  where KMDM = '{2}'", getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm);
            surl = string.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            smysql = getpara.DES(smysql, "CHANGEME");
            spostString = string.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = System.Text.Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = System.Text.Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;
            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as Newtonsoft.Json.Linq.JObject;
            resultarr = (Newtonsoft.Json.Linq.JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres != "True")
            {
                MessageBox.Show(smsg);
            }
            else
            {
                Newtonsoft.Json.Linq.JObject subObj;
                for (int i = 0; i < resultarr.Count; i++)
                {
                    subObj = (Newtonsoft.Json.Linq.JObject)resultarr[i];
                    string sts = subObj["TXSL"].ToString();
                    itxsl = Convert.ToInt32(sts);
                    itxzs = Convert.ToInt32(subObj["TXZS"].ToString());
                    // TXSL 4 together with TXZS 1 sets iab to 2, which makes ReadSubFormat keep
                    // objective and score rows from the first two pages only. Nothing here sets
                    // iab back to another value.
                    if (itxsl == 4 && itxzs == 1)
                    {
                        iab = 2;
                    }
                    sDKGTXTWZ = subObj["KGTXTWZ"].ToString();
                    sDKGTXX = subObj["KGTXX"].ToString();
                    sDTKEWM = subObj["DTKEWM"].ToString();

                }

            }
        }
        catch
        {
        }

        return itxsl;
    }
    }
}
