/*
 * Loads an answer-sheet format into the editor, either from an XML file (readxml) or from a
 * four-line text file (readdtkxx). Each region is registered with LoadDll, each OMR bubble also
 * gets a tree node and a button on its page form, and SQL insert or update statements are queued
 * in kgt_xmlsqls and zgt_xmlsqls for later use. The library receives y with a bottom-left origin,
 * while buttons use a top-left origin scaled by the form's rate. When ireadflag is 1 and
 * registration succeeded (iregflag >= 0), positions are first mapped through new_GetX and
 * new_GetY. The readers share the fields ireadflag, iregflag, psiomrcnt, istbh and itxqyh, and
 * every page id they use must already have a form known to GlobalX.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using WeifenLuo.WinFormsUI.Docking;
using System.Xml;



namespace FormatDef
{
    public partial class mainFrm : Form
    {

        /// <summary>
        /// Reads one omrInfo element. Each child is a question group with the attributes used,
        /// selectType, fullScore, partScore, answer and name. Each grandchild is one bubble with
        /// x1, y1, x2, y2 and value. Every group becomes one AddOmrInfo result and every bubble an
        /// AddOmrPoint plus a button. Object groups also queue a kgtxxb insert.
        /// </summary>
        private void readomrInfo(XmlNode node, byte pageid, int iw, int ih)
        {
            int xw1, xw2, yw1, yw2;
            XmlNodeList pointNodelst;
            xw1 = 0;
            xw2 = 0;
            yw1 = 0;
            yw2 = 0;

            XmlNodeList nodelst = node.ChildNodes;
            int index = GlobalX.GetBuffManageIndex(pageid);
            BasePicFrm fdForm = (BasePicFrm)GlobalX.GetFormByPageid(pageid);

            // rh and rw hold half the XML page size, because XML coordinates are halved below.
            // When reading against a sample image (ireadflag 1) they hold the form's source image
            // size instead.
            int rh=ih/2;
            int rw=iw/2; 
            if(ireadflag==1)
            {
                rh=fdForm.g_srcH;
                rw=fdForm.g_srcW;
              
            }


                  
            foreach (XmlNode child in nodelst)
            {

                string leveltag = child.Name ;

                //OMR
                byte ipt_typeid, ipt_subtypeid;
                string sValue, sName;
                ushort iResultID, iPointid;

               
                ipt_typeid = 0;
                ipt_subtypeid = 0;
                sValue = "";
                sName = "";
                iResultID = 0;
                iPointid = 0;


                // These attributes are read through the indexer, so a group element missing any of
                // the six throws before anything for it is registered.
                string used = child.Attributes["used"].Value.ToString();
                string selectType = child.Attributes["selectType"].Value.ToString();
                string fullScore = child.Attributes["fullScore"].Value.ToString();
                string partScore = child.Attributes["partScore"].Value.ToString();
                string answer = child.Attributes["answer"].Value.ToString();
                string name = child.Attributes["name"].Value.ToString();

                // A used value other than these four leaves ipt_typeid at 0.
                if (used == "object")
                {
                    ipt_typeid = DefOmrType.TYPE_OBJ;
                }
                else if (used == "examNumber")
                {
                    ipt_typeid = DefOmrType.TYPE_SND;
                }
                else if (used == "missTest")
                {
                    ipt_typeid = DefOmrType.TYPE_NOEXAM;
                }
                else if (used == "violation")
                {
                    ipt_typeid = DefOmrType.TYPE_CHEAT;
                }

                // Any selectType other than "single" is stored as subtype 1.
                if (selectType == "single")
                {
                    ipt_subtypeid = 0;
                }
                else
                {
                    ipt_subtypeid = 1;
                }

                // The result id returned here ties every bubble of this group to it through
                // AddOmrPoint. It is also passed to AddOmrTypeToTree after the bubble loop.
                iResultID = (ushort)LoadDll.AddOmrInfo(pageid, ipt_typeid, ipt_subtypeid);


                // Empty scores become "0" so SqlNumber has a number for the unquoted mffs and bff
                // columns.
                if (fullScore == "")
                {
                    fullScore = "0";
                }
                if (partScore == "")
                {
                    partScore = "0";
                }


                if (used == "object")
                {
                   
                    // psiomrcnt numbers object questions across all pages in read order and fills
                    // both kgtbh and dawz. The statement is only queued here, not run.
                    psiomrcnt++;
                    string sql = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,bzda,mffs,bff) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9},{10})",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, psiomrcnt.ToString(), psiomrcnt, ipt_subtypeid, "1", SqlText(name), SqlText(answer), SqlNumber(fullScore), SqlNumber(partScore));
                    kgt_xmlsqls.Add(sql);
                    

                }

                

                pointNodelst = child.ChildNodes;
                foreach (XmlNode pointNode in pointNodelst)
                {
                    // XML coordinates have a top-left origin and are halved by integer division,
                    // e.g. x1 = 301 gives 150.
                    xw1 = System.Convert.ToInt32(((XmlElement)pointNode).GetAttribute("x1").ToString())/2;
                    xw2 = System.Convert.ToInt32(((XmlElement)pointNode).GetAttribute("x2").ToString())/2;
                    yw1 = System.Convert.ToInt32(((XmlElement)pointNode).GetAttribute("y1").ToString())/2;
                    yw2 = System.Convert.ToInt32(((XmlElement)pointNode).GetAttribute("y2").ToString())/2;


                        // In the registered path, y is turned bottom-left (ih/2 - y) for the
                        // library. The mapped y is stored as rh minus the result, so the flip
                        // after this block leaves exactly the library's bottom-left value.
                        if(ireadflag==1 && iregflag>=0)
                        {
                            // xw1 and xw2 are overwritten by new_GetX first, so the unmapped x
                            // values are kept for the new_GetY calls.
                            int xs1 = xw1, xs2 = xw2;
                            xw1 = LoadDll.new_GetX(xw1, ih/2-yw1, pageid);
                            xw2 = LoadDll.new_GetX(xw2, ih/2-yw2, pageid);
                            yw1 = rh - LoadDll.new_GetY(xs1, ih/2-yw1, pageid);
                            yw2 = rh - LoadDll.new_GetY(xs2, ih/2-yw2, pageid);
                        }
                        else if(ireadflag==1 && iregflag<0)           
                        {
                            xw1 = xw1*rw*2/iw;
                            xw2 = xw2*rw*2/iw;
                            yw1 = yw1*rh*2/ih;
                            yw2 = yw2*rh*2/ih;

                        }


                        // Converts y to a bottom-left origin: with ih 2000 and ireadflag 0, rh is
                        // 1000 and a y1 attribute of 300 becomes 1000 - 150 = 850. The swap then
                        // keeps yw1 as the lower edge, as AddOmrPoint and the button height
                        // expect.
                        yw1 = rh - yw1;
                        yw2 = rh - yw2;
                        if (yw1 > yw2)
                        {
                            int temp;
                            temp = yw2;
                            yw2 = yw1;
                            yw1 = temp;

                        }



                    // An empty value becomes "1". Only the first character of the value reaches
                    // AddOmrPoint, as a byte.
                    sValue = pointNode.Attributes["value"].Value.ToString();
                    if (sValue == "")
                    {
                        sValue = "1";
                    }

                    // Object bubbles are named page + "OMR" + (omrcnt + 1), e.g. page 2 with
                    // omrcnt 4 gives "2OMR5". Key and other bubbles get fixed names.
                    index = fdForm.omrcnt + 1;
                    if (ipt_typeid == DefOmrType.TYPE_OBJ)
                    {
                        sName = pageid.ToString() + "OMR" + index.ToString();
                    }
                    else if (ipt_typeid == DefOmrType.TYPE_SND)
                    {
                        sName = "OMR关键字";
                    }
                    else
                    {
                        sName = "OMR其他";
                    }


                    // The library gets the centre and the corners in bottom-left coordinates. The
                    // returned point id is given to the button.
                    iPointid = (ushort)LoadDll.AddOmrPoint(iResultID, (byte)sValue[0], (xw1 + xw2) / 2, (yw1 + yw2) / 2, xw1, yw1, xw2, yw2);
                    // The objective tree node is made once per form, on the first object bubble,
                    // and kept in OmrNode so later groups reuse it. KeyNode works the same way for
                    // exam-number bubbles.
                    if (fdForm.OmrNode == null && ipt_typeid == DefOmrType.TYPE_OBJ)
                    {
                        TreeNode pentreenode = GlobalX.GetFaceNodeByForm(fdForm);
                        string sOmrNode = pentreenode.Parent.Text + pentreenode.Text + "客观题";
                        fdForm.OmrNode = pentreenode.Nodes.Add(sOmrNode);

                        GlobalX.AddNodeInfo(fdForm,"客观题", pageid, fdForm.OmrNode, DefNodeData.NODE_OMR, null);

                        fdForm.mainform.treeView1.ExpandAll();
                    }
                    if (fdForm.KeyNode == null && ipt_typeid == DefOmrType.TYPE_SND)
                    {
                        TreeNode pentreenode = GlobalX.GetFaceNodeByForm(fdForm);
                        string sOmrNode = "OMR关键字";
                        fdForm.KeyNode = pentreenode.Nodes.Add(sOmrNode);

                        GlobalX.AddNodeInfo(fdForm, "OMR关键字", pageid, fdForm.KeyNode, DefNodeData.NODE_OMR, null);

                        fdForm.mainform.treeView1.ExpandAll();
                    }


                    // Display position: y is flipped back to a top-left origin with the form's
                    // source height (top edge = g_srcH - yw2), and every value is scaled by
                    // fdForm.rate.
                    CreateOmrBtn(iPointid,
                        (int)(xw1 * fdForm.rate),
                        (int)((fdForm.g_srcH - yw2) * fdForm.rate),
                        (int)((xw2 - xw1) * fdForm.rate),
                        (int)((yw2 - yw1) * fdForm.rate),
                        sValue, sName, ipt_subtypeid, fdForm);

                    // Create Button


                }





                // Called once per group, after all its bubbles exist, with the group's result id.
                AddOmrTypeToTree(ipt_typeid, pageid, iResultID, ipt_subtypeid, fdForm);
                // ADD TO TREE NODE


            }
        }




        /// <summary>
        /// Loads a whole XML format file. Page elements are read in document order as page 1, 2,
        /// 3..., and their children are dispatched to the section readers. Header areas are queued
        /// as region rows. An iflag of 1 maps coordinates against the sample images in tmpimg.
        /// Returns 0; load or parse errors surface as exceptions.
        /// </summary>
        private int readxml(string xmlfilename, int iflag = 0)
        {
            // ireadflag and the counters are fields read by the section readers, so they must be
            // set before any page is processed.
            ireadflag = iflag;

            kgt_xmlsqls.Clear();
            zgt_xmlsqls.Clear();

            psiomrcnt = 0;
            istbh = 0;
            txtoutid = 0;
            doc = new XmlDocument();


            doc.Load(xmlfilename);



            XmlElement element = doc.DocumentElement;



            string id = element.GetAttribute("id").ToString();
            string sSubjectId = element.GetAttribute("courseCode").ToString();
            string sPageCount = element.GetAttribute("pageCount").ToString();
            string sSheetCount = element.GetAttribute("sheetCount").ToString();
            string sPaperType = element.GetAttribute("paperType").ToString();
            // examtype gates the textInfo and structInfo sections below; only "wuhen" loads them.
            examtype = element.GetAttribute("examType").ToString();

            XmlNodeList topM = element.ChildNodes;        //SUBJECT下有page,codeinfo子节点   ，   page下面有helpoints, omrinfo 和structInfo子节点
            string levelTag;

            foreach (XmlNode child in topM)
            {
                levelTag = child.Name;
            }

            // GetElementsByTagName finds page elements at any depth, in document order. The
            // running count ipage, not any attribute, is the page id passed to the readers and to
            // GlobalX.
            XmlNodeList page = element.GetElementsByTagName("page");
            byte ipage = 1;
            int isyh = 250;
            string sjsqwz = "";

            foreach (XmlNode node in page)
            {
                //每页的节点都是page

                levelTag = ((XmlElement)node).Name;
                int iw = System.Convert.ToInt32(((XmlElement)node).GetAttribute("width").ToString());
                int ih = System.Convert.ToInt32(((XmlElement)node).GetAttribute("height").ToString());
                int isheet = System.Convert.ToInt32(((XmlElement)node).GetAttribute("sheetIndex").ToString());
                int ifaceleft = 0;
                // Odd page ids select face 0 of a sheet and even ids face 1, so pages are expected
                // in pairs per sheet.
                if (ipage % 2 == 0)
                {
                    ifaceleft = 1;
                }
                else
                {
                    ifaceleft = 0;
                }

                // Registration runs once per sheet, on its odd page, with both face images
                // sample_full_{2*sheet-1} and sample_full_{2*sheet}; e.g. sheetIndex 2 uses images
                // 3 and 4. The even page that follows reuses the iregflag set here.
                if (ipage % 2 == 1 && ireadflag == 1)
                {
                    string img1path = string.Format("{0}\\tmpimg\\sample_full_{1}.jpg", Application.StartupPath, isheet * 2 - 1);
                    string img2path = string.Format("{0}\\tmpimg\\sample_full_{1}.jpg", Application.StartupPath, isheet * 2);

                    // iregflag starts at -1, so a thrown exception leaves it negative and the
                    // readers take the scaling path instead of new_GetX/new_GetY.
                    iregflag = -1;
                    try
                    {
                        LoadDll.new_setdef(1);
                        iregflag = LoadDll.new_RegFullFileA(img1path, img2path, 150, 3, isheet);
                        LoadDll.new_setdef(0);


                    }
                        
                    catch (System.Exception e)
                    {
                        System.Windows.Forms.MessageBox.Show(e.Message);
                    }
                    if (iregflag < 0)
                    {
                        MessageBox.Show("XML定义的格式与图像无法识别");
                    }

                }
                // The tree is indexed as root, then sheet (sheetIndex is 1-based), then face. A
                // missing sheet or face node throws here.
                TreeNode parentNode = treeView1.Nodes[0].Nodes[isheet - 1].Nodes[ifaceleft];

                treeView1.SelectedNode = parentNode;

                //其他信息

                XmlNodeList otherNodes = node.ChildNodes;
                
             

                foreach (XmlNode child in otherNodes)
                {

                    levelTag = child.Name;
                    // Unknown child names are ignored. Sections are read in XML order, so tree
                    // nodes are added in that order.
                    switch (levelTag)
                    {
                        case "helpPoints":
                            readhelpPoints(child, ipage, iw, ih);
                            break;

                        case "omrInfo":
                            readomrInfo(child, ipage, iw, ih);
                            break;


                        case "ocrInfo":
                            readocrInfo(child, ipage, iw, ih);
                            break;

                        case "textInfo":
                            // This break leaves the switch, skipping the section for any exam type
                            // other than "wuhen".
                            if (examtype != "wuhen")
                            {
                                break;
                            }
                            readtextInfo(child, ipage,iw,ih);
                            break;

                        case "structInfo":
                            if (examtype != "wuhen")
                            {
                                break;
                            }

                            readstructInfo(child, ipage, iw, ih);
                            break;

                        case "codeInfo":
                            readcodeInfo(child, ipage, iw, ih);
                            break;

                        default:
                            break;

                    }
                }


                // Runs after all sections of the page have been read.
                BasePicFrm fd = (BasePicFrm)GlobalX.GetFormByPageid(ipage);

                fd.DragCtrl.initProperty(fd.pictureBox1);

                // 加入卷首栏字段
                int ihasHeader = System.Convert.ToInt32(((XmlElement)node).GetAttribute("hasHeader").ToString());
                // With hasHeader 1, the page element itself carries x1..y2 of a header area. These
                // are halved and padded by 8 on every side, e.g. x1 400 and x2 900 give 192 and
                // 458.
                if (ihasHeader == 1)
                {
                    int tx1, tx2, ty1, ty2;


                    tx1 = System.Convert.ToInt32(((XmlElement)node).GetAttribute("x1").ToString()) / 2-8;
                    tx2 = System.Convert.ToInt32(((XmlElement)node).GetAttribute("x2").ToString()) / 2+8;
                    ty1 = System.Convert.ToInt32(((XmlElement)node).GetAttribute("y1").ToString()) / 2-8;
                    ty2 = System.Convert.ToInt32(((XmlElement)node).GetAttribute("y2").ToString()) / 2+8;





                    string strName = string.Format("卷首区_{0}", ipage);
                    // Header region ids start at 251 because isyh starts at 250 and is incremented
                    // first. sjsqwz collects them as a comma-terminated list, e.g. "251,252,".
                    isyh++;
                    sjsqwz = sjsqwz + isyh.ToString() + ",";

                    // QYWZ is "page:x1;y1;x2;y2;width;height;1" in halved top-left coordinates.
                    // The trailing 1 differs from the 0 written for regions in readzgtxx.
                    string qw = string.Format("{0}:{1};{2};{3};{4};{5};{6};1", ipage, tx1, ty1, tx2, ty2, iw / 2, ih / 2);

                    string sql = string.Format("insert {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{4}','{5}')",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, isyh, strName, qw);

                    zgt_xmlsqls.Add(sql);
                    


                }
                ipage++;

            }


            // The update is queued only when at least one page had a header. It has no WHERE
            // clause, so it applies to every row of gsdyxxb.
            if (sjsqwz != "")
            {
                string qw = string.Format("update {0}.t_{1}_gsdyxxb set JSQWZ = '{2}'",
                           getpara.strDatabase, getpara.scurksdm, sjsqwz);

                zgt_xmlsqls.Add(qw);
                
            }
    

            return 0;

        }

        /// <summary>
        /// Parses subjective questions from one text line. Questions are separated by '|', each is
        /// "name;score;region;region...", and each region is "page,x1,y1,x2,y2" with fractions of
        /// the page's source image. Each region is queued as a txqyxxb row and each question as a
        /// zgtxxb row listing its region ids.
        /// </summary>
        private int readzgtxx(string zgtxx)
        {


            string sql="";

            
            string[] zgts = zgtxx.Split('|');
            for(int i=0; i < zgts.Count();i++ )
            {
                string line = zgts[i];
                string[]parts=line.Split(';');
                // Entries with fewer than three parts, such as an empty piece after a trailing
                // '|', are skipped without using a question number.
                if(parts.Count() >= 3)
                {
                    string stmc = parts[0];
                    string stmf = parts[1];

                    string qy = "";

                    for(int j=2;j<parts.Count();j++)
                    {
                        string points = parts[j];
                        string[]point=points.Split(',');
                        // Regions without exactly five comma-separated values are skipped, so a
                        // question can be queued with an empty region list.
                        if (point.Count() == 5)
                        {
                            string sidx = point[0];
                            string sx1 = point[1];
                            string sy1 = point[2];
                            string sx2 = point[3];
                            string sy2 = point[4];

                            int idx = System.Convert.ToInt32(sidx);
                            BasePicFrm fd = (BasePicFrm)GlobalX.GetFormByPageid((byte)idx);
                            int cimgh = fd.g_srcH;
                            int cimgw = fd.g_srcW;

                            int x1 = (int)(cimgw * System.Convert.ToDouble(sx1));
                            int y1 = (int)(cimgh * System.Convert.ToDouble(sy1));
                            int x2 = (int)(cimgw * System.Convert.ToDouble(sx2));
                            int y2 = (int)(cimgh * System.Convert.ToDouble(sy2));


                            // itxqyh is a field incremented per region and not reset in this
                            // method, so region ids keep rising across calls.
                            itxqyh++;
                            int iid = itxqyh;

                            if (qy == "")
                            {
                                qy = iid.ToString();
                            }
                            else
                            {
                                qy = qy + "," +  iid.ToString();
                            }

                            // Unlike header regions, these positions are in full source-image
                            // pixels, top-left origin, ending with 0.
                            string qw = string.Format("{0}:{1};{2};{3};{4};{5};{6};0", idx, x1, y1, x2, y2, cimgw, cimgh);

                            // Argument 3 appears twice, so QYMC is filled with the region id as
                            // well.
                            sql = string.Format("insert {0}.t_{1}_txqyxxb (KMDM,QYID,QYMC,QYWZ) values ('{2}',{3},'{3}','{4}')",
                            getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, iid, qw);

                            zgt_xmlsqls.Add(sql);
                           
                        
                        }
                    }

                    // STMF is written unquoted, hence SqlNumber. The same placeholders fill DFDMC
                    // with the name and DFDFS with the score, giving each question one scoring
                    // point ('1' in DFDSL) that mirrors it.
                    string sscore = SqlNumber(stmf);

                    // istbh numbers questions from 1 after the reset in readxml or readdtkxx. Only
                    // entries that passed the part-count check get a number.
                    istbh++;

                    sql = string.Format("insert {0}.t_{1}_zgtxxb (KMDM,STBH,STMC,STMF,TXQY,DFDSL,DFDMC,DFDFS) values ('{2}','{3}','{4}',{5},'{6}','{7}','{4}','{5}')",
                                   getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm,  istbh,
                                  SqlText(stmc), sscore, qy, "1"

                               );

                    zgt_xmlsqls.Add(sql);
                   

                }
            }

            return 0;
        }




        /// <summary>
        /// Parses objective questions from one text line. Each '|' entry must have exactly six ';'
        /// parts: type, option characters, score, page, x, y. The x and y are fractions of the page
        /// image and place the first bubble. One single-choice object group is registered per
        /// entry, with one bubble per option character, and a kgtxxb insert is queued.
        /// </summary>
        private int readomrxx(string omrxx)
        {
            // Clears the objective statements and question counter itself, so anything already
            // queued in kgt_xmlsqls is dropped.
            psiomrcnt = 0;
            kgt_xmlsqls.Clear();

            string[] omrs = omrxx.Split('|');
            for (int i = 0; i < omrs.Count(); i++)
            {
                string line = omrs[i];
                string[] parts = line.Split(';');
                if (parts.Count() == 6)
                {
                    string type = parts[0];
                    string keys = parts[1];

                    string stmc = parts[2];
                    string spage = parts[3];
                    string sx1 = parts[4];
                    string sy1 = parts[5];


                    int ipage = System.Convert.ToInt32(spage);

                    BasePicFrm fd = (BasePicFrm)GlobalX.GetFormByPageid((byte)ipage);
                    int cimgh = fd.g_srcH;
                    int cimgw = fd.g_srcW;

                    // Top-left position of the first bubble, in source pixels.
                    int ix1 = (int)(cimgw * System.Convert.ToDouble(sx1));
                    int iy1 = (int)(cimgh * System.Convert.ToDouble(sy1));


                    byte ipt_typeid, ipt_subtypeid;
                    string sValue, sName;
                    ushort iResultID, iPointid;

                    ipt_typeid = DefOmrType.TYPE_OBJ;
                    ipt_subtypeid =0;
                    sValue = "";
                    sName = "";
                    iResultID = 0;
                    iPointid = 0;
                    iResultID = (ushort)LoadDll.AddOmrInfo(System.Convert.ToByte(ipage), ipt_typeid, ipt_subtypeid);

                    // Bubbles form a row at a 47 px pitch, each 28 px wide and 14 px tall. For ix1
                    // 200, iy1 500, cimgh 2300 and j 2: x1 is 293, x2 321, y1 1796 and y2 1782,
                    // which are swapped to 1782..1796 in bottom-left coordinates.
                    for (int j=0;j<keys.Length;j++)
                    {
                        int x1 = ix1 + j * 47 - 1;
                        int x2 = x1 + 28;
                        int y1 = cimgh - iy1 - 4;
                        int y2 = y1 - 14;
                        if (y1 > y2)
                        {
                            int temp;
                            temp = y2;
                            y2 = y1;
                            y1 = temp;

                        }
                        // y is already bottom-left here, so it goes to the library without the
                        // extra flips used in readomrInfo. The unmapped x values are kept for
                        // new_GetY.
                        if (ireadflag == 1 && iregflag >= 0)
                        {
                            int xs1 = x1, xs2 = x2;
                            x1 = LoadDll.new_GetX(x1, y1, ipage);
                            x2 = LoadDll.new_GetX(x2, y2, ipage);
                            y1 = LoadDll.new_GetY(xs1, y1, ipage);
                            y2 = LoadDll.new_GetY(xs2, y2, ipage);
                        }
                        // The option character itself is the bubble value, e.g. keys "ABCD" yields
                        // values A to D.
                        sValue = keys.Substring(j,1);
                        int index = fd.omrcnt + 1;
         
                            sName = ipage.ToString() + "OMR" + index.ToString();

                        iPointid = (ushort)LoadDll.AddOmrPoint(iResultID, (byte)sValue[0], (x1 + x2) / 2, (y1 + y2) / 2, x1, y1, x2, y2);
                        if (fd.OmrNode == null && ipt_typeid == DefOmrType.TYPE_OBJ)
                        {
                            TreeNode pentreenode = GlobalX.GetFaceNodeByForm(fd);
                            string sOmrNode = pentreenode.Parent.Text + pentreenode.Text + "客观题";
                            fd.OmrNode = pentreenode.Nodes.Add(sOmrNode);

                            GlobalX.AddNodeInfo(fd, "客观题", System.Convert.ToByte(ipage), fd.OmrNode, DefNodeData.NODE_OMR, null);

                            fd.mainform.treeView1.ExpandAll();
                        }
                        

                        CreateOmrBtn(iPointid,
                           (int)(x1 * fd.rate),
                           (int)((fd.g_srcH - y2) * fd.rate),
                           (int)((x2 - x1) * fd.rate),
                           (int)((y2 - y1) * fd.rate),
                           sValue, sName, ipt_subtypeid, fd);

                        // Create Button


                    }


                    AddOmrTypeToTree(ipt_typeid, System.Convert.ToByte(ipage), iResultID, ipt_subtypeid, fd);



                    psiomrcnt++;
                    // The score part is written as mffs, while bzda is empty and bff is 0, so no
                    // answer key comes from this format.
                    string sql = string.Format("insert {0}.t_{1}_kgtxxb (kmdm,kgtbh,dawz,xzlx,dtth,xtth,bzda,mffs,bff) values ('{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9},{10})",
                        getpara.strDatabase, getpara.scurksdm, getpara.scurkmdm, psiomrcnt.ToString(), psiomrcnt, ipt_subtypeid, "1", psiomrcnt.ToString(), "", SqlNumber(stmc), "0");
                    kgt_xmlsqls.Add(sql);



                }
            }

            return 0;
        }

        /// <summary>
        /// Parses the key-field line: '|' entries "page;x1,y1,x2,y2" with fractional coordinates,
        /// plus a second-to-last entry "columns,kind". Kind "1" registers a barcode area with
        /// AddCodeInfo. Kind "2" builds an exam-number grid with one OMR group per column, each
        /// holding the digits 0 to 9.
        /// </summary>
        private int readgjzxx(string gjzxx)
        {


            string[] gjzs = gjzxx.Split('|');

            // The settings entry is taken from position Count-2, so the line is expected to end
            // with '|'. The loop stops before the last entry, and the settings entry has no ';',
            // so the part check skips it. Fewer than two entries, or a settings entry without a
            // comma, throws here.
            string colh = gjzs[gjzs.Count() - 2].Split(',')[0];
            string gjzlx = gjzs[gjzs.Count() - 2].Split(',')[1];

            for (int i = 0; i < gjzs.Count()-1; i++)
            {
                string line = gjzs[i];
                string[] parts = line.Split(';');
                if (parts.Count() == 2)
                {
                    
                    int ipage = System.Convert.ToInt32(parts[0]);
                    string[] points = parts[1].Split(',');
                    string sx1 = points[0];
                    string sy1 = points[1];
                    string sx2 = points[2];
                    string sy2 = points[3];

                    BasePicFrm fd = (BasePicFrm)GlobalX.GetFormByPageid((byte)ipage);
                    int cimgh = fd.g_srcH;
                    int cimgw = fd.g_srcW;

                    int x1 = (int)(cimgw * System.Convert.ToDouble(sx1));
                    int y1 = (int)(cimgh * System.Convert.ToDouble(sy1));
                    int x2 = (int)(cimgw * System.Convert.ToDouble(sx2));
                    int y2 = (int)(cimgh * System.Convert.ToDouble(sy2));
                    int iwjtxzqh, ibjh,idtkh, idtkw;
                    iwjtxzqh =0;
                    ibjh = 1;

                    idtkh = getpara.idtkh;
                    idtkw= getpara.idtkw ;

                    if(gjzlx == "1")
                    {
                        // The barcode rectangle is passed with bottom-left y: bottom = cimgh - y2,
                        // top = cimgh - y1. KeyNode becomes a plain tree node, without
                        // AddNodeInfo.
                        LoadDll.AddCodeInfo(System.Convert.ToByte(ipage), x1, cimgh-y2, x2, cimgh-y1, (byte)(1), (byte)ibjh, (byte)(0), (byte)iwjtxzqh);
                        TreeNode pentreenode = GlobalX.GetFaceNodeByForm(fd);
                        string sOmrNode = string.Format("条码 ");  
                        fd.KeyNode = pentreenode.Nodes.Add(sOmrNode);
                        fd.mainform.treeView1.ExpandAll();              
                    }
                    if(gjzlx == "2")
                    {
                        // colh is parsed only for kind "2", so a barcode line may carry any value
                        // there.
                        int izlh = System.Convert.ToInt32(colh);
                        byte ipt_typeid, ipt_subtypeid;
                        string sValue, sName;
                        ushort iResultID, iPointid;

                        ipt_typeid = DefOmrType.TYPE_SND;
                        ipt_subtypeid = 0;
                        sValue = "";
                        sName = "";
                        iResultID = 0;
                        iPointid = 0;

                        string strValues = "0123456789";

                        // Each column is its own TYPE_SND result, so 8 columns make 8 AddOmrInfo
                        // calls and 80 bubbles.
                        for (int icol = 0; icol < izlh; icol++)
                        {
                            iResultID = (ushort)LoadDll.AddOmrInfo(System.Convert.ToByte(ipage), ipt_typeid, ipt_subtypeid);

                            for (int j = 0; j < strValues.Length; j++)
                            {
                                // Columns are spread across the area after a 34 px left offset.
                                // For x1 100, x2 500, 8 columns and column 2: (500-100-22)*2/8 =
                                // 94, so iw1 = 100+30+94+4 = 228 and iw2 = 250.
                                int iw1 = x1 + 30 + (x2 - x1 - 22) * icol / izlh + 4;
                                int iw2 = iw1 + 22;
                                // Rows split the height into tenths from the top. For y1 400, y2
                                // 900, cimgh 2300 and digit 3, the top is 550, giving ih1 1750 and
                                // ih2 1736, which are swapped to 1736..1750.
                                int ih1 = cimgh -(y1+(y2-y1)*j/10);
                                int ih2 = ih1 - 14;
                                if (ih1 > ih2)
                                {
                                    int temp;
                                    temp = ih2;
                                    ih2 = ih1;
                                    ih1 = temp;

                                }


                                // Only the registered path maps through the library, which takes
                                // and gives the bottom-left y.
                                if (ireadflag == 1 && iregflag >= 0)
                                {
                                    int xs1 = iw1, xs2 = iw2;
                                    iw1 = LoadDll.new_GetX(iw1, ih1, ipage);
                                    iw2 = LoadDll.new_GetX(iw2, ih2, ipage);
                                    ih1 = LoadDll.new_GetY(xs1, ih1, ipage);
                                    ih2 = LoadDll.new_GetY(xs2, ih2, ipage);
                                }



                                // Row j carries digit j, so row 0 reads '0' and row 9 reads '9'.
                                sValue = strValues.Substring(j, 1);
                                int index = fd.omrcnt;

                                    sName = "OMR关键字";

                                iPointid = (ushort)LoadDll.AddOmrPoint(iResultID, (byte)sValue[0], (iw1 + iw2) / 2, (ih1 + ih2) / 2, iw1, ih1, iw2, ih2);

                                if (fd.KeyNode == null && ipt_typeid == DefOmrType.TYPE_SND)
                                {
                                    TreeNode pentreenode = GlobalX.GetFaceNodeByForm(fd);
                                    string sOmrNode = "OMR关键字";
                                    fd.KeyNode = pentreenode.Nodes.Add(sOmrNode);

                                    GlobalX.AddNodeInfo(fd, "OMR关键字", System.Convert.ToByte(ipage), fd.KeyNode, DefNodeData.NODE_OMR, null);

                                    fd.mainform.treeView1.ExpandAll();
                                }


                                CreateOmrBtn(iPointid,
                                   (int)(iw1 * fd.rate),
                                   (int)((fd.g_srcH - ih2) * fd.rate),
                                   (int)((iw2 - iw1) * fd.rate),
                                   (int)((ih2 - ih1) * fd.rate),
                                   sValue, sName, ipt_subtypeid, fd);

                                // Create Button
                            }
                            // Called once per column, after its ten bubbles.
                            AddOmrTypeToTree(ipt_typeid, System.Convert.ToByte(ipage), iResultID, ipt_subtypeid, fd);
                        }              
                    }
                }
            }

            return 0;
        }


        /// <summary>
        /// Registers positioning marks for pages 1 to N, where N is the number on the line. Each
        /// page gets a corner mark at 58..82 px, then as many extra marks as its page number, then
        /// a bottom-right mark. All of them go to AddSynInfo as TYPE_SYN with bottom-left y.
        /// </summary>
        private int readbjdxx(string bjdxx)
        {
            // The line must be a plain integer; 0 registers nothing.
            int ibjdcnt = System.Convert.ToInt32(bjdxx);


            int x1, x2, y1, y2;
            x1 = 0;
            y1 = 0;
            x2 = 0;
            y2 = 0;

            for (int icnt = 0; icnt < ibjdcnt; icnt++)
            {
                int cpageno = icnt + 1;

                BasePicFrm fd = (BasePicFrm)GlobalX.GetFormByPageid((byte)cpageno);
                int cimgh = fd.g_srcH;
                int cimgw = fd.g_srcW;

                int idtkh = getpara.idtkh;
                int idtkw = getpara.idtkw;

                // These positions have a top-left origin. The registered path flips y with
                // getpara.idtkh for the library and flips the result back with cimgh. AddSynInfo
                // then receives cimgh minus y.
                x1 = 58;
                y1 =58;
                x2 = x1+24;
                y2 = y1+24;

                int ix = x1;
                int ix2 = x2;
                int iy = y1;

                if (ireadflag == 1 && iregflag >= 0)
                {
                    x1 = LoadDll.new_GetX(x1, (idtkh - y1), cpageno);
                    x2 = LoadDll.new_GetX(x2, (idtkh - y2), cpageno);
                    y1 = cimgh - LoadDll.new_GetY(ix, (idtkh - y1), cpageno);
                    y2 = cimgh - LoadDll.new_GetY(ix2, (idtkh - y2), cpageno);
                }

                int ipt_result = LoadDll.AddSynInfo(System.Convert.ToByte(cpageno), x1, cimgh - y1, x2, cimgh - y2, DefOmrType.TYPE_SYN);

                // The corner mark's result of each page is passed to SetMainSyn.
                LoadDll.SetMainSyn(ipt_result);



                // Page n gets n extra marks, each 47 px right of the previous one's unmapped
                // position, 18 px wide and 24 px tall. The first spans 105..123 and the second
                // 152..170.
                for (int j = 0; j < cpageno; j++)
                {
                    x1 = ix+47;
                    x2 = x1+18;
                    y1 = iy;
                    y2 = y1+24;

                    // Keeping the unmapped values holds the 47 px steps on the layout grid and
                    // gives new_GetY the original x.
                    ix = x1; ix2 = x2; iy = y1;
                    //  定位点坐标原点在左下角
                    if (ireadflag == 1 && iregflag >= 0)
                    {
                        x1 = LoadDll.new_GetX(x1, (idtkh - y1), cpageno);
                        x2 = LoadDll.new_GetX(x2, (idtkh - y2), cpageno);
                        y1 = cimgh - LoadDll.new_GetY(ix, (idtkh - y1), cpageno);
                        y2 = cimgh - LoadDll.new_GetY(ix2, (idtkh - y2), cpageno);
                    }



                    ipt_result = LoadDll.AddSynInfo(System.Convert.ToByte(cpageno), x1, cimgh - y1, x2, cimgh - y2, DefOmrType.TYPE_SYN);

                    LoadDll.SetMainSyn(ipt_result);



                }

              

                // The bottom-right mark is 60 px from the right edge and 43 px from the bottom. It
                // is mapped through registration like the others.
                x2 = cimgw-60;
                x1 = x2 - 24;

                y2 = cimgh-43;
                y1 = y2 -24;

                if (ireadflag == 1 && iregflag >= 0)
                {
                    ix = x1; ix2 = x2;
                    x1 = LoadDll.new_GetX(x1, (idtkh - y1), cpageno);
                    x2 = LoadDll.new_GetX(x2, (idtkh - y2), cpageno);
                    y1 = cimgh - LoadDll.new_GetY(ix, (idtkh - y1), cpageno);
                    y2 = cimgh - LoadDll.new_GetY(ix2, (idtkh - y2), cpageno);
                }

                // This mark is registered without a SetMainSyn call.
                ipt_result = LoadDll.AddSynInfo(System.Convert.ToByte(cpageno), x1, cimgh - y1, x2, cimgh - y2, DefOmrType.TYPE_SYN);

            }

            return 0;


        }


        private int readdtkxx(string dtkfilename, int iflag = 0)
        {

            List<String> strLst = new List<String>();
            strLst.Clear();

            System.IO.StreamReader sr = new System.IO.StreamReader(dtkfilename, System.Text.Encoding.Default);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                strLst.Add(line.ToString());
            }

            sr.Close();
            sr.Dispose();


            // Same reset as in readxml; readomrxx also clears kgt_xmlsqls on its own.
            kgt_xmlsqls.Clear();
            zgt_xmlsqls.Clear();

            psiomrcnt = 0;
            istbh = 0;
            txtoutid = 0;
          

            readomrxx(strLst[0]);
            readzgtxx(strLst[1]);
            readgjzxx(strLst[2]);
            readbjdxx(strLst[3]);

            return 0;

        }


        /// <summary>
        /// Menu handler. After the two other handlers run, it loads tmpimg\{ksdm}_{kmdm}.xml under
        /// the startup folder, built from getpara, without image mapping. ireadflag is cleared
        /// before the new-file handler runs, and readxml sets it again from its argument.
        /// </summary>
        private void 打开XMLToolStripMenuItem_Click(object sender, EventArgs e)
        {

            toolStripMenuItem1_Click_1(null, null);


            ireadflag = 0;
            新建格式文件NToolStripMenuItem_Click(null, null);

            string sFileNameNoExt = string.Format("{0}_{1}.xml", getpara.scurksdm, getpara.scurkmdm);
            string sFileName = Application.StartupPath + "\\tmpimg\\" + sFileNameNoExt;

            readxml(sFileName, 0);

            // Reached only if readxml returns without throwing, so a missing or malformed file
            // leaves byzxml unchanged.
            getpara.byzxml = true;

        }
    }
}
