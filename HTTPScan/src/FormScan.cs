/*
 * Scans answer sheets, reads exam numbers and subjects from them, and matches them against a
 * candidate list fetched from a web service. button1_Click pulls page pairs from the scanner into
 * dataGridView1 rows and queues each row index in listindex for a thread running FunRegKsh. The
 * recognition methods (ProcRecvDataRegMode, ProcRecvDataRegMode4, ProcRecvDataRegOMR) read results
 * from the LoadDll engine, fill the row's cells and call findkshinkslb. initkslb fills
 * dataGridView2 with candidates by posting SQL to webService_select.do and parsing the JSON {res,
 * msg, result} reply. Every query method reuses the same WebClient and the same request and
 * response fields, so each call overwrites the last one's values. FormScan_Load must load the
 * format file into the engine before scanning starts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using HTTPScan;
using ZXing;

namespace HTTPScan
{
    public partial class FormScan : Form
    {
        /// <summary>
        /// Block type value from GetNextBlockId that selects the OCR branch in ProcRecvDataRegMode.
        /// </summary>
        private const int DEF_OCR = 10;
        internal static string KGTSBFS = "";
        /// <summary>
        /// Request and response scratch fields shared by initkslb, getsmzt and getkmbyewm. smysql
        /// first holds the SQL text and, when encryption is on, its DES output.
        /// </summary>
        private string smysql = "";
        private string surl = "";
        private string spostString = "";
        private string srcString = "";
        private string jsonStr = "";
        private string sres = "";
        private string smsg = "";
        private byte[] bpostData;
        private byte[] bresponseData;
        /// <summary>
        /// One client serves every query in this form, and each request adds the Content-Type
        /// header again before posting.
        /// </summary>
        private WebClient webClient = new WebClient();
        /// <summary>
        /// The last parsed reply and its "result" array. Each query replaces both.
        /// </summary>
        private JObject JO;
        private JArray resultarr;
        /// <summary>
        /// Fixed 3 MiB buffer that GetBlockImg fills. The MemoryStream built over it spans the
        /// whole buffer, not only the ibuflength bytes that were written.
        /// </summary>
        private byte[] bImgBuf = new byte[3 * 1024 * 1024];
        /// <summary>
        /// Set by GetCodeInfo through ref. Because it is a field, its value carries over from one
        /// sheet to the next, and ProcRecvDataRegMode4 also reads it.
        /// </summary>
        private byte Code_Use = 0;
        /// <summary>
        /// When it equals 2, a page list of "3,4," is rewritten as "1,2,".
        /// </summary>
        private int iab = 0;
        /// <summary>
        /// Set to 1 when initkslb loads the list with ihdksk == 0, and reset to 0 when the list
        /// query fails. While it is 1, the recognition methods call findkshinkslb even if
        /// dataGridView2 is empty.
        /// </summary>
        private int iinitksk = 0;
        private int ikeytype = 0;
        private int izgtws = 0;
        private int izgtxsws = 0;
        /// <summary>
        /// 12-digit yyMMddHHmmss stamp taken once per scan run and built into each image name.
        /// </summary>
        private string sTime = "";
        /// <summary>
        /// Recognition thread. button1_Click starts it only while the field is null, and after the
        /// scanner closes it waits for the field to become null again.
        /// </summary>
        private Thread _ThreadFunRegKsh = null;
        private Thread _ThreadFunSmsg = null;
        /// <summary>
        /// Row indexes (as strings) waiting for recognition. The scan loop polls this list to learn
        /// when a row has been processed.
        /// </summary>
        private List<string> listindex = new List<string>();
        private List<string> listindex_zennerix = new List<string>();
        /// <summary>
        /// Subject codes whose candidates are already in dataGridView2. initkslb checks it so the
        /// same subject is not loaded twice.
        /// </summary>
        private List<string> lskminit = new List<string>();

        public FormScan()
        {
            InitializeComponent();
        }

        //处理扫描
        private Int32 ProcRecvDataRegMode(Int32 irowindex)
        {
            // Reads one scanned sheet's recognition results from the engine for row irowindex. It
            // walks template sides A and B, takes the exam number from OMR, barcode or OCR blocks,
            // takes page numbers and a subject from barcode or QR codes, and writes all of these
            // to the row.
            Int32 i;

            Int32 tmpScan_Pageid;
            Int32 tmpPageNum;

            Int32 iomriid;
            Byte m_nomrtype = 0;
            StringBuilder outfield = new StringBuilder();
            StringBuilder omr_id = new StringBuilder();
            string stxm = "";
            string ssxj = "1";
            string kmdm = "";
            string tmp1 = "";
            string tmp2 = "";
            Int32 iomrsublen;
            Int32 iu;
            Int32 iiu = 1;
            Int32 ibuflength;
            Byte tmpoptype = 0, tmpbegin_pos = 0, tmpend_pos = 0;
            string ssm_pagenum = "";

            string ssksh_kmdm = "";

            int ipageid;

            ipageid = LoadDll.GetScanIndex();

            //遍历注册模板
            for (char tmp_char = 'A'; tmp_char < 'C'; tmp_char++)
            {
                // Only 'A' and 'B' are visited. For 'B' only the page number is added before the
                // break, so blocks are read from side A alone.
                tmpScan_Pageid = LoadDll.GetRegTable(tmp_char);
                // A page id of zero or less shows an error and ends the loop. The row is still
                // filled from whatever was collected before it.
                if (tmpScan_Pageid <= 0)
                {
                    MessageBox.Show("获取表号错误！");
                    break;
                }

                tmpPageNum = LoadDll.GetPageNumberByPageId((Byte)(tmpScan_Pageid));


                // Each page number gets a trailing comma. For example, page 1 on A and page 2 on B
                // give "1,2,", the same format that scmp and the "3,4," test expect.
                ssm_pagenum = ssm_pagenum + tmpPageNum.ToString() + ",";

                if (tmp_char == 'B')
                {
                    break;
                }

                iomrsublen = LoadDll.GetSubIdByPageId(tmpScan_Pageid);

                iu = 0;
                iiu = 1;
                // Blocks are enumerated by index iu. GetNextBlockId returns the block id and
                // passes its type out through m_nomrtype, and the loop ends at the first id that
                // is not positive.
                while ((iomriid = LoadDll.GetNextBlockId(iu, (Byte)tmpPageNum, ref m_nomrtype)) > 0)
                {
                    // The block id as text, for the engine calls that take a StringBuilder.
                    omr_id.Clear(); omr_id.Append(iomriid);
                    // Type 3 is an OMR field. GetUsedByOmrinfoId tells what the field is used for,
                    // which decides where its text goes.
                    if (m_nomrtype == 3)
                    {
                        outfield.Clear();
                        LoadDll.GetRegResult(outfield,omr_id);
                        switch (LoadDll.GetUsedByOmrinfoId(iomriid))
                        {
                            case 4://准考证
                                ssksh_kmdm = ssksh_kmdm + outfield.ToString().Trim() + ",";
                                iiu++;
                                break;

                            case 6://班级
                                ssksh_kmdm = ssksh_kmdm + outfield.ToString().Trim() + ",";
                                iiu++;
                                break;

                            case 1://试卷状态
                                if (outfield.ToString().Trim() == ".")
                                {
                               
                                }
                                break;

                            case 2:
                                if (outfield.ToString().Trim() == ".")
                                {
                                    
                                }
                                break;

                            // "." means nothing was marked, so KMBZ becomes "0"; otherwise the
                            // marked value is stored as-is.
                            case 7://科目标识
                                if (outfield.ToString().Trim() == ".")
                                {
                                    ssxj = "0";
                                }
                                else
                                {                          
                                    ssxj = outfield.ToString().Trim();

                                }
                                break;

                            // Builds the exam number one character per OMR block: "." becomes a
                            // space, and a longer result keeps its first character. For example,
                            // blocks "1", "." and "23" give "1 2".
                            case 3:
                                if (outfield.ToString().Trim() == ".")
                                    stxm += " ";
                                else if (outfield.ToString().Length > 1)
                                    stxm += outfield.ToString().Trim().Substring(0, 1);
                                else
                                    stxm += outfield.ToString().Trim();
                                break;

                        }
                    }
                    else if (m_nomrtype == 6)
                    {
                        LoadDll.GetRegResult(outfield, omr_id);                          

                        stxm = outfield.ToString().Trim();
                        // When the engine returned fewer than two characters, the block image is
                        // decoded again, first with ZXing and, if that finds nothing, with ZBar.
                        if (stxm.Length < 2)
                        {                  
                            ibuflength = LoadDll.GetBlockImg(bImgBuf, omr_id);
                            // Writes the block image to a fixed file on drive C before decoding.
                            LoadDll.Save_File("c:\\code.jpg", bImgBuf, ibuflength);
                            System.IO.MemoryStream stream = new System.IO.MemoryStream(bImgBuf);                          
                            System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream);

                            // Any exception from loading or decoding is caught here, and stxm
                            // keeps the engine's text.
                            try
                            {
                                BarcodeReader reader = new BarcodeReader();
                                reader.Options.CharacterSet = "UTF-8";
                                ZXing.Result result = reader.Decode(bitmap);
                                if (result != null)
                                {
                                    stxm = result.Text.ToString();
                                }
                                else
                                {
                                    // The ZBar scanner is disposed in the finally block, and only
                                    // the first symbol's data is used.
                                    ZBar.ImageScanner scanner = new ZBar.ImageScanner();  
                                    try  
                                    {  
                                        List<ZBar.Symbol> symbols = new List<ZBar.Symbol>();  
                                        symbols = scanner.Scan(bitmap);  
                                        if (symbols != null && symbols.Count>0)  
                                        {  
                                            stxm = symbols[0].Data.ToString();  
                                        }  
                                    }  
                                    finally  
                                    {  
                                        if (scanner != null) ((IDisposable)scanner).Dispose();  
                                    }  
                                }
                            }
                            catch
                            {                             

                            }
                            stream.Close();

                        }


                        // Reads the code's purpose (Code_Use) and its 1-based, inclusive begin and
                        // end positions for the exam number inside the code.
                        LoadDll.GetCodeInfo((UInt16)iomriid, ref tmpoptype, ref Code_Use, ref tmpbegin_pos, ref tmpend_pos);
                        // Code_Use 3 means the code holds the exam number, a 3-character subject
                        // code and a final page digit i, which gives pages 2i-1 and 2i. With begin
                        // 1 and end 8, the code "12345678" + "101" + "1" gives kmdm "101", pages
                        // "1,2," and exam number "12345678".
                        if (Code_Use == 3)
                        {
                            // Cutting happens only when the code is longer than the exam number
                            // field. Otherwise stxm stays whole and tmp1 stays empty, and the
                            // empty tmp1 then becomes the page list further down.
                            if (tmpend_pos - tmpbegin_pos + 1 < stxm.Length)
                            {
                                if (tmpbegin_pos == 1)
                                {
                                    if (tmpend_pos - tmpbegin_pos + 1 < stxm.Length)
                                    {
                                        // A last character that is not a digit throws here. The
                                        // catch then leaves tmp1, kmdm and stxm as they were
                                        // before the failing step.
                                        try
                                        {
                                            i = Convert.ToInt32(stxm.Substring(stxm.Length - 1, 1));
                                            tmp1 = string.Format("{0},{1},", (i * 2 - 1), (i * 2));
                                            kmdm = stxm.Substring(stxm.Length - 4, 3);
                                            stxm = stxm.Substring(tmpbegin_pos - 1, tmpend_pos - tmpbegin_pos + 1);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                else if (tmpbegin_pos == 4)
                                {
                                    // With begin 4 the subject code is the first three characters.
                                    // For example, "101" + "12345678" + "2" gives kmdm "101",
                                    // pages "3,4," and exam number "12345678".
                                    if (tmpend_pos - tmpbegin_pos + 1 < stxm.Length)
                                    {
                                        try
                                        {
                                            i = Convert.ToInt32(stxm.Substring(stxm.Length - 1, 1));
                                            tmp1 = string.Format("{0},{1},", (i * 2 - 1), (i * 2));
                                            kmdm = stxm.Substring(0, 3);
                                            stxm = stxm.Substring(tmpbegin_pos - 1, tmpend_pos - tmpbegin_pos + 1);
                                        }
                                        catch
                                        {

                                        }
                                    }
                                }
                            }
                        }
                        else if (Code_Use == 2)
                        {
                            // Code_Use 2 carries only the page digit. For example, a last digit of
                            // 3 gives "5,6,", and no subject is taken.
                            if (tmpend_pos - tmpbegin_pos + 1 < stxm.Length)
                            {
                                try
                                {
                                    i = Convert.ToInt32(stxm.Substring(stxm.Length - 1, 1));
                                    tmp1 = string.Format("{0},{1},", (i * 2 - 1), (i * 2));
                                    stxm = stxm.Substring(tmpbegin_pos - 1, tmpend_pos - tmpbegin_pos + 1);
                                }
                                catch
                                {

                                }
                            }
                        }
                        else if (Code_Use == 1)
                        {
                            // Code_Use 1 cuts out the exam number only when end is greater than
                            // begin and the code is longer than that span.
                            if (tmpend_pos > 0)
                            {
                                if (tmpend_pos > tmpbegin_pos)
                                {
                                    if (tmpend_pos - tmpbegin_pos + 1 < stxm.Length)
                                    {
                                        stxm = stxm.Substring(tmpbegin_pos - 1, tmpend_pos - tmpbegin_pos + 1);
                                    }
                                }
                            }
                        }
                    }
                    else if (m_nomrtype == 7)
                    {
                         // Type 7 is the answer-sheet QR code, decoded with ZXing only. If Decode
                         // returns null, reading Text throws inside the try and tmp2 keeps its
                         // earlier value.
                         ibuflength = LoadDll.GetBlockImg(bImgBuf, omr_id);
                         System.IO.MemoryStream stream = new System.IO.MemoryStream(bImgBuf);
                         System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream);
                         try
                         {
                             BarcodeReader reader = new BarcodeReader();
                             reader.Options.CharacterSet = "UTF-8";
                             ZXing.Result result = reader.Decode(bitmap);
                             tmp2 = result.Text.ToString();
                         }
                         catch
                         {

                         }
                         stream.Close();

                    }
                    else if (m_nomrtype == DEF_OCR)
                    {
                        Byte btAlgorithmType = 0;
                        Byte isTag = 0;
                        Byte icType = 0;
                        // Only OCR blocks whose isTag is 0 give the exam number. Since stxm is
                        // assigned, whichever qualifying block comes last wins.
                        LoadDll.GetOcrInfoA((UInt16)iomriid, ref btAlgorithmType, ref isTag, ref icType);
                        if (isTag == 0)
                        {
                            LoadDll.GetRegResult(outfield, omr_id);
                            stxm  = outfield.ToString();                          
                        }
                    }
                    iu++;

                }

                //处理左右规则，只要一个规则还能识别

                if (tmp_char == 'A')
                {
                    // A negative neighbour result for A's page ends the loop before B, so the page
                    // list holds only A's page, for example "1,".
                    if (LoadDll.GetNeighborByPageId(tmpPageNum) < 0)
                    {
                        break;
                    }
                }
            }

            // The confidence reported for side A is shown in TXKXD.
            Int32 iCredibility = LoadDll.GetCredibility('A'); //可信度
            dataGridView1.Rows[irowindex].Cells["TXKXD"].Value = iCredibility.ToString();         

          
            // When checkBox2 is checked, the recognized exam number does not overwrite the row's
            // sbksh cell.
            if (!checkBox2.Checked)
            {
                  dataGridView1.Rows[irowindex].Cells["sbksh"].Value = getpara.skhqz + stxm.Trim();
            }
            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "1";
            if ((iab == 2) && (ssm_pagenum == "3,4,"))
                ssm_pagenum = "1,2,";

            // With Code_Use 2 or 3, the page pair decoded from the barcode replaces the page
            // numbers read from the templates.
            if (Code_Use == 2)
            {
                ssm_pagenum = tmp1;
            }
            else if (Code_Use == 3)
            {
                ssm_pagenum = tmp1;
            }

            dataGridView1.Rows[irowindex].Cells["pagenum"].Value = ssm_pagenum;
            dataGridView1.Rows[irowindex].Cells["KMBZ"].Value = ssxj;
           
            // The subject is chosen in this order: a QR code looked up through getkmbyewm, then a
            // barcode subject under Code_Use 3. If neither applies, the subject cells are cleared.
            if (tmp2 != "")
            {             
               dataGridView1.Rows[irowindex].Cells["KMEWM"].Value = tmp2;

               string skmdm = getkmbyewm(tmp2);
               dataGridView1.Rows[irowindex].Cells["KMDM"].Value = skmdm;
               string skmmc = getkmmc(skmdm);
               dataGridView1.Rows[irowindex].Cells["KMMC"].Value = skmmc;
            }
            else if ((kmdm != "")&&(Code_Use==3))
            {             
                dataGridView1.Rows[irowindex].Cells["KMDM"].Value = kmdm;

                string skmmc = getkmmc(kmdm);
                dataGridView1.Rows[irowindex].Cells["KMMC"].Value = skmmc;
            }
            else
            {
                dataGridView1.Rows[irowindex].Cells["KMEWM"].Value = "";
                dataGridView1.Rows[irowindex].Cells["KMDM"].Value = "";
                dataGridView1.Rows[irowindex].Cells["KMMC"].Value = "";
            }


            // The candidate lookup runs only when candidates are loaded, or when initkslb has
            // flagged the list with iinitksk.
            if ((dataGridView2.RowCount > 0)||(iinitksk==1))            
                findkshinkslb(irowindex,0,0);

     

            // Lets the UI process pending events between sheets. The method always returns 0.
            Application.DoEvents();
            Thread.Sleep(1);
            return 0;

        }
       
        private Int32 ProcRecvDataRegMode4(Int32 irowindex,int irto=0)
        {
            // Takes the exam number from ReadRegedJsn.jsnKh instead of reading engine blocks.
            // Confidence is fixed at 100 and the pages are fixed at "1,2,".
            string strXm = ReadRegedJsn.jsnKh;

            string ssxj = "1"; 
            string kmdm = "";
            string tmp2 = "";
            string sstmp1 = "1,2,";
            

            int iCredibility = 100; //可信度
            dataGridView1.Rows[irowindex].Cells["TXKXD"].Value = iCredibility.ToString();

            if (!checkBox2.Checked)
            {
                dataGridView1.Rows[irowindex].Cells["sbksh"].Value = getpara.skhqz + strXm.Trim();
            }
            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "1";
            if ((iab == 2) && (sstmp1 == "3,4,"))
                sstmp1 = "1,2,";
           
            dataGridView1.Rows[irowindex].Cells["pagenum"].Value = sstmp1;
            dataGridView1.Rows[irowindex].Cells["KMBZ"].Value = ssxj;

            // tmp2 and kmdm are never assigned in this method, so this chain always ends in the
            // else branch and clears the subject cells.
            if (tmp2 != "")
            {
                dataGridView1.Rows[irowindex].Cells["KMEWM"].Value = tmp2;
                string skmdm = getkmbyewm(tmp2);
                dataGridView1.Rows[irowindex].Cells["KMDM"].Value = skmdm;
                string skmmc = getkmmc(skmdm);
                dataGridView1.Rows[irowindex].Cells["KMMC"].Value = skmmc;
            }
            else if ((kmdm != "") && (Code_Use == 3))
            {
                dataGridView1.Rows[irowindex].Cells["KMDM"].Value = kmdm;

                string skmmc = getkmmc(kmdm);
                dataGridView1.Rows[irowindex].Cells["KMMC"].Value = skmmc;
            }
            else
            {
                dataGridView1.Rows[irowindex].Cells["KMEWM"].Value = "";
                dataGridView1.Rows[irowindex].Cells["KMDM"].Value = "";
                dataGridView1.Rows[irowindex].Cells["KMMC"].Value = "";
            }

            if ((dataGridView2.RowCount > 0) || (iinitksk == 1))
                findkshinkslb(irowindex,2,irto);

            Application.DoEvents();
            Thread.Sleep(1);
            return 0;

        }


        bool kmExists(string sbkm)
        {
            // Exact, case-sensitive linear search of the configured subject codes.
            for (int i = 0; i < getpara.kmdm.Count; i++)
            {
                if (getpara.kmdm[i] == sbkm)
                    return true;
            }
            return false;
        }



        void initkslb(string sksh, string sbkm = "")
        {
            // When fjgk is "1", loading is handed to initkslb2 entirely.
            if (getpara.fjgk == "1")
            {
                initkslb2(sksh, sbkm);
                return;
            }

            if (sksh == "扫描图像无法识别")
                return;

            int sf = 0;
            bool requin = true;
            List<string> listkmdm = new List<string>();
            listkmdm.Clear();

            // With bkmhs on, the method returns if the subject is already loaded. For an exact
            // code this checks lskminit for an equal entry, and for a partial code it checks for
            // any entry containing it. With bkmhs off, only the current subject scurkmdm is ever
            // loaded.
            if (sbkm != "")
            {
                requin = kmExists(sbkm);
                if (getpara.bkmhs)
                {
                    if (requin)
                    {
                        for (int i = 0; i < lskminit.Count; i++)
                        {
                            if (sbkm == lskminit[i].ToString())
                            {
                                sf = 1;
                                return;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < lskminit.Count; i++)
                        {
                            if (lskminit[i].ToString().Contains(sbkm))
                            {
                                sf = 1;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    if (sbkm != getpara.scurkmdm)
                        return;
                }
             }

            if (sf == 1)
                return;

            // A partial code with bkmhs on expands to every configured code that contains it. For
            // example, "10" among "101", "102" and "201" gives "101" and "102". If none match, the
            // method returns.
            if ((getpara.bkmhs) && (!requin))
            {
                for (int i = 0; i < getpara.kmdm.Count; i++)
                {
                    if (getpara.kmdm[i].ToString().Contains(sbkm))
                    {
                        listkmdm.Add(getpara.kmdm[i].ToString());
                    }
                }

                if (listkmdm.Count == 0)
                    return;
            }


            string rksh = "";
            string zzdm = "";
            string kc = "";
            string xm = "";
            string zh = "";
            string bj = "";
            string smzt = "";

            // Cleared first, so a stale value cannot survive a query whose branch does not set it.
            getpara.scurkc = "";

            // An empty subject falls back to the current subject.
            if (sbkm == "")
            {
                sbkm = getpara.scurkmdm;
            }

            if (listkmdm.Count == 0)
            {
                listkmdm.Add(sbkm);
            }

            for (int j = 0; j < listkmdm.Count; j++)
            {         
                sbkm = listkmdm[j].ToString();
                zzdm = "";
                kc = "";

                // First query: the exam number's ZZDM and KC in that subject's table, whose name
                // is built as {database}.t_{exam}_{subject}_kmcjb.
                smysql = String.Format("select ZZDM,KC from {0}.t_{1}_{2}_kmcjb where ksh = '{3}'",
                                              getpara.strDatabase, getpara.scurksdm, sbkm, EscapeSqlValue(sksh));

                surl = String.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = String.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                // With encryption on, the SQL is replaced by its DES output and encryption=1 is
                // added to the form body.
                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "KEY_HERE");
                    spostString = String.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;

                // The reply is read as an object with "result" (an array of rows), "res" (the
                // string "True" on success) and "msg".
                JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];


                if (sres == "True")
                {
                    if (resultarr.Count != 0)
                    {
                        JObject Obj = (JObject)resultarr[0];
                        zzdm = Obj["ZZDM"].ToString();
                        kc = Obj["KC"].ToString();                       
                    }
                }

                // A row found with an empty ZZDM sets the global ismkzfw to 0, so this and every
                // later call use the query without a ZZDM filter.
                if ((resultarr.Count > 0) && (zzdm == ""))
                {
                    getpara.ismkzfw = 0;
                }

                string zzdmValue = EscapeSqlValue(zzdm);
                string kcValue = EscapeSqlValue(kc);

                // With ihdksk 0, every row whose smzt is not '0' is loaded and iinitksk is set.
                // Otherwise only rows with smzt '0' are loaded, filtered by ismkzfw: 0 no extra
                // filter, 1 same ZZDM, 2 same KC (ZZDM if KC is empty), 3 both ZZDM and KC.
                if (getpara.ihdksk == 0)
                {
                    iinitksk = 1;
                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt <> '0' ",
                                               getpara.strDatabase, getpara.scurksdm, sbkm);
                }
                else
                {
                    if (getpara.ismkzfw == 0)
                    {
                        smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' ",
                                                  getpara.strDatabase, getpara.scurksdm, sbkm);
                        // With ssllx "3", the filter narrows to the user's own zzdm or, if that is
                        // empty, to the FormMain2.szzdmofxq list text, which is placed directly
                        // after "in".
                        if (getpara.ssllx == "3")
                        {
                            if (getpara.scuruserzzdm != "")
                            {
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm = '{3}' ",
                                                          getpara.strDatabase, getpara.scurksdm, sbkm, getpara.scuruserzzdm);
                            }
                            else if ((getpara.scuruserzzdm == "") && (getpara.zzdmofxq.Count > 0))
                            {
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm in {3} ",
                                                          getpara.strDatabase, getpara.scurksdm, sbkm, FormMain2.szzdmofxq);
                            }
                        }
                    }
                    else
                    {
                        if (getpara.ismkzfw == 1)
                        {
                            smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and smzt = '0' ",
                                                      getpara.strDatabase, getpara.scurksdm, sbkm, zzdmValue);

                            if (getpara.ssllx == "3")
                            {
                                // The looked-up ZZDM is stored in getpara.scurzzdm, or the user's
                                // zzdm when one is set.
                                getpara.scurzzdm = zzdm;
                                if (getpara.scuruserzzdm != "")
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm = '{3}' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, getpara.scuruserzzdm);
                                    getpara.scurzzdm = getpara.scuruserzzdm;
                                }
                                else if ((getpara.scuruserzzdm == "") && (getpara.zzdmofxq.Count > 0))
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where smzt = '0' and zzdm in {3} and zzdm = '{4}' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, FormMain2.szzdmofxq, zzdmValue);
                                }
                            }
                        }
                        else if (getpara.ismkzfw == 2)
                        {

                            if (kc == "")
                            {
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and smzt = '0' ",
                                                          getpara.strDatabase, getpara.scurksdm, sbkm, zzdmValue);
                            }
                            else
                            {
                                getpara.scurkc = kc;
                                getpara.scurzzdm = zzdm;
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = '{3}' and smzt = '0' ",
                                                          getpara.strDatabase, getpara.scurksdm, sbkm, kcValue);
                            }

                            // A non-empty user zzdm replaces the looked-up ZZDM in the filter
                            // built just above.
                            if (getpara.scuruserzzdm != "")
                            {
                                if (kc == "")
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, getpara.scuruserzzdm);
                                }
                                else
                                {
                                    getpara.scurkc = kc;
                                    getpara.scurzzdm = getpara.scuruserzzdm;
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = '{3}' and zzdm = '{4}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, kcValue, getpara.scuruserzzdm);
                                }
                            }
                            else if ((getpara.scuruserzzdm == "") && (getpara.zzdmofxq.Count > 0))
                            {
                                if (kc == "")
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM in {3} and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, FormMain2.szzdmofxq);
                                }
                                else
                                {
                                    getpara.scurkc = kc;
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = '{3}' and zzdm in {4} and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, kcValue, FormMain2.szzdmofxq);
                                }
                            }

                        }
                        else if (getpara.ismkzfw == 3)
                        {
                            // Mode 3 stores the looked-up ZZDM first, then the user's zzdm
                            // overrides it when present.
                            getpara.scurzzdm = zzdm;
                            if (kc == "")
                            {
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and smzt = '0' ",
                                                          getpara.strDatabase, getpara.scurksdm, sbkm, zzdmValue);
                            }
                            else
                            {
                                getpara.scurkc = kc;
                                getpara.scurzzdm = zzdm;
                                smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and kc = '{4}' and smzt = '0' ",
                                                         getpara.strDatabase, getpara.scurksdm, sbkm, zzdmValue, kcValue);
                            }

                            if (getpara.scuruserzzdm != "")
                            {
                                getpara.scurzzdm = getpara.scuruserzzdm;
                                if (kc == "")
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM ='{3}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, getpara.scuruserzzdm);
                                }
                                else
                                {
                                    getpara.scurkc = kc;
                                    getpara.scurzzdm = getpara.scuruserzzdm;
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = '{3}' and zzdm = '{4}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, kcValue, getpara.scuruserzzdm);
                                }
                            }
                            else if ((getpara.scuruserzzdm == "") && (getpara.zzdmofxq.Count > 0))
                            {
                                if (kc == "")
                                {
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where ZZDM in {3} and zzdm = '{4}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, FormMain2.szzdmofxq, zzdmValue);
                                }
                                else
                                {
                                    getpara.scurkc = kc;
                                    smysql = String.Format("select KSH,XM,ZZDM,KC,ZH,BJ,SMZT from {0}.t_{1}_{2}_kmcjb where kc = '{3}' and zzdm in {4} and  zzdm = '{5}' and smzt = '0' ",
                                                              getpara.strDatabase, getpara.scurksdm, sbkm, kcValue, FormMain2.szzdmofxq, zzdmValue);

                                }
                            }

                        }

                    }
                }


                // Second query: posts the candidate SQL with the same encryption handling as the
                // first.
                surl = String.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
                spostString = String.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
                if (getpara.bencryption)
                {
                    smysql = getpara.DES(smysql, "KEY_HERE");
                    spostString = String.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
                }
              
                bpostData = Encoding.UTF8.GetBytes(spostString);
                webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                bresponseData = webClient.UploadData(surl, "POST", bpostData);
                srcString = Encoding.UTF8.GetString(bresponseData);
                jsonStr = srcString;

                JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as JObject;
                resultarr = (JArray)JO["result"];
                sres = (string)JO["res"];
                smsg = (string)JO["msg"];



                // A failed reply clears iinitksk, so recognition then calls findkshinkslb only if
                // dataGridView2 already has rows.
                if (sres != "True")
                {
                    iinitksk = 0;
                }
                else
                {
                    // Rows are appended and never cleared here, so several subjects pile up in one
                    // grid. SMZT goes to both smzt2 and column 7, column 4 shows the ZZDM name,
                    // and KMDM2 records which subject the row came from.
                    for (int i = 0; i < resultarr.Count; i++)
                    {                       
                        JObject o = (JObject)resultarr[i];
                        rksh = o["KSH"].ToString();
                        xm = o["XM"].ToString();
                        kc = o["KC"].ToString();
                        zh = o["ZH"].ToString();
                        bj = o["BJ"].ToString();
                        smzt = o["SMZT"].ToString();
                        zzdm = o["ZZDM"].ToString();

                        int n = dataGridView2.Rows.Add();
                        dataGridView2.Rows[n].Cells[0].Value = rksh;
                        dataGridView2.Rows[n].Cells[1].Value = xm;
                        dataGridView2.Rows[n].Cells[2].Value = kc;
                        dataGridView2.Rows[n].Cells[3].Value = zh;
                        dataGridView2.Rows[n].Cells[4].Value = getzzmc(zzdm);
                        dataGridView2.Rows[n].Cells[5].Value = bj;
                        dataGridView2.Rows[n].Cells["smzt2"].Value = smzt;
                        dataGridView2.Rows[n].Cells[7].Value = smzt;
                        dataGridView2.Rows[n].Cells["KMDM2"].Value = sbkm;
                    }

                    // A subject is marked as loaded only when rows came back, so an empty result
                    // is queried again on the next call.
                    if (resultarr.Count > 0)
                    {
                        lskminit.Add(sbkm);
                    }
                }

            }

        }


        string getsmzt(string sksh, string skm)
        {
            // Returns the smzt value for the exam number in subject skm, or "" when the query
            // fails or finds no row.
            string retstr = "";            
            smysql = String.Format("select smzt from {0}.t_{1}_{2}_kmcjb where ksh = '{3}'",
                                          getpara.strDatabase, getpara.scurksdm, skm, EscapeSqlValue(sksh));

            surl = String.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = String.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            if (getpara.bencryption)
            {
                smysql = getpara.DES(smysql, "KEY_HERE");
                spostString = String.Format("yhzh={0}&token={1}&sql={2}&encryption=1", getpara.strDbUser, getpara.stoken, smysql);
            }
         

            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            srcString = Encoding.UTF8.GetString(bresponseData);
            jsonStr = srcString;

            JO = Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr) as JObject;
            resultarr = (JArray)JO["result"];
            sres = (string)JO["res"];
            smsg = (string)JO["msg"];
            if (sres == "True")
            {
                if (resultarr.Count != 0)
                {
                    JObject Obj = (JObject)resultarr[0];
                    retstr = Obj["smzt"].ToString();
                }
            }
           
            return retstr;
        }

        private string getzzmc(string szzdm)
        {
            // Looks the name up through Formsjsb.getzzmc.
            return Formsjsb.getzzmc(szzdm);
        }

        private string getkmmc(string skmdm)
        {
            // getpara.kmdm and getpara.kmmc are parallel lists matched by index. An unknown code
            // gives "".
            int i = getpara.kmdm.IndexOf(skmdm);
            return i < 0 ? "" : getpara.kmmc[i];
        }

        //按答题卡二维码取科目
        private string getkmbyewm(string sewm)
        {
            string retstr = "";
            // Finds the subject whose DTKEWM equals the scanned QR text. This query is posted
            // without the encryption step, and "" is returned when nothing matches.
            smysql = String.Format("select KMDM from {0}.t_{1}_gsdyxxb where DTKEWM = '{2}'", getpara.strDatabase, getpara.scurksdm, EscapeSqlValue(sewm));
            surl = String.Format("{0}/CloudMarking/webService_select.do", getpara.strServerIp);
            spostString = String.Format("yhzh={0}&token={1}&sql={2}", getpara.strDbUser, getpara.stoken, smysql);
            bpostData = Encoding.UTF8.GetBytes(spostString);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
            bresponseData = webClient.UploadData(surl, "POST", bpostData);
            JO = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bresponseData)) as JObject;
            resultarr = (JArray)JO["result"];
            if ((string)JO["res"] == "True" && resultarr.Count != 0)
            {
                retstr = resultarr[0]["KMDM"].ToString();
            }
            return retstr;
        }

        //页码是否齐全
        private bool scmp(string spages, string sfullpages)
        {
            // Order does not matter, and empty entries from trailing commas are dropped. For
            // example, "2,1," and "1,2" compare equal, while duplicates do count: "1,1," differs
            // from "1,".
            List<string> l1 = new List<string>(spages.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            List<string> l2 = new List<string>(sfullpages.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            l1.Sort();
            l2.Sort();
            return string.Join(",", l1) == string.Join(",", l2);
        }

        //OMR答题卡识别：按FOM.ini取考号、客观题、主观题分数
        private Int32 ProcRecvDataRegOMR(Int32 irowindex)
        {
            // Start and end positions (1-based, inclusive) for exam number, objective answers,
            // subjective score and its decimal part, filled from the FOM file named by
            // getpara.sfomfile.
            int kshws = 0, ksh1 = 0, ksh2 = 0, kgtws = 0, kgt1 = 0, kgt2 = 0, zgtws = 0, zgt1 = 0, zgt2 = 0, zgtxsws = 0, zgtxs1 = 0, zgtxs2 = 0;
            StringBuilder sb = new StringBuilder(4096);
            // The whole OMR result comes back as one string, and the FOM ranges slice it.
            LoadDll.GetOmrResultA(sb);
            string somr = sb.ToString();
            getpara.GetOmrFomXx(getpara.sfomfile, ref kshws, ref ksh1, ref ksh2, ref kgtws, ref kgt1, ref kgt2, ref zgtws, ref zgt1, ref zgt2, ref zgtxsws, ref zgtxs1, ref zgtxs2);
            izgtws = zgtws;
            izgtxsws = zgtxsws;
            // Returns "" for an invalid range or a start past the end, and clips the end to the
            // string's length. For a 10-character string, sub(8, 12) returns characters 8 to 10.
            Func<int, int, string> sub = (b, e) => (b < 1 || e < b || b > somr.Length) ? "" : somr.Substring(b - 1, Math.Min(e, somr.Length) - b + 1);
            // Unmarked positions arrive as "." and become spaces in the exam number.
            string stxm = sub(ksh1, ksh2).Replace(".", " ");
            string szgt = sub(zgt1, zgt2);
            // A decimal part is joined with a dot. For example, integer "8" and decimal "5" give
            // "8.5".
            if (zgtxsws > 0)
                szgt += "." + sub(zgtxs1, zgtxs2);
            if (!checkBox2.Checked)
            {
                dataGridView1.Rows[irowindex].Cells["sbksh"].Value = getpara.skhqz + stxm.Trim();
            }
            dataGridView1.Rows[irowindex].Cells["OMR"].Value = sub(kgt1, kgt2);
            // A score made only of dots (nothing marked) is stored as an empty cell.
            dataGridView1.Rows[irowindex].Cells["ZGTOMR"].Value = szgt.Replace(".", "") == "" ? "" : szgt;
            dataGridView1.Rows[irowindex].Cells["sbbz"].Value = "1";
            // OMR sheets are always recorded as pages "1,2," with no subject and confidence 100.
            dataGridView1.Rows[irowindex].Cells["pagenum"].Value = "1,2,";
            dataGridView1.Rows[irowindex].Cells["KMBZ"].Value = "1";
            dataGridView1.Rows[irowindex].Cells["KMEWM"].Value = "";
            dataGridView1.Rows[irowindex].Cells["KMDM"].Value = "";
            dataGridView1.Rows[irowindex].Cells["KMMC"].Value = "";
            dataGridView1.Rows[irowindex].Cells["TXKXD"].Value = "100";
            if ((dataGridView2.RowCount > 0) || (iinitksk == 1))
                findkshinkslb(irowindex, 0, 0);
            Application.DoEvents();
            return 0;
        }

        //通知图像上传程序处理列表文件
        private void FunSmg(object sfilename)
        {
            // Any exception from sending is swallowed. The thread field is cleared either way when
            // the method ends.
            try
            {
                gvar.SendMessageString(sfilename.ToString());
            }
            catch (Exception)
            {
            }
            _ThreadFunSmsg = null;
        }

        //加载本科目格式文件到识别模块
        private void FormScan_Load(object sender, EventArgs e)
        {
            // Loads subject information through a temporary Formsjsb, which the using block
            // disposes.
            using (Formsjsb fsjsb = new Formsjsb())
                fsjsb.getkmxx();
            // The format file path is tmpimg\{exam}_{subject}.sub under the application folder.
            string ssubfile = string.Format("{0}\\tmpimg\\{1}_{2}.sub", Application.StartupPath, getpara.scurksdm, getpara.scurkmdm);
            LoadDll.InitDll();
            // Reading and sending the format file must both succeed, and || skips the send if the
            // read fails. On failure, the scan button stays disabled.
            if (LoadDll.ReadSubFile(ssubfile) < 0 || LoadDll.SendSubFile(ssubfile) < 0)
            {
                MessageBox.Show("加载格式文件失败");
                button1.Enabled = false;
                return;
            }
            // OMR answer-sheet mode also loads the same file as a form file.
            if (getpara.iomrdtk == 1)
                LoadDll.LoadFormFile(ssubfile);
            // Uses the first sub id after 0. The key count is the sum of HaveKeyInPage over pages,
            // taken until GetNextPageId returns zero or less.
            int subid = LoadDll.GetNextSubId(0), pageid;
            getpara.icurkmsheetcnt = LoadDll.GetSubSheetCnt((byte)subid);
            getpara.icurkmkeycnt = 0;
            for (int i = 0; (pageid = LoadDll.GetNextPageId((byte)subid, i)) > 0; i++)
                getpara.icurkmkeycnt += LoadDll.HaveKeyInPage(pageid);
        }

        //扫描：每张答卷正反面一行，识别线程随扫随识别，首张识别后按其考号加载考生名单
        private void button1_Click(object sender, EventArgs e)
        {
            // Scanner setup and start must both succeed before any state is changed.
            if (getpara.SetTwainScaner() < 0 || getpara.Scan() < 0)
            {
                MessageBox.Show("打开扫描仪失败！");
                return;
            }
            string[] sipadress = getpara.getIPAddress().Split('.');
            // Removing the dashes gives "yyyyMMddHHmmss ", and Substring(2, 12) keeps
            // yyMMddHHmmss.
            sTime = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss ").Replace("-", "").Substring(2, 12);
            // Numbering continues after the existing rows, so names stay unique within one run.
            int jzsfmimgcnt = dataGridView1.RowCount + 1;
            string stxdir = string.Format("{0}\\{1}\\{2}\\{3}\\", getpara.ScanFilePath, getpara.sslid, getpara.scurksdm, getpara.scurkmdm);
            getpara.bscanning = true;
            button1.Enabled = false;
            button3.Enabled = false;
            // The recognition thread is started only when exam number recognition is enabled and
            // no thread is already running.
            if (getpara.bsbksh && _ThreadFunRegKsh == null)
            {
                _ThreadFunRegKsh = new Thread(FunRegKsh);
                _ThreadFunRegKsh.Start();
            }
            // Each pass stores side A and side B of one sheet into two files and adds one row.
            while (getpara.GetScanState() > 0)
            {
                // Name = last octet of the local IP + timestamp + a 4-digit counter. For example,
                // octet "15" with counter 3 gives "15" + stamp + "0003".
                string iptmp3 = (sipadress[3] + sTime).Trim() + jzsfmimgcnt.ToString("0000");
                jzsfmimgcnt++;
                string szdir = getpara.GetFilePath(stxdir, iptmp3, 1);
                string sfdir = getpara.GetFilePath(stxdir, iptmp3, 2);
                getpara.GetJpgFile(szdir, 'A', getpara.iangleA);
                getpara.GetJpgFile(sfdir, 'B', getpara.iangleB);
                int k = dataGridView1.Rows.Add();
                dataGridView1.Rows[k].Cells[0].Value = iptmp3;
                dataGridView1.Rows[k].Cells[1].Value = szdir;
                dataGridView1.Rows[k].Cells[2].Value = sfdir;
                // sbbz "0" marks a row waiting for recognition, and "9" marks a row that needs
                // none. In the same way, pagenum is left for recognition or fixed at "1,2,".
                dataGridView1.Rows[k].Cells["sbbz"].Value = getpara.bsbksh ? "0" : "9";
                dataGridView1.Rows[k].Cells["pagenum"].Value = getpara.bsbksh ? "" : "1,2,";
                dataGridView1.Rows[k].Cells["gjzzjbz"].Value = "0";
                dataGridView1.Rows[k].Cells["sbksh"].Value = "";
                dataGridView1.CurrentCell = dataGridView1[0, k];
                // Queues the row for the recognition thread. The thread removes the entry when it
                // has finished.
                listindex.Add(k.ToString());
                Application.DoEvents();
                // Until candidates exist, the UI thread blocks here until this row has been
                // recognized. It then loads the list from that row's exam number and subject,
                // unless sbbz is "5". Later rows do not wait.
                if (getpara.bsbksh && dataGridView2.Rows.Count == 0)
                {
                    while (listindex.Contains(k.ToString()))
                        Thread.Sleep(100);
                    if (dataGridView1.Rows[k].Cells["sbbz"].Value.ToString() != "5")
                    {
                        initkslb(dataGridView1.Rows[k].Cells["sbksh"].Value.ToString(), dataGridView1.Rows[k].Cells["KMDM"].Value.ToString());
                        findkshinkslb(k);
                    }
                }
            }
            // After the last sheet, the scanner is closed and the method waits, still processing
            // UI events, until the recognition thread clears its field.
            getpara.CloseScanner();
            getpara.bscanning = false;
            while (_ThreadFunRegKsh != null)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            // Only button3 is re-enabled here, so button1 stays disabled after a scan.
            button3.Enabled = true;
        }

    }
}
