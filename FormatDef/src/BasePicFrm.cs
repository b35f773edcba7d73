/*
 * Shows one scanned answer-sheet page in a docked window, where the user drags rectangles over the
 * image and turns them into recognition regions such as marks, barcodes, OMR, OCR and subjective
 * areas. A left-button drag records g_start and g_end in zoomed picture-box pixels. Each
 * context-menu handler converts that rectangle to image pixels with a bottom-up Y axis, registers
 * it through LoadDll, adds a node under the page in the main tree, and places a bordered Label
 * over the area via CreateNewBtn. Every label is kept in the static btnmanage table shared by all
 * page windows, and checkedbtn holds the indexes used for alignment, sizing and arrow-key moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using ZXing;
using HTTPScan;

namespace FormatDef
{
    public partial class BasePicFrm : DockContent
    {
        /// <summary>
        /// Main window whose treeView1 receives every node created here; assigned in the
        /// constructor and used by the define handlers to expand the tree.
        /// </summary>
        public mainFrm mainform;
        /// <summary>
        /// Re-initialised on pictureBox1 by the define handlers after each new label is added.
        /// </summary>
        public DragComponent DragCtrl = new DragComponent();
        public new Form MdiParent { get; set; }     //页面窗口由dockPanel1承载(Mono下MDI子窗体放入DockPane会出错)
        /// <summary>
        /// Shared by every page window. Each slot describes one region label: Frm is the owning
        /// window, x1/y1/width/height are in image pixels, and btn is the on-screen Label. Loops
        /// here walk all 10240 slots and read each slot's fields, so every slot must already hold
        /// an object. A slot counts as free while btn is null and BtnName is empty.
        /// </summary>
        public static BtnManage[] btnmanage = new BtnManage[10240];
        /// <summary>
        /// Indexes into btnmanage of the selected labels. Rebuilt by a rubber-band release, a
        /// single label click or a plain click on the picture, and read by the alignment, sizing
        /// and framing methods.
        /// </summary>
        static public ArrayList checkedbtn = new ArrayList(); 
        /// <summary>
        /// Frame drawn by setZooming around the selection's bounding box; each call creates a new
        /// Label.
        /// </summary>
        public static Label selector = new Label();
        
        public static int SelFormatIndex = 0;
        public static int SelDirectIndex = 0;
        public static int ThDeirctinIndex = 0;
        public static int OptionType = 0;
        public static int XtCnt = 0;
        public static int UsedType = 0;
        /// <summary>
        /// In this file zgtCnt, codeCnt, ocrCnt, code8Cnt, syncnt and cysyncnt only number
        /// tree-node captions with D2 formatting, so the third 主观题 becomes 主观题03. Block ids come
        /// from LoadDll, not from these counters.
        /// </summary>
        public short zgtCnt = 0;
        public short codeCnt = 0;
        public short ocrCnt = 0;
        public short code8Cnt = 0;
        public short omrcnt = 0;
        public short syncnt = 0;
        public short cysyncnt = 0;
        public short selCnt = 0;
        public short olrcnt = 0;
        public short jsqcnt = 0;
        public short OmrScoreCnt = 0;
        public short OmrFrmCnt = 0;
        public short OmrChkCnt = 0;
        public int OmrCnt = 0;
        public int KeyPos = 0;
        public int OlrCnt = 0;
        /// <summary>
        /// Static, so a copy made in any page window lets later drags in every window enable the
        /// paste item.
        /// </summary>
        static private bool copy_flag = false;

        public TreeNode OmrNode = null;
        public TreeNode QkNode = null;
        public TreeNode WjNode = null;
        public TreeNode KeyNode = null;
        public TreeNode OmrScorNode = null;

        /// <summary>
        /// Zoom steps. nowRate indexes this array, and index 3 (1f) is the unscaled view. Zooming
        /// moves one step at a time and stops at either end.
        /// </summary>
        private float[] rateArr = new float[] { 0.2f, 0.4f, 0.6f, 1f, 1.2f, 1.5f, 2f };
        private int nowRate = 3;//默认原图显示
        /// <summary>/// 当前比例/// </summary>
        public float rate = 1f;
        public Image lastimage = null;


        /// <summary>
        /// Graphics of pictureBox1, created at each left-button press and used by the move and
        /// release handlers to draw the rubber band. The previous one is disposed on the next
        /// press.
        /// </summary>
        public Graphics g = null;

        //显示图片有关的变量
        public PointF g_start = new PointF();
        /// <summary>
        /// Drag end in zoomed picture-box pixels. It equals g_start after a click without movement,
        /// which checkRectExist treats as no region.
        /// </summary>
        public PointF g_end = new PointF();
        /// <summary>
        /// True between a left press and its release; the move handler draws only while it is set.
        /// </summary>
        private bool g_blnDraw = false;
        /// <summary>
        /// Source image size in pixels at rate 1. g_srcH is also the height used to flip Y between
        /// top-down screen coordinates and the bottom-up coordinates LoadDll uses.
        /// </summary>
        public int g_srcW = 0;
        public int g_srcH = 0;

        private List<RectangleF> g_rectsList = new List<RectangleF>();
        private List<RectangleF> g_littleRect = new List<RectangleF>();

        public Image g_srcImg = null;

        public int g_rotateAngel = 0;  //绘制图片旋转度数
        /// <summary>
        /// Cleared before a definition dialog opens, and the handler adds the block only if it is
        /// true afterwards, so a dialog that leaves it false adds nothing.
        /// </summary>
        public bool bDefine = false;
        /// <summary>
        /// 1 MB buffer that LoadDll.GetOmrArea fills with the cropped region image for QR decoding;
        /// omrlen receives the byte count.
        /// </summary>
        private byte[] omrbuf = new byte[1024 * 1024];
        private int omrlen = 0;

        /// <summary>
        /// Starts with copy, paste and items 3 to 9 disabled; item 2 is a separator. A rubber-band
        /// release enables them and a plain click disables them again.
        /// </summary>
        public BasePicFrm(mainFrm form)
        {
            InitializeComponent();
            jsqcnt = 0;
            zgtCnt = 0;
            ocrCnt = 0;
            codeCnt = 0;
            omrcnt = 0;
            syncnt = 0;
            cysyncnt = 0;
            code8Cnt = 0;
            selCnt = 0;
            OmrScoreCnt = 0;
            bDefine = false;
            OmrNode = null;
            KeyNode = null;
            mainform = form;
            contextMenuStrip1.Items[0].Enabled = false;
            contextMenuStrip1.Items[1].Enabled = false;
            contextMenuStrip1.Items[3].Enabled = false;
            contextMenuStrip1.Items[4].Enabled = false;
            contextMenuStrip1.Items[5].Enabled = false;
            contextMenuStrip1.Items[6].Enabled = false;
            contextMenuStrip1.Items[7].Enabled = false;
            contextMenuStrip1.Items[8].Enabled = false;
            contextMenuStrip1.Items[9].Enabled = false;
        }

        /// <summary>
        /// Hooks both wheel handlers. Only when getpara.sslid is set does it hide the OCR-score,
        /// subjective and extension items. They are shown again, together with 卷首区, when
        /// getpara.sqyyhms is "1" or "2"; for any other value they stay hidden.
        /// </summary>
        private void BasePicFrm_Load(object sender, EventArgs e)
        {
            this.MouseWheel += new MouseEventHandler(BasePicFrm_MouseWheel);
            panel1.MouseWheel += new MouseEventHandler(panel1_MouseWheel);
            if (getpara.sslid == "")
            {
                return;
            }
            contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = false;
           
            contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = false;
            contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = false;
            contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Visible = false;
            contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = false;
            contextMenuStrip1.Items["定义主观题扩展区域"].Visible = false;
            if (getpara.sqyyhms == "1")
            {
                contextMenuStrip1.Items["定义卷首区ToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义主观题扩展区域"].Visible = true;
            }
            else if (getpara.sqyyhms == "2")
            {
                contextMenuStrip1.Items["定义卷首区ToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Visible = true;
                contextMenuStrip1.Items["定义主观题扩展区域"].Visible = true;
            }
        }
        /// <summary>
        /// 鼠标滚轮控制图片大小
        /// </summary>
        private void BasePicFrm_MouseWheel(object sender, MouseEventArgs e)
        {
            // The event point is relative to the form. Adding the form's Location gives a point to
            // compare with the panel's rectangle in screen coordinates.
            Point p = new Point(e.X, e.Y);
            Point pp = this.Location;
            p.Offset(pp.X, this.Location.Y);
            Rectangle r = panel1.RectangleToScreen(panel1.DisplayRectangle);
            if (!r.Contains(p))
                return;
            // The wheel scrolls the panel vertically by the wheel delta, but only when the pointer
            // is over the panel; the horizontal position is kept.
            this.panel1.AutoScrollPosition = new Point(this.panel1.HorizontalScroll.Value, this.panel1.VerticalScroll.Value-e.Delta);
        }
        /// <summary>
        /// DrawSyn paints straight onto the picture box rather than into its image, so the mark
        /// outlines are redrawn after the panel scrolls.
        /// </summary>
        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
            DrawSyn();
        }

        /// <summary>
        /// 放大图片并更改比例和批注框
        /// </summary>
        public void ImageZoomLarge()
        {
            // Already at 2f, the largest step, so nothing changes. Example: from the default index
            // 3 one step reaches 1.2f, and an 800×600 image makes the picture box 960×720.
            if (nowRate >= rateArr.Length - 1) return;
            nowRate++;
            float width = g_srcW * rateArr[nowRate];
            float height = g_srcH * rateArr[nowRate];
            this.pictureBox1.Size = Size.Ceiling(new SizeF(width, height));
            this.rate = rateArr[nowRate];
            setAllBtnRated();
        }

        /// <summary>
        /// 缩小图片并更改比例和批注框
        /// </summary>
        public void ImageZoomSmart()
        {
            // At 0.2f, the smallest step, a further zoom-out is ignored.
            if (nowRate <= 0) return;
            nowRate--;
            float width = g_srcW * rateArr[nowRate];
            float height = g_srcH * rateArr[nowRate];
            this.pictureBox1.Size = Size.Ceiling(new SizeF(width, height));
            this.rate = rateArr[nowRate];
            setAllBtnRated();
        }

        /// <summary>
        /// 刷新按钮的位置
        /// </summary>
        public void setAllBtnRated()
        {
            // Only labels owned by this window move. Positions are recomputed from stored image
            // coordinates each time, so rounding does not pile up across zoom steps. Example: x1
            // 100 at rate 1.5 gives Left 150.
            for (int i = 0; i < btnmanage.Length; i++)
            {
                if ((btnmanage[i].btn != null) && (btnmanage[i].Frm == this))
                {
                    btnmanage[i].btn.Left = (int)(btnmanage[i].x1 * this.rate);
                    btnmanage[i].btn.Top = (int)(btnmanage[i].y1 * this.rate);
                    btnmanage[i].btn.Width = (int)(btnmanage[i].width * this.rate);
                    btnmanage[i].btn.Height = (int)(btnmanage[i].height * this.rate);
                }
            }
        }

        /// <summary>
        /// Also handles MouseDown on the form itself. A left press starts a band at the press point
        /// with start equal to end, so a release without movement leaves no region.
        /// </summary>
        private void pictureBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (g != null) g.Dispose();
                g = pictureBox1.CreateGraphics();
                g_start.X = e.X;
                g_start.Y = e.Y;
                g_end.X = e.X;
                g_end.Y = e.Y;
                g_blnDraw = true;
            }
        }

        private void pictureBox1_MouseMove(object sender, MouseEventArgs e)
        {
            if (g_blnDraw && e.Button == MouseButtons.Left)
            {
                // Invalidate followed by Update repaints synchronously. That erases the old band
                // and redraws the previous rectangle and the mark outlines through
                // pictureBox1_Paint before the new band is drawn on top.
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                g_end.X = e.X;
                g_end.Y = e.Y;

                Pen p = new Pen(Color.SkyBlue, 3);

                g.DrawRectangle(p, g_start.X, g_start.Y, (g_end.X - g_start.X), (g_end.Y - g_start.Y));
                p.Dispose();

                // Live preview of the selection. A label is highlighted when its whole rectangle,
                // scaled to screen pixels, lies inside the band with 5 pixels of slack. Example:
                // at rate 2 a label at x1 50 with width 20 spans 100 to 140. It is inside a band
                // from X 96 to 136 because 100 > 91 and 140 < 141.
                for (int i = 0; i < btnmanage.Length; i++)
                {
                    if ((btnmanage[i].btn != null) && (btnmanage[i].x1 * rate > (g_start.X - 5)) && (btnmanage[i].y1 * rate > (g_start.Y - 5)) && ((btnmanage[i].x1 + btnmanage[i].width) * rate < e.X + 5) && ((btnmanage[i].y1 + btnmanage[i].height) * rate < (e.Y + 5)) &&(btnmanage[i].Frm == this))
                    {
                        btnmanage[i].btn.BackColor = System.Drawing.Color.DeepSkyBlue;
                        btnmanage[i].mark = true;
                    }
                    else
                    {
                        // A label outside the band that was marked drops back to YellowGreen for
                        // seltype 0 and Teal otherwise. Unmarked labels keep their current colour.
                        if (btnmanage[i].mark)
                        {
                            if (btnmanage[i].seltype == 0)
                            {
                                btnmanage[i].btn.BackColor = System.Drawing.Color.YellowGreen;
                            }
                            else
                            {
                                btnmanage[i].btn.BackColor = System.Drawing.Color.Teal;
                            }
                            btnmanage[i].mark = false;
                        }
                        continue;
                    }
                }
            }
        }

        private void pictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            // Finishes the band and rebuilds checkedbtn with the same containment test as the move
            // handler, so the final selection matches what the preview showed at release.
            if (e.Button == MouseButtons.Left && g_blnDraw)
            {
                g_end.X = e.X;
                g_end.Y = e.Y;
                g_blnDraw = false;
                Pen p = new Pen(Color.SkyBlue, 3);
                g.DrawRectangle(p, g_start.X, g_start.Y, (e.X - g_start.X), (e.Y - g_start.Y));
                p.Dispose();

                // A fresh list replaces the old selection rather than extending it.
                checkedbtn = new ArrayList();

                for (int i = 0; i < btnmanage.Length; i++)
                {
                    if ((btnmanage[i].btn != null) && (btnmanage[i].x1 * rate > (g_start.X - 5)) && (btnmanage[i].y1 * rate > (g_start.Y - 5)) && ((btnmanage[i].x1 + btnmanage[i].width) * rate < e.X + 5) && ((btnmanage[i].y1 + btnmanage[i].height) * rate < (e.Y + 5)) && (btnmanage[i].Frm == this))
                    {
                        btnmanage[i].btn.BackColor = System.Drawing.Color.DeepSkyBlue;
                        btnmanage[i].mark = true;
                        checkedbtn.Add(i);
                    }
                    else
                    {
                        if (btnmanage[i].mark)
                        {
                            if (btnmanage[i].seltype == 0)
                            {
                                btnmanage[i].btn.BackColor = System.Drawing.Color.YellowGreen;
                            }
                            else
                            {
                                btnmanage[i].btn.BackColor = System.Drawing.Color.Teal;
                            }
                            btnmanage[i].mark = false;
                        }
                        continue;
                    }
                }

                // Copy is enabled only when at least one label was caught.
                if (checkedbtn.Count > 0)
                {
                    contextMenuStrip1.Items[0].Enabled = true;
                }

                // Define items are enabled only if the band has both width and height, and paste
                // also needs copy_flag. Indexes 3 to 9 are the mark, difference-mark, barcode,
                // OMR, QR code and 卷首区 items plus a separator; later items are not toggled here.
                if ((g_start.X != g_end.X) && (g_start.Y != g_end.Y))
                {
                    if (copy_flag)
                    {
                        contextMenuStrip1.Items[1].Enabled = true;
                    }
                    contextMenuStrip1.Items[3].Enabled = true;
                    contextMenuStrip1.Items[4].Enabled = true;
                    contextMenuStrip1.Items[5].Enabled = true;
                    contextMenuStrip1.Items[6].Enabled = true;
                    contextMenuStrip1.Items[7].Enabled = true;
                    contextMenuStrip1.Items[8].Enabled = true;
                    contextMenuStrip1.Items[9].Enabled = true;
                }
            }
        }

        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) return;     //Mono下右键打开菜单时也发MouseClick(Windows下菜单已盖住鼠标点,不发)
            // A plain left click undoes what the release handler set up: the selection is cleared,
            // and copy, paste and items 3 to 9 are disabled.
            panel1.Focus();
            pictureBox1.Invalidate();
            this.Update();
            DrawSyn();

            checkedbtn = new ArrayList();

            contextMenuStrip1.Items[0].Enabled = false;
            contextMenuStrip1.Items[1].Enabled = false;
            contextMenuStrip1.Items[3].Enabled = false;
            contextMenuStrip1.Items[4].Enabled = false;
            contextMenuStrip1.Items[5].Enabled = false;
            contextMenuStrip1.Items[6].Enabled = false;
            contextMenuStrip1.Items[7].Enabled = false;
            contextMenuStrip1.Items[8].Enabled = false;
            contextMenuStrip1.Items[9].Enabled = false;

            // This loop covers every window's labels, not just this one's. Labels whose BtnName
            // contains OMR are unmarked and recoloured by seltype, and labels whose text contains
            // 主观题 are made visible.
            for (int i = 0; i < btnmanage.Length; i++)
            {
                if ((btnmanage[i].btn != null) && (btnmanage[i].BtnName.IndexOf("OMR") >= 0))
                {
                    if (btnmanage[i].seltype == 0)
                    {
                        btnmanage[i].btn.BackColor = System.Drawing.Color.YellowGreen;
                    }
                    else
                    {
                        btnmanage[i].btn.BackColor = System.Drawing.Color.Teal;
                    }
                    btnmanage[i].mark = false;
                }
                if ((btnmanage[i].btn != null) && (btnmanage[i].btn.Text.IndexOf("主观题") >= 0))
                {
                    btnmanage[i].btn.Visible = true;
                    btnmanage[i].mark = false;
                }
            }
        }


        /// <summary>
        /// Adds one label to the selection without clearing the current one, so callers can build a
        /// multi-selection. Only the first matching slot is marked.
        /// </summary>
        public static void addBtnToChecked(Label btn)
        {
            for (int i = 0; i < btnmanage.Length; i++)
            {
                if ((btnmanage[i].btn != null) && (btn == btnmanage[i].btn))
                {
                    btnmanage[i].btn.BackColor = System.Drawing.Color.DeepSkyBlue;
                    btnmanage[i].mark = true;
                    checkedbtn.Add(i);
                    break;
                }
                else
                {
                }
            }
        }

        /// <summary>
        /// Moves every selected label to the smallest x1 among them, copying both that label's
        /// image x1 and its screen Left, then saves positions through DragComponent.saveBtnPos.
        /// Example: x1 values 120, 80 and 95 all become 80. With an empty selection nothing moves,
        /// but positions are still saved.
        /// </summary>
        public void setBtnLeftAlign()
        {
            BtnManage max = null;
            foreach (int i in checkedbtn)
            {
                if (max == null || btnmanage[i].x1 < max.x1)
                {
                    max = btnmanage[i];
                }
            }

            foreach (int i in checkedbtn)
            {
                btnmanage[i].x1 = max.x1;
                btnmanage[i].btn.Left = max.btn.Left;
            }
            DragComponent.saveBtnPos();
        }

        /// <summary>
        /// Same as left alignment on the Y axis: every selected label takes the smallest y1 and
        /// that label's Top.
        /// </summary>
        public void setBtnTopAlign()
        {
            BtnManage max = null;
            foreach (int i in checkedbtn)
            {
                if (max == null || (btnmanage[i].y1 < max.y1))
                {
                    max = btnmanage[i];
                }
            }

            foreach (int i in checkedbtn)
            {
                btnmanage[i].y1 = max.y1;
                btnmanage[i].btn.Top = max.btn.Top;
            }
            DragComponent.saveBtnPos();
        }

        /// <summary>
        /// Picks the selected label with the largest y1 and copies its y1 and Top to the others, so
        /// the labels line up on that label's top edge. Heights are left unchanged.
        /// </summary>
        public void setBtnBottomAlign()
        {
            BtnManage max = null;
            foreach (int i in checkedbtn)
            {
                if (max == null || (btnmanage[i].y1 > max.y1))
                {
                    max = btnmanage[i];
                }
            }

            foreach (int i in checkedbtn)
            {
                btnmanage[i].y1 = max.y1;
                btnmanage[i].btn.Top = max.btn.Top;
            }
            DragComponent.saveBtnPos();
        }

        /// <summary>
        /// Picks the largest x1 and copies that label's x1 and Left to the others. Widths are left
        /// unchanged, so right edges line up only when the widths match.
        /// </summary>
        public void setBtnRightAlign()
        {
            BtnManage max = null;
            foreach (int i in checkedbtn)
            {
                if (max == null || btnmanage[i].x1 > max.x1)
                {
                    max = btnmanage[i];
                }
            }

            foreach (int i in checkedbtn)
            {
                btnmanage[i].x1 = max.x1;
                btnmanage[i].btn.Left = max.btn.Left;
            }
            DragComponent.saveBtnPos();
        }

        /// <summary>
        /// Copies width and height from one reference label to every selected label. The reference
        /// has the smallest square root of the product of its x and y offsets from the drag start,
        /// in image pixels. Example at rate 1 with start (100,100): a label at (110,130) scores
        /// √300 ≈ 17.3 and beats one at (150,120) with √1000 ≈ 31.6. A negative product gives NaN,
        /// which compares false either way.
        /// </summary>
        public void setBtnSize()
        {
            BtnManage max = null;
            foreach (int i in checkedbtn)
            {
                if (max == null || (Math.Sqrt((btnmanage[i].x1 -g_start.X/rate) * (btnmanage[i].y1 - g_start.Y / rate)) < Math.Sqrt((max.x1 - g_start.X / rate) * (max.y1 - g_start.Y / rate))))
                {
                    max = btnmanage[i];
                }
            }

            foreach (int i in checkedbtn)
            {
                btnmanage[i].height = max.height;
                btnmanage[i].width = max.width;
                btnmanage[i].btn.Height = max.btn.Height;
                btnmanage[i].btn.Width = max.btn.Width;
            }
            DragComponent.saveBtnPos();
        }

        /// <summary>
        /// Frames the selection's bounding box: the union of the selected image rectangles, scaled
        /// by rate and added to the picture box as a bordered transparent Label. At least two
        /// labels must be selected.
        /// </summary>
        public void setZooming()
        {
            int iMinx = 0, iMiny = 0, iMaxx = 0, iMaxy = 0;

            if (checkedbtn.Count < 2)
            {
                MessageBox.Show("请选择至少两个OMR标记点");
                return;
            }

            foreach (int i in checkedbtn)
            {
                // Zero marks a bound as not yet set, so the first label seeds each bound. Example:
                // labels (10,20, w30, h10) and (50,5, w10, h40) give X 10 to 60 and Y 5 to 45.
                if ((btnmanage[i].x1 < iMinx) || (iMinx == 0))
                {
                    iMinx = btnmanage[i].x1;
                }
                if ((btnmanage[i].y1 < iMiny) || (iMiny == 0))
                {
                    iMiny = btnmanage[i].y1;
                }
                if (((btnmanage[i].x1 + btnmanage[i].width) > iMaxx) || (iMaxx == 0))
                {
                    iMaxx = btnmanage[i].x1 + btnmanage[i].width;
                }
                if (((btnmanage[i].y1 + btnmanage[i].height) > iMaxy) || (iMaxy == 0))
                {
                    iMaxy = btnmanage[i].y1 + btnmanage[i].height;
                }
            }

            iMinx = (int)(iMinx * this.rate);
            iMiny = (int)(iMiny * this.rate);
            iMaxy = (int)(iMaxy * this.rate);
            iMaxx = (int)(iMaxx * this.rate);

            selector = new Label();
            selector.BackColor = System.Drawing.Color.Transparent;
            selector.BorderStyle = BorderStyle.FixedSingle;

            selector.Location = new Point(iMinx, iMiny);
            selector.Width = iMaxx - iMinx;
            selector.Height = iMaxy - iMiny;
            pictureBox1.Controls.Add(selector);
        }

        /// <summary>
        /// Rejects a region only when start and end coincide on both axes, that is, a click without
        /// a drag. A drag along one axis only still passes.
        /// </summary>
        private bool checkRectExist()
        {
            if ((g_start.X == g_end.X) && (g_start.Y == g_end.Y))
            {
                MessageBox.Show("请指定区域！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Opens DefTxt. On confirmation it numbers a new 主观题 node and registers the block through
        /// LoadDll.AddZgt with kind 0 and the OCR block id held in getpara.OcrId. It then resets
        /// OcrId to -1, so contextMenuStrip1_Opening requires a new OCR score block before the next
        /// subjective area.
        /// </summary>
        private void 定义主观题ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            // 定义卷首区_Click shares DefTxt and sets this flag true. The two handlers differ in this
            // flag, the AddZgt kind and the linked id they pass.
            getpara.bdykzyq = false;
            DrawLastRect();

            bDefine = false;
            DefTxt dt = new DefTxt(this);
            dt.ShowDialog();

            ushort newblockid = 0;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("主观题{0:D2}", zgtCnt = (short)(zgtCnt + 1));
                tn = tn.Nodes.Add(nodestr);
                // X is divided by rate, and Y is flipped against the image height so LoadDll gets
                // a bottom-up rectangle. Example: g_srcH 1000, rate 2 and band (100,200)-(300,400)
                // give x 50 to 150 and y (2000-400)/2 = 800 to (2000-200)/2 = 900.
                newblockid = (ushort)LoadDll.AddZgt(cpageid, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), DefTxt.Outid, 0, (ushort)getpara.OcrId);
                // The format string has no {0}, so the caption shows only the output area number
                // taken from {1}.
                nodestr = string.Format("主观题" + "----输出区域号{1}", zgtCnt, DefTxt.Outid);


                // The label is placed in screen pixels; CreateNewBtn stores the image-pixel
                // equivalent in btnmanage.
                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), nodestr, this, 0);
                getpara.OcrId = -1;
                btn.BackColor = Color.Transparent;
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                // Records the output id and full score with kind 0 and link id 0, matching the
                // AddZgt call above.
                GlobalX.AddSelItemA(newblockid, DefTxt.Outid.ToString(), getpara.ocrscore, 0,0);
                //添加输出区域号
                nodestr = string.Format("输出区域号{0}", DefTxt.Outid);
                tn.Nodes.Add(nodestr);
                //主观题分值
                if ((getpara.sslid != "") && (getpara.sqyyhms == "1"))
                {
                    nodestr = string.Format("满分：{0}", getpara.ocrscore);
                    tn.Nodes.Add(nodestr);
                }

                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// iomrdylx 0 selects the plain OMR variant; the OMR score handler opens the same OmrDef
        /// with 1. The dialog opens only when a tree node is selected; otherwise the click just
        /// repaints.
        /// </summary>
        private void 定义客观题ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            getpara.iomrdylx = 0;
            DrawLastRect();
            if (mainform.treeView1.SelectedNode!= null)
            {
                OmrDef ofrm = new OmrDef(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
                ofrm.ShowDialog();
            }
            pictureBox1.Refresh();
        }


        /// <summary>
        /// Opens DefCode. On confirmation it registers the barcode with the type, use and begin/end
        /// positions read from DefCode's static fields, then adds a 条码 node with a child showing
        /// the use text.
        /// </summary>
        private void 定义条码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            bDefine = false;
            DefCode dcode = new DefCode(this);
            dcode.ShowDialog();

            Label btn;
            ushort newblockid = 0;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("条码{0:D2} ", codeCnt = (short)(codeCnt + 1));
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddCodeInfo(cpageid,(int)(g_start.X/rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), DefCode.CodeType, DefCode.CodeUse, DefCode.BeginPos, DefCode.EndPos);

                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "条码", this, 0);

                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                nodestr = string.Format("***{0}***", DefCode.strCodeUse);
                tn.Nodes.Add(nodestr);

                DragCtrl.initProperty(pictureBox1);
                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }


        private void 定义OCRToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            // ocrused 1 selects the score variant for DefOcr; the 考生号 handler sets 0.
            getpara.ocrused = 1;

            bDefine = false;
            DefOcr doc = new DefOcr(this);
            doc.ShowDialog();

            ushort newblockid = 0;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();

                Label btn;
                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("OCR{0:D2}", ocrCnt = (short)(ocrCnt + 1));
                tn = tn.Nodes.Add(nodestr);
                // A positive score gets its own child node; zero or below adds none.
                if (DefOcr.Score > 0)
                {
                    tn.Nodes.Add(DefOcr.Score.ToString());
                }
                newblockid = (ushort)LoadDll.AddOcrInfoA(cpageid,(int)(g_start.X/rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), DefOcr.RegCnt, DefOcr.Used, DefOcr.Score);
                // Kept so the next 主观题 definition links to this block. Until then
                // contextMenuStrip1_Opening enables 主观题 instead of OCR.
                getpara.OcrId = newblockid;
                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "OCR", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);
                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

       

        /// <summary>
        /// Same flow as the OMR handlers but opens OlrDef. The item is hidden by the designer and
        /// again on opening when NOMAX_def is "1".
        /// </summary>
        private void 定义8字码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();
            if (mainform.treeView1.SelectedNode != null)
            {
                OlrDef ofrm = new OlrDef(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
                ofrm.ShowDialog();
            }
            pictureBox1.Refresh();
        }

        /// <summary>
        /// Asks LoadDll.RegMark to find marks inside the band on the cached page image, and
        /// registers each one as a sync block with its own label and tree node. A page whose image
        /// is not cached shows a message and adds nothing.
        /// </summary>
        private void 定义标记点ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            int bmplen;
            byte pageid;
            int cnt, j, k, l, m;
            int syntype = 0;
            int buff_idx = 0;
            int synid = 0;
            Label btn = null;

            pageid = GlobalX.GetPageidByForm(this);
            buff_idx = GlobalX.GetBuffManageIndex(pageid);
            if (buff_idx < 0)
            {
                MessageBox.Show("该页图像未载入缓存,无法识别!", "提示");
                return;
            }
            bmplen = mainFrm.BmpBuffM[buff_idx].imglen;

            // The band goes through the same bottom-up conversion as the other handlers, together
            // with the raw image buffer and newFormat.dpi.
            cnt = LoadDll.RegMark(mainFrm.BmpBuffM[buff_idx].ImgBuf, bmplen, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), newFormat.dpi);
            for (int i = 0; i < cnt; i++)
            {
                syntype = LoadDll.GetMarkType(i);
                j = LoadDll.GetRegOmrPointPosX1(i);
                k = LoadDll.GetRegOmrPointPosY1(i);
                l = LoadDll.GetRegOmrPointPosX2(i);
                m = LoadDll.GetRegOmrPointPosY2(i);
                synid = LoadDll.AddSynInfo(pageid, j, k, l, m, (byte)syntype);
                // Detected Y values are bottom-up, and subtracting from g_srcH makes them
                // top-down. Example: g_srcH 1000 with Y1 800 and Y2 900 gives 200 and 100, so the
                // label's top is 100 and its height 100 before scaling by rate.
                k = g_srcH - k;
                m = g_srcH - m;
                btn = CreateNewBtn((ushort)synid, (int)(j * this.rate), (int)(m * this.rate), (int)((l - j) * this.rate), (int)((k - m) * this.rate), "标记点", this, 0);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(pageid);
                string nodestr = string.Format("标记点{0:D2}", syncnt = (short)(syncnt + 1));
                tn = tn.Nodes.Add(nodestr);
                GlobalX.AddNodeInfo(this, "标记点", pageid, tn, DefNodeData.NODE_OMR, btn);
                mainform.treeView1.ExpandAll();
                DragCtrl.initProperty(pictureBox1);

                // Called per mark so each new outline appears at once.
                DrawSyn();
            }
        }

        private void contextMenuStrip1_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Repaints the window so the Paint handler redraws mark outlines and the last band
            // once the menu is dismissed.
            this.Refresh();
        }

        /// <summary>
        /// Creates the overlay Label at a screen position and size, hooks the click, arrow-key and
        /// paint handlers, and records it in btnmanage with coordinates divided by frm.rate.
        /// Example: at rate 2 a label at (200,300) sized 80×40 is stored as x1 100, y1 150, width
        /// 40, height 20. addbtn takes height before width.
        /// </summary>
        public Label CreateNewBtn(ushort blockid, int x, int y, int width, int height, string text, BasePicFrm frm, int iseltype)
        {
            Label btn = new Label();
            btn.BackColor = System.Drawing.Color.Transparent;
            btn.BorderStyle = BorderStyle.FixedSingle;
            btn.Location = new Point(x, y);
            btn.Width = width;
            btn.Height = height;
            btn.Text = text;
            System.Drawing.Font font = new System.Drawing.Font("宋体", 12);
            btn.Font = font;
            btn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            pictureBox1.Controls.Add(btn);
            btn.Click += new EventHandler(btn_click);
            btn.PreviewKeyDown += new PreviewKeyDownEventHandler(btn_PreviewKeyDown);
            btn.Paint += new PaintEventHandler(btn_Paint);
            addbtn(blockid, btn, btn.Name, (int)(btn.Location.X/frm.rate), (int)(btn.Location.Y/frm.rate), (int)(height/frm.rate), (int)(width/frm.rate), this.g_srcH,frm, iseltype);
            return btn;
        }

        /// <summary>
        /// Each paint replaces the standard border with a one-pixel blue frame over the label's
        /// full size.
        /// </summary>
        private void btn_Paint(object sender, PaintEventArgs e)
        {
            Label btn = sender as Label;
            DrawBorder(e.Graphics, btn, Color.Blue, btn.Width, btn.Height);
        }

        /// <summary>
        /// Clearing BorderStyle removes the built-in border so only the drawn frame shows. Here x
        /// and y are the frame's width and height, not a position.
        /// </summary>
        private void DrawBorder(Graphics g, Label label, Color bordercolor, int x, int y)
        {
            label.BorderStyle = BorderStyle.None;
            label.BackColor = Color.Transparent;
            var rec = new System.Drawing.Rectangle(0, 0, x, y);
            ControlPaint.DrawBorder(g, rec, bordercolor, System.Windows.Forms.ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Marking arrows as input keys lets them reach the focused label, and each arrow moves it
        /// one screen pixel. This handler does not change the stored image coordinates in
        /// btnmanage.
        /// </summary>
        public void btn_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            Keys key = e.KeyCode;
            Label btn = sender as Label;
            if (key == Keys.Up)
            {
                e.IsInputKey = true;
                btn.Top = btn.Top - 1;
            }
            if (key == Keys.Down)
            {
                e.IsInputKey = true;
                btn.Top = btn.Top + 1;
            }
            if (key == Keys.Left)
            {
                e.IsInputKey = true;
                btn.Left = btn.Left - 1;
            }
            if (key == Keys.Right)
            {
                e.IsInputKey = true;
                btn.Left = btn.Left + 1;
            }
        }


        /// <summary>
        /// A click makes this label the only selection. When more than one label is already
        /// selected, the multi-selection is kept so it can still be aligned or resized.
        /// </summary>
        public void btn_click(object sender, EventArgs e)
        {
            //如果有多个控件被选中，不改变它们的选中状态
            if (checkedbtn.Count > 1)
            {
                return;
            }
            checkedbtn = new ArrayList();

            // Walks every window's slots. Other marked labels return to YellowGreen or Teal
            // according to seltype.
            for (int i = 0; i < btnmanage.Length; i++)
            {
                if ((btnmanage[i].btn != null) && (btnmanage[i].btn == (Label)sender))
                {
                    btnmanage[i].btn.BackColor = System.Drawing.Color.DeepSkyBlue;
                    btnmanage[i].mark = true;
                    checkedbtn.Add(i);
                }
                else
                {
                    if (btnmanage[i].mark)
                    {
                        if (btnmanage[i].seltype == 0)
                        {
                            btnmanage[i].btn.BackColor = System.Drawing.Color.YellowGreen;
                        }
                        else
                        {
                            btnmanage[i].btn.BackColor = System.Drawing.Color.Teal;
                        }
                        btnmanage[i].mark = false;
                    }
                }
            }
        }



        /// <summary>
        /// Redraws the sync outlines and the last band with a throwaway Graphics. The preceding
        /// Update flushes pending paints first, so they do not wipe what is drawn here.
        /// </summary>
        public void DrawLastRect()
        {
            pictureBox1.Update();
            Graphics g = pictureBox1.CreateGraphics();
            DrawSyn();
            using (Pen p = new Pen(Color.SkyBlue, 3))
                g.DrawRectangle(p, g_start.X, g_start.Y, (g_end.X - g_start.X), (g_end.Y - g_start.Y));
            g.Dispose();
        }

        /// <summary>
        /// Fills the first free slot. When all 10240 slots are taken, the label is still shown but
        /// not recorded, so zoom, selection and alignment ignore it.
        /// </summary>
        public void addbtn(ushort blockid, Label btn, string name, int x1, int y1, int height, int width, int imgh,BasePicFrm basefrm,int seltype)
        {
            int i = 0;
            for (i = 0; i < btnmanage.Length; i++)
            {
                if ((btnmanage[i].BtnName == "") && (btnmanage[i].btn == null))
                {
                    btnmanage[i].BtnName = name;
                    btnmanage[i].x1 = x1;
                    btnmanage[i].y1 = y1;
                    btnmanage[i].height = height;
                    btnmanage[i].width = width;
                    btnmanage[i].mark = false;
                    btnmanage[i].btn = btn;
                    btnmanage[i].blockid = blockid;
                    btnmanage[i].ImgH = imgh;
                    btnmanage[i].Frm = basefrm;
                    btnmanage[i].seltype = seltype;
                    break;
                }
            }
        }

        /// <summary>
        /// Used by ProcessDialogKey to send a message to each moved label's window handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        private static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Arrow keys move every marked label in btnmanage, in any window, by one screen pixel, and
        /// recompute its image coordinate from the new position. Example: at rate 2, Top 201 gives
        /// y1 100 after truncation. Each moved label is sent a message, then the picture repaints.
        /// Returning true marks the key handled, and other keys go to the base handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                    for (int i = 0; i < btnmanage.Length; i++)
                    {
                        if (btnmanage[i].mark)
                        {
                            btnmanage[i].btn.Top = btnmanage[i].btn.Top - 1;
                            btnmanage[i].y1 = (int)(btnmanage[i].btn.Top / btnmanage[i].Frm.rate);
                            BasePicFrm.SendMessage(btnmanage[i].btn.Handle, 0x2A3, 0, 0);
                        }
                    }
                    pictureBox1.Invalidate();
                    this.Update();
                    DrawSyn();
                    return true;
                case Keys.Left:
                    for (int i = 0; i < btnmanage.Length; i++)
                    {
                        if (btnmanage[i].mark)
                        {
                            btnmanage[i].btn.Left = btnmanage[i].btn.Left - 1;
                            btnmanage[i].x1 = (int)(btnmanage[i].btn.Left / btnmanage[i].Frm.rate);
                            BasePicFrm.SendMessage(btnmanage[i].btn.Handle, 0x2A3, 0, 0);
                        }
                    }
                    pictureBox1.Invalidate();
                    this.Update();
                    DrawSyn();
                    return true;
                case Keys.Down:
                    for (int i = 0; i < btnmanage.Length; i++)
                    {
                        if (btnmanage[i].mark)
                        {
                            btnmanage[i].btn.Top = btnmanage[i].btn.Top + 1;
                            btnmanage[i].y1 = (int)(btnmanage[i].btn.Top / btnmanage[i].Frm.rate);
                            BasePicFrm.SendMessage(btnmanage[i].btn.Handle, 0x2A3, 0, 0);
                        }
                    }
                    pictureBox1.Invalidate();
                    this.Update();
                    DrawSyn();
                    return true;
                case Keys.Right:
                    for (int i = 0; i < btnmanage.Length; i++)
                    {
                        if (btnmanage[i].mark)
                        {
                            btnmanage[i].btn.Left = btnmanage[i].btn.Left + 1;
                            btnmanage[i].x1 = (int)(btnmanage[i].btn.Left / btnmanage[i].Frm.rate);
                            BasePicFrm.SendMessage(btnmanage[i].btn.Handle, 0x2A3, 0, 0);
                        }
                    }
                    pictureBox1.Invalidate();
                    this.Update();
                    DrawSyn();
                    return true;
                default:
                    return base.ProcessDialogKey(keyData);
            }
        }

        /// <summary>
        /// Highlights this page's face node in red and turns the previously highlighted node
        /// DodgerBlue; mainFrm.LastClickNode tracks which node that is. A window without a face
        /// node leaves the tree untouched.
        /// </summary>
        public void BasePicFrm_Activated(object sender, EventArgs e)
        {
            TreeNode tn;
            tn = GlobalX.GetFaceNodeByForm(this);
            if (tn != null)
            {
                tn.ForeColor = Color.Red;
                if ((mainFrm.LastClickNode != null) && (mainFrm.LastClickNode != tn))
                {
                    mainFrm.LastClickNode.ForeColor = Color.DodgerBlue;
                }
                mainFrm.LastClickNode = tn;
            }
        }


        /// <summary>
        /// Hidden by the designer. When shown, it opens OmrCreate for the band, but only if a tree
        /// node is selected.
        /// </summary>
        private void 生成OMR区域ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();
            if (mainform.treeView1.SelectedNode != null)
            {
                OmrCreate ocreatefrm = new OmrCreate(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
                ocreatefrm.ShowDialog();
            }
            pictureBox1.Refresh();
        }
        
        /// <summary>
        /// Wired to the 定义主观题扩展区域 item, not the 卷首区 item. It defines an extension area with kind 1
        /// for both AddZgt and AddSelItemA, and passes DefTxt.selectid as the linked area in place
        /// of getpara.OcrId. It still resets OcrId to -1.
        /// </summary>
        private void 定义卷首区_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            getpara.bdykzyq = true;
            DrawLastRect();

            bDefine = false;
            DefTxt dt = new DefTxt(this);
            dt.ShowDialog();

            ushort newblockid = 0;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("主观题{0:D2}", zgtCnt = (short)(zgtCnt + 1));
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddZgt(cpageid, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), DefTxt.Outid,1, DefTxt.selectid);
                nodestr = string.Format("主观题" + "----输出区域号{1}", zgtCnt, DefTxt.Outid);
                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), nodestr, this, 0);
                getpara.OcrId = -1;
                btn.BackColor = Color.Transparent;
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                GlobalX.AddSelItemA(newblockid, DefTxt.Outid.ToString(), getpara.ocrscore, 1, DefTxt.selectid);
                //添加输出区域号
                nodestr = string.Format("扩展区域输出区域号{0}",DefTxt.Outid);
                tn.Nodes.Add(nodestr);
                // DefTxt.kzqytxt is shown as the main area number under the extension node.
                nodestr = string.Format("主区域号：{0}", DefTxt.kzqytxt);
                tn.Nodes.Add(nodestr);
            
                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// Walks this page's sync blocks by index from 0 until LoadDll.GetNextSynId returns 0 or
        /// less. It fetches each block's bottom-up rectangle and draws it flipped and scaled in
        /// light green on the picture box. Example: g_srcH 1000, rate 0.5 and block y1 800 give
        /// screen Y (1000-800)*0.5 = 100.
        /// </summary>
        public void DrawSyn()
        {
            int synid = 0;
            int synidx = 0;
            int synshape = 0;
            byte pageid = GlobalX.GetPageidByForm(this);
            int x1 = 0, x2 = 0;
            int y1 = 0, y2 = 0;

            // The control does not keep output drawn through CreateGraphics, so callers repeat
            // DrawSyn after each repaint or scroll.
            Graphics g = pictureBox1.CreateGraphics();
            Pen p = new Pen(Color.LightGreen, 3);

            while ((synid = LoadDll.GetNextSynId(pageid, synidx)) > 0)
            {
                LoadDll.GetSynInfo((ushort)synid, ref synshape);
                LoadDll.GetBlockPos((ushort)synid, ref x1, ref y1, ref x2, ref y2);
                x1 = (int)(x1 * this.rate);
                x2 = (int)(x2 * this.rate);
                y1 = (int)((g_srcH - y1) * this.rate);
                y2 = (int)((g_srcH - y2) * this.rate);

                Point p1 = new Point(0, 0);
                Point p2 = new Point(0, 0);

                // synshape is forced to 5, so the full rectangle is always drawn and the directional
                // shapes are never used.
                synshape = 5;
                if (synshape == 1)  //左
                {
                    p1.X = x1; p1.Y = y2;
                    p2.X = x1; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y2;
                    p2.X = x1; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x1; p1.Y = y2;
                    p2.X = x2; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                }
                else if (synshape == 2)  //上
                {
                    p1.X = x1; p1.Y = y2;
                    p2.X = x2; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y2;
                    p2.X = x2; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y1;
                    p2.X = x1; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                }
                else if (synshape == 3)  //右
                {
                    p1.X = x1; p1.Y = y2;
                    p2.X = x1; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x1; p1.Y = y1;
                    p2.X = x2; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y1;
                    p2.X = x1; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                }
                else if (synshape == 4)  //下
                {
                    p1.X = x1; p1.Y = y1;
                    p2.X = x2; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y1;
                    p2.X = x2; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y2;
                    p2.X = x1; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                }
                else if (synshape == 5)  //全方
                {
                    p1.X = x1; p1.Y = y2;
                    p2.X = x1; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x1; p1.Y = y1;
                    p2.X = x2; p2.Y = y1;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y1;
                    p2.X = x2; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                    p1.X = x2; p1.Y = y2;
                    p2.X = x1; p2.Y = y2;
                    g.DrawLine(p, p1, p2);
                }
                synidx++;
            }
            p.Dispose();
            g.Dispose();
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            // Every repaint redraws the sync outlines and then the band held in g_start and g_end.
            DrawSyn();
            DrawLastRect();
        }



        /// <summary>
        /// Detects and registers marks like the mark handler, and also passes each one to
        /// LoadDll.SetMainSyn. Each mark gets the 差异标记点 caption and its own counter, and the window
        /// is refreshed per mark instead of reinitialising DragCtrl.
        /// </summary>
        private void 定义差异定位点ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            int bmplen;
            byte pageid;
            int cnt, j, k, l, m;
            int syntype = 0;
            int buff_idx = 0;
            int synid = 0;
            Label btn = null;

            pageid = GlobalX.GetPageidByForm(this);
            buff_idx = GlobalX.GetBuffManageIndex(pageid);
            if (buff_idx < 0)
            {
                MessageBox.Show("该页图像未载入缓存,无法识别!", "提示");
                return;
            }
            bmplen = mainFrm.BmpBuffM[buff_idx].imglen;

            cnt = LoadDll.RegMark(mainFrm.BmpBuffM[buff_idx].ImgBuf, bmplen, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), newFormat.dpi);
            for (int i = 0; i < cnt; i++)
            {
                syntype = LoadDll.GetMarkType(i);
                j = LoadDll.GetRegOmrPointPosX1(i);
                k = LoadDll.GetRegOmrPointPosY1(i);
                l = LoadDll.GetRegOmrPointPosX2(i);
                m = LoadDll.GetRegOmrPointPosY2(i);
                synid = LoadDll.AddSynInfo(pageid, j, k, l, m, (byte)syntype);
                LoadDll.SetMainSyn(synid);
                k = g_srcH - k;
                m = g_srcH - m;
                btn = CreateNewBtn((ushort)synid, (int)(j * this.rate), (int)(m * this.rate), (int)((l - j) * this.rate), (int)((k - m) * this.rate), "差异标记点", this, 0);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(pageid);
                string nodestr = string.Format("差异标记点{0:D2}", cysyncnt = (short)(cysyncnt + 1));
                tn = tn.Nodes.Add(nodestr);
                GlobalX.AddNodeInfo(this, "差异标记点", pageid, tn, DefNodeData.NODE_OMR, btn);
                mainform.treeView1.ExpandAll();

                this.Refresh();
                DrawSyn();
            }
        }



        /// <summary>
        /// Runs OmrCreate's copy on the band without showing its form, then sets the static
        /// copy_flag and enables paste. A click without a drag shows the region prompt and copies
        /// nothing.
        /// </summary>
        public void OmrCopy()
        {
            if (!checkRectExist()) return;
            OmrCreate ocreatefrm = new OmrCreate(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
            ocreatefrm.OmrCopy();
            copy_flag = true;
            contextMenuStrip1.Items[1].Enabled = true;
        }

        /// <summary>
        /// Needs a real band like every define action. Any window can offer paste once copy_flag is
        /// set, because the flag is static.
        /// </summary>
        public void OmrPaste()
        {
            if (!checkRectExist()) return;
            OmrCreate ocreatefrm = new OmrCreate(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
            ocreatefrm.OmrPaste();
        }

        private void 复制ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OmrCopy();
        }

        private void 粘贴ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OmrPaste();
        }

        /// <summary>
        /// Runs each time the menu opens, and always hides the title and footer items. With
        /// NOMAX_def "1" it hides the QR, OMR score, OCR score, OMR generation and OLR items.
        /// Otherwise, in the sslid plus sqyyhms "1" setup, OCR is enabled while getpara.OcrId is
        /// -1, and 主观题 once an OCR block id is pending. The OCR student-number item is shown in
        /// both branches.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            contextMenuStrip1.Items["定义答题卡标题ToolStripMenuItem"].Visible = false;
            contextMenuStrip1.Items["定义答题卡页脚ToolStripMenuItem"].Visible = false;
            if (getpara.NOMAX_def == "1")
            {
               contextMenuStrip1.Items["定义二维码ToolStripMenuItem"].Visible = false;
               contextMenuStrip1.Items["定义OMR分数ToolStripMenuItem"].Visible = false;
               contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Visible = false;
                contextMenuStrip1.Items["生成OMR区域ToolStripMenuItem"].Visible = false;
                contextMenuStrip1.Items["定义8字码ToolStripMenuItem"].Visible = false;
                contextMenuStrip1.Items["定义OCR考生号ToolStripMenuItem"].Visible = true;
            }
            else
            {
                if ((getpara.sslid != "") && (getpara.sqyyhms == "1"))
                {
                    if (getpara.OcrId == -1)
                    {
                        contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Enabled = true;
                        contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Enabled = false;
                    }
                    else
                    {
                        contextMenuStrip1.Items["定义OCRToolStripMenuItem"].Enabled = false;
                        contextMenuStrip1.Items["定义主观题ToolStripMenuItem"].Enabled = true;
                    }
                }
                contextMenuStrip1.Items["定义OCR考生号ToolStripMenuItem"].Visible = true;
            }

        }

        /// <summary>
        /// Same flow as the OCR score handler but with ocrused 0. It also stores its block id in
        /// getpara.OcrId, so the next 主观题 definition links to this block.
        /// </summary>
        private void 定义OCR考生号ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            getpara.ocrused = 0;

            bDefine = false;
            DefOcr doc = new DefOcr(this);
            doc.ShowDialog();

            ushort newblockid = 0;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();

                Label btn;
                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("OCR{0:D2}", ocrCnt = (short)(ocrCnt + 1));
                tn = tn.Nodes.Add(nodestr);
                if (DefOcr.Score > 0)
                {
                    tn.Nodes.Add(DefOcr.Score.ToString());
                }
                newblockid = (ushort)LoadDll.AddOcrInfoA(cpageid, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), DefOcr.RegCnt, DefOcr.Used, DefOcr.Score);
                getpara.OcrId = newblockid;
                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "OCR", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);
                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// Adds the QR region without a dialog. It crops the band from the cached page image,
        /// writes the crop to omrjpgtmp.bmp beside the executable, decodes it with ZXing, keeps the
        /// text in gvar.skmewm, and then registers the block through LoadDll.AddCode8Info.
        /// </summary>
        private void 定义二维码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            bDefine = true;
            Label btn;
            ushort newblockid = 0;

            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);

                float g_StartX = g_start.X;
                float g_EndX = g_end.X;
                float g_StartY = g_start.Y;
                float g_EndY = g_end.Y;
                float g_Srch = g_srcH;

                int buff_idx = GlobalX.GetBuffManageIndex(cpageid);
                if (buff_idx < 0)
                {
                    MessageBox.Show("该页图像未载入缓存,无法识别!", "提示");
                    return;
                }
                // Sends the band in bottom-up image pixels along with the page buffer; the crop
                // comes back in omrbuf with its length in omrlen.
                LoadDll.GetOmrArea(mainFrm.BmpBuffM[buff_idx].imglen, newFormat.dpi, (int)(g_StartX / rate), (int)((g_Srch * rate - g_EndY) / rate), (int)(g_EndX / rate),
                    (int)((g_Srch * rate - g_StartY) / rate),1,1, mainFrm.BmpBuffM[buff_idx].ImgBuf, omrbuf, ref omrlen);

                string tmp = string.Format("\\omrjpgtmp.bmp");
                // An existing temporary file is deleted first. If deletion throws an IOException,
                // the user is told and the region is not added.
                if (File.Exists(Application.StartupPath + tmp))
                {
                    try
                    {
                        //显式删除文件
                        File.Delete(Application.StartupPath + tmp);
                    }
                    catch (System.IO.IOException err)
                    {
                        //文件操作错误提示信息
                        var msg = string.Format(err.Message + "请先删除此文件!");
                        MessageBox.Show(msg);
                        return;
                    }
                }
                LoadDll.Save_File(Application.StartupPath + tmp, omrbuf, omrlen);
                // The bitmap is read from the in-memory buffer, not from the file just saved.
                MemoryStream ms = new MemoryStream(omrbuf);
                Bitmap readBmp = (Bitmap)Image.FromStream(ms);
                //新建BarcodeReader对象,用于读取BMP图像.
                BarcodeReader read;
                Result result;

                try
                {
                    read = new BarcodeReader();
                    read.Options.CharacterSet = "UTF-8";
                    // ZXing's Decode returns null when no code is found, and reading Text then
                    // throws, which the catch turns into a message. The block is still added
                    // afterwards, and gvar.skmewm keeps its previous value.
                    result = read.Decode(readBmp);
                    gvar.skmewm = result.Text.ToString();
                }
                catch
                {
                    MessageBox.Show("二维码无法识别");
                }
                readBmp.Dispose();
                ms.Close();

                // Numbered with code8Cnt. The overlay label reads 条码, and the child node shows
                // DefCode.strCodeUse as left by the last barcode definition.
                string nodestr = string.Format("二维码{0:D2} ", code8Cnt = (short)(code8Cnt + 1));
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddCode8Info(cpageid, (int)(g_start.X / rate), (int)((g_srcH * this.rate - g_end.Y) / this.rate), (int)(g_end.X / rate), (int)((g_srcH * this.rate - g_start.Y) / this.rate), 0);

                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "条码", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                nodestr = string.Format("***{0}***", DefCode.strCodeUse);
                tn.Nodes.Add(nodestr);

                DragCtrl.initProperty(pictureBox1);
                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// Adds a 卷首区 block without a dialog, through AddZgt with kind 2 and output id 0.
        /// </summary>
        private void 定义卷首区ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            ushort newblockid = 0;

            bDefine = true;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("卷首区");
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddZgt(cpageid,
                    (int)(g_start.X / rate),
                    (int)((g_srcH * this.rate - g_end.Y) / this.rate),
                    (int)(g_end.X / rate),
                    (int)((g_srcH * this.rate - g_start.Y) / this.rate), 0, 2, 0);
                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "卷首区", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        private void 定义OMR分数ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            // iomrdylx 1 opens OmrDef in its score variant; like the plain OMR handler, it needs a
            // selected tree node.
            getpara.iomrdylx = 1;
            DrawLastRect();
            if (mainform.treeView1.SelectedNode != null)
            {
                OmrDef ofrm = new OmrDef(this, g_start.X, g_start.Y, g_end.X, g_end.Y, g_srcH, g_srcW);
                ofrm.ShowDialog();
            }
            pictureBox1.Refresh();

        }

        /// <summary>
        /// Registers a 二次识别区 block through AddZgt with kind 3, with no dialog and output id 0.
        /// </summary>
        private void 定义二次识别区域ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            ushort newblockid = 0;

            bDefine = true;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("二次识别区");
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddZgt(cpageid,
                    (int)(g_start.X / rate),
                    (int)((g_srcH * this.rate - g_end.Y) / this.rate),
                    (int)(g_end.X / rate),
                    (int)((g_srcH * this.rate - g_start.Y) / this.rate), 0, 3, 0);

                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "二次识别区", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// Registers a title block through AddZgt with kind 4. contextMenuStrip1_Opening hides this
        /// item every time the menu opens.
        /// </summary>
        private void 定义答题卡标题ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            ushort newblockid = 0;

            bDefine = true;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("答题卡标题");
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddZgt(cpageid,
                    (int)(g_start.X / rate),
                    (int)((g_srcH * this.rate - g_end.Y) / this.rate),
                    (int)(g_end.X / rate),
                    (int)((g_srcH * this.rate - g_start.Y) / this.rate), 0, 4, 0);

                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "答题卡标题", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }

        /// <summary>
        /// Registers a footer block through AddZgt with kind 5. Like the title item, it is hidden
        /// on every menu opening.
        /// </summary>
        private void 定义答题卡页脚ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!checkRectExist()) return;
            DrawLastRect();

            ushort newblockid = 0;

            bDefine = true;
            if (bDefine)
            {
                pictureBox1.Invalidate();
                this.Update();
                DrawSyn();
                Label btn;

                byte cpageid = GlobalX.GetPageidByForm(this);
                TreeNode tn = GlobalX.GetFaceNodeByPageid(cpageid);
                string nodestr = string.Format("答题卡页脚");
                tn = tn.Nodes.Add(nodestr);
                newblockid = (ushort)LoadDll.AddZgt(cpageid,
                    (int)(g_start.X / rate),
                    (int)((g_srcH * this.rate - g_end.Y) / this.rate),
                    (int)(g_end.X / rate),
                    (int)((g_srcH * this.rate - g_start.Y) / this.rate), 0, 5, 0);

                btn = CreateNewBtn(newblockid, (int)g_start.X, (int)g_start.Y, (int)(g_end.X - g_start.X), (int)(g_end.Y - g_start.Y), "答题卡页脚", this, 0);
                GlobalX.AddNodeInfo(this, nodestr, cpageid, tn, DefNodeData.NODE_OMR, btn);
                DragCtrl.initProperty(pictureBox1);

                mainform.treeView1.ExpandAll();
            }
            else
            {
                DrawLastRect();
            }
        }


    }

}
