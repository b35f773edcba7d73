/*
 * Static helpers over four fixed-size tables held on mainFrm and BasePicFrm: tree nodes linked to
 * forms and page ids, per-page image buffers, button placement rows, and selection entries keyed
 * by block id. Each table is searched by a linear scan that returns the first match. A slot counts
 * as free when its key fields hold their cleared values (null, empty string or 0), so lookups with
 * those values land on unused slots. The matching Init method must fill a table before any add,
 * lookup or delete touches it. The file also has two image helpers: one redraws a picture into a
 * 24-bit RGB bitmap, and one tests a pixel format against a fixed list.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace FormatDef
{
    public class GlobalX
    {
        /// <summary>
        /// IsPixelFormatIndexed returns true for every entry in this list, so adding or removing an
        /// entry changes which images callers treat as indexed.
        /// </summary>
        static public PixelFormat[] indexedPixelFormats = { PixelFormat.Undefined, PixelFormat.Undefined,
                                        PixelFormat.Format16bppArgb1555, PixelFormat.Format1bppIndexed,
                                        PixelFormat.Format4bppIndexed, PixelFormat.Format8bppIndexed };

        /// <summary>
        /// Gives every NTF slot a new NodeToFrm in the cleared state (null form and node, empty
        /// name, page 0, type 0) that GetNoUsedIndex treats as free; returns 1 in every case.
        /// </summary>
        public static int InitNTF()
        {
            int i;
            for (i = 0; i < mainFrm.NTF.Length; i++)
            {
                mainFrm.NTF[i] = new NodeToFrm();
                mainFrm.NTF[i].frm = null;
                mainFrm.NTF[i].nodename = "";
                mainFrm.NTF[i].pageid = 0;
                mainFrm.NTF[i].node = null;
                mainFrm.NTF[i].NodeType = 0; 
                mainFrm.NTF[i].BlockBtn = null;
            }
            return 1; 
        }
 

        /// <summary>
        /// Returns the form of the first slot whose page id matches. For pageid 0 this is often an
        /// unused slot, so the result is null.
        /// </summary>
        public static Form GetFormByPageid(Byte pageid)
        {
            int i;
            for (i = 0; i < mainFrm.NTF.Length; i++)
            {
                if (mainFrm.NTF[i].pageid == pageid)
                {
                    return mainFrm.NTF[i].frm;
                }
            }
            return null;
        } 

        /// <summary>
        /// Returns 0 when no slot holds the form, which cannot be told apart from a form stored
        /// with page id 0.
        /// </summary>
        public static Byte GetPageidByForm(Form frm)
        {
            int i;
            for(i = 0;i < mainFrm.NTF.Length;i++)
            {
                  if(mainFrm.NTF[i].frm == frm) {
                        return mainFrm.NTF[i].pageid;
                  }
            }
            return 0;
        }

    /// <summary>
    /// Both conditions are needed: a slot written with a null form but a non-empty name still
    /// counts as used. Returns -1 when every slot is taken.
    /// </summary>
    public static int GetNoUsedIndex()
    {
        int i;
        for (i = 0; i < mainFrm.NTF.Length; i++)
        {
            if (mainFrm.NTF[i].frm == null && mainFrm.NTF[i].nodename.Equals(""))
            {
                return i;
            }
        }
        return -1;
    } 

    /// <summary>
    /// Returns 1 after filling the first free slot. The cast means a non-null form must derive from
    /// BasePicFrm or an InvalidCastException is thrown; a null form passes the cast.
    /// </summary>
    public static int AddNodeInfo(Form frm,string nodname,Byte pageid,TreeNode node,Byte NodeType, Label BlockBtn = null)
    {
        int index;
        // GetNoUsedIndex returns -1 when the table is full; the node is then not recorded.
        index = GetNoUsedIndex();
        if (index < 0)
        {
            return 0;
        }
        mainFrm.NTF[index].nodename = nodname;
        mainFrm.NTF[index].frm = (BasePicFrm)frm;
        mainFrm.NTF[index].pageid = pageid;
        mainFrm.NTF[index].node = node;
        mainFrm.NTF[index].NodeType = NodeType; 
        mainFrm.NTF[index].BlockBtn = BlockBtn;
        return 1;
    } 

   /// <summary>
   /// Only rows of type STYLE_BLOCK match, so other node types stored under the same page id are
   /// skipped.
   /// </summary>
   public static TreeNode GetFaceNodeByPageid(Byte pageid)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].pageid == pageid && mainFrm.NTF[i].NodeType == NODE_STYLE.STYLE_BLOCK)
           {
               return mainFrm.NTF[i].node;
           }
       }
       return null;
   }

   /// <summary>
   /// Matches on name and parent together, so the same name may be stored under different parents;
   /// the first slot matching both is returned.
   /// </summary>
   public static TreeNode GetSheetNodeByNodeName(string name, TreeNode parent)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].nodename.Equals(name) && mainFrm.NTF[i].node.Parent == parent)
           {
               return mainFrm.NTF[i].node;
           }
       }
       return null;
   }

   /// <summary>
   /// Like GetFaceNodeByPageid but keyed on the form: the first STYLE_BLOCK row holding this form
   /// wins.
   /// </summary>
   public static TreeNode GetFaceNodeByForm(Form frm)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].frm == frm && mainFrm.NTF[i].NodeType == NODE_STYLE.STYLE_BLOCK)
           {
               return mainFrm.NTF[i].node;
           }
       }
       return null;
   }

   /// <summary>
   /// First slot holding the node wins; passing null matches an unused slot and returns its null
   /// form.
   /// </summary>
   public static Form GetFormByNode(TreeNode node)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].node == node)
           {
               return mainFrm.NTF[i].frm;
           }
       }
       return null;
   } 

   /// <summary>
   /// Returns the label stored by AddNodeInfo, which is null when the caller left the optional
   /// argument out.
   /// </summary>
   public static Label GetBlockBtnByNode(TreeNode node)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].node == node)
           {
               return mainFrm.NTF[i].BlockBtn;
           }
       }
       return null;
   }

   /// <summary>
   /// Clears every slot holding the node, not only the first, so those slots become free for
   /// GetNoUsedIndex; always returns 1, even when nothing matched.
   /// </summary>
   public static int DeleteNtfByNode(TreeNode Node)
   {
       int i;
       for (i = 0; i < mainFrm.NTF.Length; i++)
       {
           if (mainFrm.NTF[i].node == Node)
           {
               mainFrm.NTF[i].frm = null;
               mainFrm.NTF[i].nodename = "";
               mainFrm.NTF[i].pageid = 0;
               mainFrm.NTF[i].node = null;
               mainFrm.NTF[i].NodeType = 0;
               mainFrm.NTF[i].BlockBtn = null;
           }
       }
       return 1;
   } 
 

    /// <summary>
    /// Redraws any image into a new 24-bit RGB bitmap of the same pixel size. A Graphics object
    /// cannot be created from an indexed bitmap, but it can be created from the result. Alpha is
    /// not kept, and the caller owns the returned bitmap and must dispose of it.
    /// </summary>
    public static Bitmap ChangeImgType(Image img)
    {
        Bitmap bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

                 // Drawn at the source size in pixels whatever its resolution, so the copy has the
                 // same width and height as the input.
                 g.DrawImage(img, 0, 0, img.Width, img.Height);
            }

        return bmp;
    }

    /// <summary>
    /// Linear search of indexedPixelFormats using value equality.
    /// </summary>
    public static bool IsPixelFormatIndexed(PixelFormat imgPixelFormat)
    {
         foreach (PixelFormat pf in indexedPixelFormats)
        {
            if (pf.Equals(imgPixelFormat)) 
                return true;
        }

        return false;
    }

    /// <summary>
    /// Creates each buffer record, zeroes its image bytes through LoadDll.memset, and sets pageid
    /// to 0, which AddBmpBuff reads as a free slot.
    /// </summary>
    public static void InitBmpBuffM()
    {
        int index;
       
         for( index = 0;index < mainFrm.BmpBuffM.Length; index ++)
        {
           
            mainFrm.BmpBuffM[index] = new BmpBuffManage();
             LoadDll.memset( mainFrm.BmpBuffM[index].ImgBuf ,0,mainFrm.BmpBuffM[index].ImgBuf .Length);
                  mainFrm.BmpBuffM[index].imglen = 0 ;
                   mainFrm.BmpBuffM[index].pageid = 0;
        }
    }

    /// <summary>
    /// Claims the first slot whose pageid is 0, zeroes its buffer, and stores the length returned
    /// by LoadDll.MyJpg2Bmp in imglen. Returns false only when no slot is free. Page ids are not
    /// checked for duplicates, so adding the same page twice takes two slots. Adding with pageid 0
    /// leaves the slot looking free.
    /// </summary>
    public static bool   AddBmpBuff( Byte pageid ,String filename)
    {
        int index;
         
        for (index = 0;index < mainFrm.BmpBuffM.Length; index ++)
        {
             
                if( mainFrm.BmpBuffM[index].pageid == 0)
                {
                    mainFrm.BmpBuffM[index].pageid = pageid;
                    LoadDll.memset(mainFrm.BmpBuffM[index].ImgBuf, 0, mainFrm.BmpBuffM[index].ImgBuf.Length);

                    mainFrm.BmpBuffM[index].imglen = LoadDll.MyJpg2Bmp(filename, mainFrm.BmpBuffM[index].ImgBuf);

                    return true;
                }
            
        }
        return false;
    }

    /// <summary>
    /// Returns the first slot with this page id; asking for page 0 returns the first free slot
    /// instead.
    /// </summary>
    public static int GetBuffManageIndex(Byte pageid)
    {
        int index;
        
            for (index = 0;index < mainFrm.BmpBuffM.Length; index ++)
            {
                if (mainFrm.BmpBuffM[index].pageid == pageid)
                {
                    return index;
                }
            }
       
      
        // -1: the page has no image buffer.
        return -1;
    }

    /// <summary>
    /// Must run before the button lookups below, which read fields of every row. A row with a null
    /// btn and blockid 0 is in the cleared state.
    /// </summary>
    public static void InitManageBtn()
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            BasePicFrm.btnmanage[i] = new BtnManage();
            BasePicFrm.btnmanage[i].height = 0;
            BasePicFrm.btnmanage[i].width = 0;
            BasePicFrm.btnmanage[i].x1 = 0;
            BasePicFrm.btnmanage[i].y1 = 0;
            BasePicFrm.btnmanage[i].BtnName = "";
            BasePicFrm.btnmanage[i].mark = false;
            BasePicFrm.btnmanage[i].btn = null;
            BasePicFrm.btnmanage[i].blockid = 0;
            BasePicFrm.btnmanage[i].ImgH = 0;
            BasePicFrm.btnmanage[i].Frm = null;
            BasePicFrm.btnmanage[i].bInitDrag = false;

        }
    }
    /// <summary>
    /// Passing null matches the first cleared row, because cleared rows hold a null btn.
    /// </summary>
    public static int GetBtnManageIndexByButton(Label btn)
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            if (BasePicFrm.btnmanage[i].btn == btn)
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns 0 when the label is not in the table, the same value a cleared row holds.
    /// </summary>
    public static UInt16 GetBlockidByBtn(Label btn)
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            if (BasePicFrm.btnmanage[i].btn == btn)
            {
                return BasePicFrm.btnmanage[i].blockid;
            }
        }
        return 0;
    }

    /// <summary>
    /// Asking for blockid 0 matches a cleared row and returns null.
    /// </summary>
    public static Label GetBtnByBlockid(UInt16 blockid)
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            if (BasePicFrm.btnmanage[i].blockid == blockid)
            {

                return BasePicFrm.btnmanage[i].btn;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears only the first row with this block id, including seltype, which InitManageBtn and
    /// DeleteBtnMByBtn leave untouched; returns false when no row matched.
    /// </summary>
    public static bool DelBtnByBlockid(UInt16 blockid)
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            if (BasePicFrm.btnmanage[i].blockid == blockid)
            {
                BasePicFrm.btnmanage[i].bInitDrag = false;
                BasePicFrm.btnmanage[i].blockid = 0;
                BasePicFrm.btnmanage[i].btn = null;
                BasePicFrm.btnmanage[i].BtnName = "";
                BasePicFrm.btnmanage[i].Frm = null;
                BasePicFrm.btnmanage[i].height = 0;
                BasePicFrm.btnmanage[i].ImgH = 0;
                BasePicFrm.btnmanage[i].mark = false;
                BasePicFrm.btnmanage[i].seltype = 0;
                BasePicFrm.btnmanage[i].width = 0;
                BasePicFrm.btnmanage[i].x1 = 0;
                BasePicFrm.btnmanage[i].y1 = 0;

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears every row holding this label and always returns 1, whether or not a row matched.
    /// </summary>
    public static int DeleteBtnMByBtn(Label Btn)
    {
        int i;
        for (i = 0; i < BasePicFrm.btnmanage.Length; i++)
        {
            if (BasePicFrm.btnmanage[i].btn == Btn)
            {
                BasePicFrm.btnmanage[i].height = 0;
                BasePicFrm.btnmanage[i].width = 0;
                BasePicFrm.btnmanage[i].x1 = 0;
                BasePicFrm.btnmanage[i].y1 = 0;
                BasePicFrm.btnmanage[i].BtnName = "";
                BasePicFrm.btnmanage[i].mark = false;
                BasePicFrm.btnmanage[i].btn = null;
                BasePicFrm.btnmanage[i].blockid = 0;
                BasePicFrm.btnmanage[i].ImgH = 0;
                BasePicFrm.btnmanage[i].Frm = null;
                BasePicFrm.btnmanage[i].bInitDrag = false;
             }
        }
        return 1;
    }

    /// <summary>
    /// Each entry starts with block id 0 and empty text, the pair the add methods look for as a
    /// free entry.
    /// </summary>
    public static void InitSelManage()
    {
        int i;
        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            mainFrm.SelManage[i] = new SelManage();
            mainFrm.SelManage[i].SelBlockId = 0;
            mainFrm.SelManage[i].SelText = "";

        }
    }

    /// <summary>
    /// Fills the first free entry with the block id, text, score, kzqy and kzqyId. When the table
    /// is full the item is dropped without any sign.
    /// </summary>
    public static void AddSelItemA(UInt16 BlockId, String selString, Byte Score,Byte kzqy, UInt16 kzqyId)
    {
        int i;
        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            if (mainFrm.SelManage[i].SelBlockId == 0 && mainFrm.SelManage[i].SelText == "")
            {
                mainFrm.SelManage[i].SelBlockId = BlockId;
                mainFrm.SelManage[i].SelText = selString;
                mainFrm.SelManage[i].score = Score;//04/29
                mainFrm.SelManage[i].kzqy = kzqy ;//04/29
                mainFrm.SelManage[i].kzqyId =  kzqyId;//04/29
                break;
            }
        }
    } 
    /// <summary>
    /// Sets only block id and text, so a reused entry keeps the score, kzqy and kzqyId left in it,
    /// because DeleteSel does not clear those fields.
    /// </summary>
    public static void AddSelItem(UInt16 BlockId, String selString)
    {
        int i;
        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            if (mainFrm.SelManage[i].SelBlockId == 0 && mainFrm.SelManage[i].SelText == "")
            {
                mainFrm.SelManage[i].SelBlockId = BlockId;
                mainFrm.SelManage[i].SelText = selString;
                break;
            }
        }
    }

    /// <summary>
    /// Compares the full text exactly; returns 0 when no entry matches. An empty text matches a
    /// free entry, which also yields 0.
    /// </summary>
    public static UInt16 GetSelIdByText(String text)
    {
        int i;
        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            if (mainFrm.SelManage[i].SelText == text)
            {
                return mainFrm.SelManage[i].SelBlockId;
            }
        }
        return 0;
    }
    /// <summary>
    /// Builds the next numeric label, one above the largest entry text that parses as an integer.
    /// Text that fails to parse, including values that overflow Int32, counts as 0, and negatives
    /// never raise Max above its start of 0. Example: texts "3", "7" and "abc" give Max 7, so the
    /// method returns "8"; an empty table returns "1".
    /// </summary>
    public static String GetMaxSelText()
    {
        int i;
        int Max;
        int Now;
        i = 0;
        Max = 0;

        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            if (mainFrm.SelManage[i].SelBlockId != 0 && mainFrm.SelManage[i].SelText != "")
            {
                Now = 0;
                try
                {
                    Now = Convert.ToInt32(mainFrm.SelManage[i].SelText);
                }
                catch (Exception)
                {
                }
                if (Now > Max)
                {
                    Max = Now;
                }
            }
        }
        Max = Max + 1;
        return Max.ToString();
    }

    /// <summary>
    /// Frees every entry with this block id by resetting block id and text.
    /// </summary>
    public static void DeleteSel(UInt16 BlockId)
    {
        int i;
        for (i = 0; i < mainFrm.SelManage.Length; i++)
        {
            if (mainFrm.SelManage[i].SelBlockId == BlockId)
            {
                mainFrm.SelManage[i].SelBlockId = 0;
                mainFrm.SelManage[i].SelText = "";
            }
        }
    }
}
}
