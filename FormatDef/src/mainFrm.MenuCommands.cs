/*
 * Handles the main window's menu, toolbar and tree commands for an answer-sheet format editor.
 * Page images go into dockable picture windows and are registered with the native core through
 * LoadDll. Regions, questions and marks are edited or deleted through the tree, each identified by
 * the substrings in its node text. Several structures must stay in step: treeView1 nodes, the NTF
 * array that maps nodes to windows, page ids and labels, the label registry BasePicFrm.btnmanage,
 * the BmpBuffM buffers and the core's blocks. A deletion usually looks up the label and block id
 * first, then removes the core block and registry entries, and finally disposes the Label and
 * removes the tree node.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using WeifenLuo.WinFormsUI.Docking;
using Aliyun.OSS;
using ZXing;
using ZXing.Common;


namespace FormatDef
{
    public partial class mainFrm : Form
    {
        /*
         * 功能:   同步标记线绘制.  刷新画面
         * 参数:   baseFrm: 窗口句柄, blockid:块的id
         * 返回值: void
         * 
         */
        private void MarkSingleSyn( BasePicFrm frm, ushort blockid)
        {
            int pageid = GlobalX.GetPageidByForm(this);
            int left=0, right=0,top=0, bottom=0;            
            int synshape=0;
            int angle = 0;            
            // CreateGraphics paints straight onto the picture box, so these lines are not kept in
            // the image and disappear at the next repaint of that area.
            Graphics g= frm.pictureBox1.CreateGraphics();            
            Pen p = new Pen(Color.LightGreen, 3);

            // The shape code and the block rectangle both come from the core, in source-image
            // pixels with the vertical axis counted from the bottom.
            LoadDll.GetSynInfo(blockid, ref synshape);
            LoadDll.GetBlockPos(blockid, ref left, ref top, ref right, ref bottom);
            left = (int)(left * frm.rate);
            right = (int)(right * frm.rate);
            // Y is flipped and scaled to screen space: with g_srcH 1000, rate 0.5, top 900 and
            // bottom 800, screen top is (1000-900)*0.5 = 50 and screen bottom is 100.
            top = (int)((frm.g_srcH-top) * frm.rate);
            bottom = (int)((frm.g_srcH-bottom) * frm.rate);
                       
            Point p1 = new Point(0, 0);
            Point p2 = new Point(0, 0);
            // synshape picks which three sides of the block box, or all four for value 5, are drawn;
            // any other value draws nothing and only the Graphics object and pen are disposed.
            if (synshape == 1)
            {
                // Shape 1 is a triangle with its right angle at the lower-left corner: left edge,
                // bottom edge and the diagonal from lower-right to upper-left.
                p1.X = left;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = top;
                g.DrawLine(p, p1, p2);

                p1.X = right;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = top;
                g.DrawLine(p, p1, p2);

                p1.X = left;
                p1.Y = bottom;
                p2.X = right;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
            }
            else if (synshape == 2)
            {
                // Shape 2 is a triangle with its right angle at the lower-right corner: bottom
                // edge, right edge and the diagonal from upper-right to lower-left.
                p1.X = left;
                p1.Y = bottom;
                p2.X = right;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = bottom;
                p2.X = right;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = top;
                p2.X = left;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
            }
            else if (synshape == 3)
            {
                // Shape 3 is a triangle with its right angle at the upper-left corner: left edge,
                // top edge and the diagonal from upper-right to lower-left.
                p1.X = left;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = left;
                p1.Y = top;
                p2.X = right;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = top;
                p2.X = left;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
            }
            else if (synshape == 4)
            {
                // Shape 4 is a triangle with its right angle at the upper-right corner: top edge,
                // right edge and the diagonal from lower-right to upper-left.
                p1.X = left;
                p1.Y = top;
                p2.X = right;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = top;
                p2.X = right;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
            }
            else if (synshape == 5)
            {
                // Shape 5 traces the full rectangle, edge by edge, clockwise on screen.
                p1.X = left;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = left;
                p1.Y = top;
                p2.X = right;
                p2.Y = top;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = top;
                p2.X = right;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
                p1.X = right;
                p1.Y = bottom;
                p2.X = left;
                p2.Y = bottom;
                g.DrawLine(p, p1, p2);
            }
            p.Dispose();
            g.Dispose();
        }
        
        /* 
         * 功能:  为选中的页码节点增加A面或B面节点.
         * 参数:  sender对象， e事件
         * 返回值: void         
         */
        private void 打开图像ToolStripMenuItem1_Click(object sender, EventArgs e)
        {            
            // The side is chosen by how many children the selected page node already has: none
            // gives "A面", one gives "B面", and a third side is refused with a message.
            if (treeView1.SelectedNode.Nodes.Count == 0)
            {
                treeView1.SelectedNode.Nodes.Add("A面");                             
            }
            else if (treeView1.SelectedNode.Nodes.Count == 1)
            {
                treeView1.SelectedNode.Nodes.Add("B面");                    
            }
            else
            {
                MessageBox.Show("一张答题卡最多只有两面!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            treeView1.ExpandAll();            
        }
        /*
         * 功能:   读取文件到缓冲区中
         * 参数:   path:文件路径
         * 返回值: 缓冲区的地址
         */
        private MemoryStream ReadFile(string path)
        {
            // Returns null when the path does not exist.
            if (File.Exists(path) == false)
            {
                return null;
            }
            // The whole file is copied into memory and the FileStream is closed on return.
            // Image.FromStream needs its stream to stay alive for the image's lifetime, and a
            // MemoryStream does this without holding the temp file open, so the same file can be
            // rewritten on the next load.
            using (FileStream fs = new FileStream(path, FileMode.Open))
            {
                byte[] b = new byte[fs.Length];
                fs.Read(b, 0, b.Length);
                MemoryStream stream = new MemoryStream(b);
                return stream;
            }            
        }

        /*
         * 功能:  打开一个图像，这个图像是用来设置格式的背景图片,创建一个新页面,将图片加入页面.
         * 参数:  sender对象， e事件
         * 返回值: void         
         */
        private void 打开图像ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string[] filename=null;            
            MemoryStream ms=null;
            int imglen=0;
           
            // Only the first selected file is used, even if the dialog allows several.
            if (openFileDialog2.ShowDialog() == DialogResult.OK)
            {
                filename = openFileDialog2.FileNames;                
            }            
            else
            {
                return;
            }

			string temppath;
			temppath =System.Environment.GetEnvironmentVariable("TEMP");
			BasePicFrm frm;

			// The window is created before the type check so it can be disposed on a rejected
			// type; if the selected side already has a window, this variable is pointed at that
			// window instead.
			frm = new BasePicFrm(this);
          
            /* 设置为mdiparent*/
            frm.MdiParent = this;
            /*
             * 加载图像到缓冲区,并处理标记. 
             */
            Image img=null;                        
            // The whole extension after the last dot; "JPEG" is read as a JPG.
            String ftype = filename[0].Substring(filename[0].LastIndexOf(".") + 1);
            /*格式传入进来的必须是大写  */
            ftype = ftype.ToUpper();
            
			string picpath;
			picpath = temppath + "\\tmpRato.jpg";
			// The match is on a substring of the upper-cased extension. The second argument to the
			// core is 3 for JPG/JPEG and 1 for BMP, and both cases write their result to the same
			// tmpRato.jpg file in TEMP.
			if (ftype.IndexOf("JPG") >= 0 || ftype.IndexOf("JPEG") >= 0)
			{
				LoadDll.new_ComputeAngle(filename[0], 3, picpath, 3);
			}
			else if (ftype.IndexOf("BMP") >= 0)
			{
				LoadDll.new_ComputeAngle(filename[0], 1, picpath, 3);
			}
			else
			{
				MessageBox.Show("只能打开JPG或BMP格式的图像!", "提示");
				frm.Dispose();
				return;
			}

			// From here on, the displayed image and every buffer come from the core's output file,
			// not the user's file; filename[0] is overwritten so that Read_File, MyJpg2Bmp and
			// AddBmpBuff all read that output.
			ms = ReadFile(picpath);
			img = Image.FromStream(ms);
			filename[0] = picpath;

			/* 检查当前节点是否已经创建了窗口,如果已经创建了窗口就只是简单的替换显示窗口的图片 */
			string nodename = treeView1.SelectedNode.Parent.Text + treeView1.SelectedNode.Text;
			// The key is parent text plus node text, the same concatenation passed to AddNodeInfo
			// when a page is first registered, so a page side that has already been loaded is
			// found here.
			for (int i = 0; i < NTF.Length; i++)
			{
				if (NTF[i].nodename.Equals(nodename) == true)
				{
					frm = (BasePicFrm)NTF[i].frm;
					// When an existing window is reused, its current zoom rate is kept and the
					// picture box is resized to the scaled image size.
					frm.pictureBox1.Width = (int)(img.Width * frm.rate);
					frm.pictureBox1.Height = (int)(img.Height * frm.rate);
					frm.pictureBox1.Image = img;
					frm.g_srcImg = img;
					frm.g_srcH = img.Height;
					frm.g_srcW = img.Width;

					/* 读取位图到缓冲区,尺寸信息使用图像从文件加载时提供的 */
					LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
					// The shared buffer is zeroed before the read; imglen is the byte count that
					// AddImg takes, together with the image's own height and width.
					imglen = LoadDll.Read_File(filename[0], LoadDll.ImgBuf);
					/* 将图像放入核心算法管理的内存中 */
					LoadDll.AddImg(NTF[i].pageid, newFormat.dpi, LoadDll.ImgBuf, imglen, 0, img.Height, img.Width);

					// Every one of the six BmpBuffM slots whose pageid matches is refilled from
					// the new image; slots for other pages are untouched.
					for (int j = 0; j < 6; j++)
					{
						if (BmpBuffM[j].pageid == NTF[i].pageid)
						{
							LoadDll.memset(BmpBuffM[j].ImgBuf, 0, BmpBuffM[j].ImgBuf.Length);
							BmpBuffM[j].imglen = LoadDll.MyJpg2Bmp(filename[0], BmpBuffM[j].ImgBuf);
						}
					}

					/* 标记区域和按钮处理 */
					frm.BasePicFrm_Activated(sender, e);
					/* 最后要记得使用保存按钮的设置*/
					DragComponent.saveBtnPos();

					// This replacement path returns here, so no new page is added to the core and
					// no new node mapping is made.
					MessageBox.Show("更换图像后，建议重新识别标记点！", "提示");
					return;
				}
			}

			/* 加载标记图像 */

			frm.Show(dockPanel1);
			/* 设置窗口大小 */
			frm.pictureBox1.Width = img.Width;
			// A new window starts at full source size, with the zoom rate not applied to the
			// picture box.
			frm.pictureBox1.Height = img.Height;
			frm.pictureBox1.Image = img;
			frm.panel1.Controls.Add(frm.pictureBox1);
			frm.panel1.AutoScroll = true;
			/*设置窗口的原始值  */
			frm.g_srcImg = img;
			// g_srcH and g_srcW hold the source dimensions that MarkSingleSyn uses to flip and
			// scale core coordinates.
			frm.g_srcH = frm.pictureBox1.Image.Height;
			frm.g_srcW = frm.pictureBox1.Image.Width;
			/* 设置主窗口页面的标题,使得主界面关联到这个窗口 */
			frm.TabText = treeView1.SelectedNode.Parent.Text + "---" + treeView1.SelectedNode.Text;	//树根+树段点名称
			/* 加载页面数据,先确定页码数,再确定AB面信息   */
			/* 计算pageidx  */
			String tmp = treeView1.SelectedNode.Parent.Text;
			// The first and last characters of the page node text are dropped and the rest is
			// parsed as the page number; for example, "[2]" gives 2. Int32.Parse throws if what
			// remains is not a number.
			tmp = tmp.Substring(1, tmp.Length - 1);
			tmp = tmp.Substring(0, tmp.Length - 1);
			byte pageidx = (byte)Int32.Parse(tmp);
			/* 计算页码顺序,从根页码开始算起  */
			tmp = treeView1.SelectedNode.Text;
			tmp = tmp.Substring(0, 1);
			// Only the first character of the side node's text is used; 0x41 is 'A', and any other
			// character is treated as side B.
			byte side = (byte)(tmp[0]);
			byte pageodr;
			if (side == 0x41)   /* A面的数据  计算出odr*/
			{
				// The order runs through both sides of each page: page 2 gives 3 for side A and 4
				// for side B.
				pageodr = (byte)(((pageidx - 1) * 2) + 1);
			}
			else
			{
				pageodr = (byte)(((pageidx - 1) * 2) + 2);
			}
			/* 调用dll增加一个页面 */
			Pageid = (byte)(LoadDll.AddPage(Subid, pageidx, (byte)side, pageodr));
			treeView1.ExpandAll();
			/* 增加到窗口管理指针里面  */
			GlobalX.AddNodeInfo(frm, treeView1.SelectedNode.Parent.Text + treeView1.SelectedNode.Text,
				Pageid, treeView1.SelectedNode, NODE_STYLE.STYLE_BLOCK, null);
			/* 调用核心算法的页用于获取图像存储ImgBuf中 ,用二进制打开方式 */
			LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);
			// Same buffer sequence as in the replacement path, but keyed by the newly created
			// Pageid.
			imglen = LoadDll.Read_File(filename[0], LoadDll.ImgBuf);
			/* 将图像放入核心算法管理的内存中 */
			LoadDll.AddImg(Pageid, newFormat.dpi, LoadDll.ImgBuf, imglen, 0, img.Height, img.Width);

			/* 处理bmpbuf管理   */
			GlobalX.AddBmpBuff(Pageid, filename[0]);
			/* 绘制标记区域  */
			frm.BasePicFrm_Activated(sender, e);
		}
        /* 
         * 功能:test点击菜单,.
         * 参数:  sender对象， e事件
         * 返回值: void         
         */
        private void tESTToolStripMenuItem_Click(object sender, EventArgs e)
        {
		}
        /* 旋转窗体 */
		private void toolStripButton3_Click(object sender, EventArgs e)
        {
			// Rotation is not performed; the button only shows a notice.
			MessageBox.Show("暂不支持旋转,请直接加载旋转后图像!", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}

		/* 
         * 功能:  关于菜单项,显示关于窗口.
         * 参数:  sender对象， e事件
         * 返回值: void         
         */
        private void 关于AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutFrm f = new AboutFrm();
            f.ShowDialog();

        }

		/* 关闭窗体 */
		private void mainFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The save runs only when the format is unsaved and the user answers Yes; answering No
			// closes without saving, and closing is never cancelled here.
			if ((bsave == false) && (MessageBox.Show("未保存格式，是否保存？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes))
			{

				保存格式文件SToolStripMenuItem_Click(sender, e);
			}
		}
	
		/// <summary>
		/// The toolbar buttons below forward to the matching menu handlers, so both entry points
		/// share one behavior.
		/// </summary>
		private void toolStripButton2_Click_1(object sender, EventArgs e)
		{
			新建格式文件NToolStripMenuItem_Click(sender, e);
		}

		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			// PreDefineFrm is a reused instance shown modally.
			PreDefineFrm.ShowDialog();
		}

		
		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			保存格式文件SToolStripMenuItem_Click(sender, e);
		}


		private void toolStripButton1_Click_1(object sender, EventArgs e)
		{
			打开格式文件FToolStripMenuItem_Click(sender, e);

		}
		
		/// <summary>
		/// Resets the whole editor. The core is initialised at the start and again at the end,
		/// around the teardown of windows, labels, temp files and the managers.
		/// </summary>
		private void toolStripMenuItem1_Click_1(object sender, EventArgs e)
		{
			int i, j;
			string filepath;
			LoadDll.InitDll();
			treeView1.Nodes.Clear();
			/* 销毁原来所有的窗体 */
			for (i = 0; i < NTF.Length; i++)
			{
				if (NTF[i].frm != null)
				{
					// Each window's labels are disposed first, and the window is disposed only
					// after its labels, as btnmanage entries still reference it by Frm.
					BasePicFrm frm = (BasePicFrm)NTF[i].frm;
					/* 销毁原来按钮  */
					for (j = 0; j < BasePicFrm.btnmanage.Length; j++)
					{
						if (BasePicFrm.btnmanage[j].Frm == frm)
						{
                                BasePicFrm.btnmanage[j].btn.Dispose();
						}
					}
			
					//关闭窗体后释放大图占用的内存
					frm.Close();
					// The image is disposed after Close to free the large bitmap; the
					// null-conditional covers windows that never received an image.
					frm.pictureBox1.Image?.Dispose();
					frm.pictureBox1.Dispose();
					frm.Dispose();
				}
			}

			/* 删除位图文件 */
			for (i = 0; i < 20; i++)
			{
				// Temp files tmpjpg0 to tmpjpg19 in the startup folder are removed. File.Delete
				// ignores missing files, and any other error is swallowed so every index is still
				// tried.
				try
				{
					filepath = string.Format(@"{0}\tmpjpg{1}.jpg", Application.StartupPath, i);
					File.Exists(filepath);
					File.Delete(filepath);
				}
				catch (Exception)
				{
				}
			}

			/* 初始化大图缓冲区 */
			LoadDll.memset(LoadDll.ImgBuf, 0, LoadDll.ImgBuf.Length);

			/* 节点指针 */
			GlobalX.InitNTF();
			/* 识别用位图缓冲区管理初始化 */
			GlobalX.InitBmpBuffM();
			/* 销毁按钮信息管理  */
			GlobalX.InitManageBtn();
			/*自动选项信息管理  */
			GlobalX.InitSelManage();
			/* 初始化缓冲区 */
			LoadDll.InitDll();
		}

		/* 树结构区 */
		private void treeView1_Click(object sender, EventArgs e)
		{
			/* 蓝色标记小题,红色为当前选中的题 */
			if ((treeView1.SelectedNode != null) && (LastClickNode != null))
			{
				// Only level-2 nodes are recolored: the previously clicked one turns blue and the
				// new one red. When LastClickNode is null, nothing is recolored.
				if (treeView1.SelectedNode.Level == 2)   //基本就是小题级别
				{
					LastClickNode.ForeColor = Color.DodgerBlue;
					treeView1.SelectedNode.ForeColor = Color.Red;
					LastClickNode = treeView1.SelectedNode;
				}
			}
		}

		private void 查看修改ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			/* 获取树节点信息 */
			TreeNode node = treeView1.SelectedNode;     /* 获取node节点信息  */
			// The window is resolved from the node, and the command stops with a message if no
			// window is mapped to it.
			BasePicFrm frm = (BasePicFrm)GlobalX.GetFormByNode(node);    /* 通过树节点获取窗口信息  */
			if (frm == null)
			{
				MessageBox.Show("节点对应Form对象为Null！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			/* 客观,准考证号,OCR,条码,8字码准考证号的修改 */
			if (node.Text.IndexOf("主观题") >= 0)
			{
				ReviseTxt ReviseFrm = new ReviseTxt(node);
				ReviseFrm.ShowDialog();
			}
			else if (node.Text.IndexOf("条码") >= 0)
			{
				ReviseCode ReviseFrm = new ReviseCode(node);
				ReviseFrm.ShowDialog();
			}
			else if (node.Text.IndexOf("OCR") >= 0)
			{
				ReviseOcr ReviseFrm = new ReviseOcr(node);
				ReviseFrm.ShowDialog();
				// After the OCR dialog, the first child node shows the score only when
				// getpara.ocrused is 1.
				if (getpara.ocrused == 1)
				{
					node.Nodes[0].Text = getpara.ocrscore.ToString();
				}
			}
			else if (node.Text.IndexOf("8字码") >= 0)
			{
				ReviseCode8 ReviseFrm = new ReviseCode8(node);
				ReviseFrm.ShowDialog();
			}
			else if (node.Text.IndexOf("卷首区") >= 0)
			{
				ReviseTopArea ReviseFrm = new ReviseTopArea(node);
				ReviseFrm.ShowDialog();
			}
		}

		
		private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			/* 删除一个区域  */
			TreeNode node = treeView1.SelectedNode;
			// The label and its block id are read before the registry and NTF entries are removed,
			// because those lookups go through the same records.
			Label btn = GlobalX.GetBlockBtnByNode(node);
			ushort blockid = GlobalX.GetBlockidByBtn(btn);
			GlobalX.DeleteBtnMByBtn(btn);
			GlobalX.DeleteNtfByNode(node);
			/* core */
			LoadDll.DeletBlock(blockid);
			btn.Dispose();
			/* 将指定节点删除  */
			node.Remove();
		}

		private void 删除小题ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			/* 删除一个小题  */
			TreeNode node = treeView1.SelectedNode;
			TreeNode p_node = node.Parent;
			BasePicFrm frm = (BasePicFrm)GlobalX.GetFormByNode(node);
			Label fatherbtn = GlobalX.GetBlockBtnByNode(node);
			ushort fatherid = GlobalX.GetBlockidByBtn(fatherbtn);
			// The selected node's block is a point of an OMR info block; the info block's id
			// drives the point loop and is deleted last.
			ushort omrinfoid = (ushort)LoadDll.GetOmrinfoByOmrPoint(fatherid);
			int lastid = 0;
			int nextid;
			// lastid stays 0, so each pass asks for the first remaining point and deletes its
			// label, core block and registry entry. The loop runs until the core returns 0 or
			// less.
			while ((nextid = LoadDll.GetNextOmrPointId(omrinfoid, lastid)) > 0)
			{
				Label btn = GlobalX.GetBtnByBlockid((ushort)nextid);
				btn.Dispose();
				LoadDll.DeletBlock((ushort)nextid);
				GlobalX.DelBtnByBlockid((ushort)nextid);
			}
			LoadDll.DeletBlock(omrinfoid);
			/* 将指定节点删除  */
			node.Remove();
			// The owning window's question count drops by one to match the removed node.
			frm.OmrCnt--;
			/* 重新规划odr,刷新小题 */
			for (int i = 0; i < p_node.Nodes.Count; i++)
			{
				string other;
				string txt;

				if (p_node.Nodes[i].Text.IndexOf("关键字") >= 0)
				{
					p_node.Nodes[i].Text = "关键字第" + (i + 1).ToString() + "位";
				}
				else if (p_node.Nodes[i].Text.IndexOf("客观题") >= 0)
				{
					other = (p_node.Nodes[i].Text).Split(new char[] { ']' })[0] + "]";
					txt = string.Format("{1}{0:D2}", i + 1, other);
					p_node.Nodes[i].Text = txt;
				}
			}
		}

		private void 修改OMRToolStripMenuItem_Click(object sender, EventArgs e)
		{
			/* 修改omr的参数,修改类型涉及到单选,多选,关键字,还涉及到修改定位坐标   */
			/* 获取树节点信息 */
			TreeNode node = treeView1.SelectedNode;     /* 获取node节点信息  */
			BasePicFrm frm = (BasePicFrm)GlobalX.GetFormByNode(node);    /* 通过树节点获取窗口信息  */
			Label btn = GlobalX.GetBlockBtnByNode(node);
			ushort blockid = GlobalX.GetBlockidByBtn(btn);
			ushort omrinfoid = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockid);
			// The selection type is read before the dialog so it can be compared with the value
			// afterwards.
			int iseltype = LoadDll.GetOmrSelType(omrinfoid);
			int otype=0;
			// otype stays 0 when the node text contains neither keyword.
			if (node.Text.Contains("关键字") == true)   {otype = DefOmrType.TYPE_SND;}
			else if (node.Text.Contains("客观题") == true) { otype = DefOmrType.TYPE_OBJ; }
			/* 发信号告诉小题信息修改，前面的坐标位置  x, y */
			int x, y;
			System.Drawing.Point postion = btn.Location;
			x = postion.X;
			y = btn.Location.Y;
			OmrModify OmrModifyFrm = new OmrModify(frm, x, y, otype, iseltype, omrinfoid);
			OmrModifyFrm.ShowDialog();
			/* 删除相关的图标信息, 修改ows中的图标信息  */
			int newseltype = LoadDll.GetOmrSelType(omrinfoid);
			// Only a change of type renames the node: a new value of 1 turns "单选" into "多选", and
			// any other new value turns "多选" back into "单选".
			if (newseltype != iseltype)   /* 修改节点名称 */
			{
				if (newseltype == 1)	/* 单选改多选  */
				{
					node.Text = node.Text.Replace("单选", "多选");
				}
				else
				{					/* 多选改单选   */
					node.Text = node.Text.Replace("多选", "单选");
				}
			}
			// When the dialog reports that it replaced the label, every NTF entry for this node is
			// pointed at the new label.
			if (OmrModifyFrm.rtnflg == true)
			{
				for (int i = 0; i < NTF.Length; i++)
					if (NTF[i].node == node) { NTF[i].BlockBtn = OmrModifyFrm.OmrBtn ;}
			}
		}

		private void 退出程序ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Close();

		}

		private void 删除信息ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			/* 清空数据 */
			TreeNode node = treeView1.SelectedNode;     /* 获取node节点信息  */
			// The branches are tested in order: marker points, then single regions (text without
			// the four group keywords), then the score, key and objective groups.
			BasePicFrm frm = (BasePicFrm)GlobalX.GetFormByNode(node);    /* 通过树节点获取窗口信息  */
			Label btn;
			ushort blockid;

			/* 删除标记点,其他不需要特殊处理 */
			if (treeView1.SelectedNode.Text.IndexOf("标记点") >= 0)
			{
				btn = GlobalX.GetBlockBtnByNode(node);
				blockid = GlobalX.GetBlockidByBtn(btn);
				LoadDll.DeletBlock(blockid);
				GlobalX.DeleteBtnMByBtn(btn);
				GlobalX.DeleteNtfByNode(node);
				btn.Dispose();
				node.Remove();
			}
			/* 删除条码区,主观题区 ,OCR区 ,准考证涂抹区(8)准考证输入区,8条码+checkbox */
			else if ((treeView1.SelectedNode.Text.IndexOf("关键字") < 0) && (treeView1.SelectedNode.Text.IndexOf("客观题") < 0)
				&& (treeView1.SelectedNode.Text.IndexOf("标记点") < 0) && (treeView1.SelectedNode.Text.IndexOf("分数") < 0))
			{
				btn = GlobalX.GetBlockBtnByNode(node);
				blockid = GlobalX.GetBlockidByBtn(btn);
				ushort omrinfoid = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockid);
				int lastid = 0;
				int nextid;
				// The region's points are deleted one by one through the same
				// first-remaining-point loop used for questions.
				while ((nextid = LoadDll.GetNextOmrPointId(omrinfoid, lastid)) > 0)
				{
					/* 获取btn信息 */
					Label temp = GlobalX.GetBtnByBlockid((ushort)nextid);
					LoadDll.DeletBlock((ushort)nextid);
					GlobalX.DeleteBtnMByBtn(temp);
					GlobalX.DeleteNtfByNode(node);
					temp.Dispose();
				}
				/* 假如有选做标记也需要一块删掉 */
				if (treeView1.SelectedNode.Text.IndexOf("选做题") >= 0)
				{GlobalX.DeleteSel(omrinfoid);}
				/* 假如有打分标记也需要一块删掉 */
				if (treeView1.SelectedNode.Text.IndexOf("打分") >= 0)
				{ GlobalX.DeleteSel(omrinfoid); }
				/* 假如同步头标记也需要一块删掉 */
				if (treeView1.SelectedNode.Text.IndexOf("同步头") >= 0)
				{ GlobalX.DeleteSel(omrinfoid); }
				if (treeView1.SelectedNode.Text.IndexOf("检测点") >= 0)
				{ GlobalX.DeleteSel(omrinfoid); }
				LoadDll.DeletBlock(omrinfoid);
				node.Remove();
			}
			/* 删除全部分数区 */
			else if (treeView1.SelectedNode.Text.IndexOf("分数") >= 0)
			{
				// Every registered label whose name contains "分数" is treated as a score point,
				// across all windows, and its info block's points and the info block itself are
				// removed.
				for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
				{
					if (BasePicFrm.btnmanage[i].BtnName.IndexOf("分数") >= 0)
					{
						int lastid = 0;
						int nextid;
						ushort blockid1 = BasePicFrm.btnmanage[i].blockid;
						ushort omrinfoid1 = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockid1);
						while ((nextid = LoadDll.GetNextOmrPointId(omrinfoid1, lastid)) > 0)
						{
							Label temp = GlobalX.GetBtnByBlockid((ushort)nextid);
							LoadDll.DeletBlock((ushort)nextid);
							GlobalX.DeleteBtnMByBtn(temp);
							temp.Dispose();
						}
						LoadDll.DeletBlock(omrinfoid1);
					}
				}
				// NTF entries are cleared by node text, so every node whose text contains the
				// keyword loses its mapping.
				for (int i = 0; i < NTF.Length; i++)
				{
					if ((NTF[i].node != null) && (NTF[i].node.Text.IndexOf("分数") >= 0))
					{
						GlobalX.DeleteNtfByNode(NTF[i].node);
					}
				}

				// Only the window of the selected node has its key node and counter reset.
				frm.KeyNode = null;
				frm.OlrCnt = 0;
				// The tree below the first root is root, page, side, region. Matching regions are
				// removed in place, and i-- with cnt-- keeps the index on the item that slid into
				// the removed slot: removing index 1 of 4 leaves i at 1 for the next check, with
				// cnt 3.
				foreach (TreeNode page_node in treeView1.Nodes[0].Nodes)
				{
					foreach (TreeNode last_node in page_node.Nodes)
					{
						int cnt = last_node.Nodes.Count;
						for (int i = 0; i < cnt; i++)
						{
							if (last_node.Nodes[i].Text.IndexOf("分数") >= 0)
							{
								last_node.Nodes[i].Remove();
								i--;
								cnt--;
							}
						}
					}
				}
			}

			/* 删除全部关键字区 */
			else if (treeView1.SelectedNode.Text.IndexOf("关键字") >= 0)
			{
				// Same group deletion as for scores, keyed on "关键字", with the key position reset
				// afterwards.
				for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
				{
					if (BasePicFrm.btnmanage[i].BtnName.IndexOf("关键字") >= 0)
					{
						int lastid = 0;
						int nextid;
						ushort blockid1 = BasePicFrm.btnmanage[i].blockid;
						ushort omrinfoid1 = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockid1);
						while ((nextid = LoadDll.GetNextOmrPointId(omrinfoid1, lastid)) > 0)
						{
							Label temp = GlobalX.GetBtnByBlockid((ushort)nextid);
							LoadDll.DeletBlock((ushort)nextid);
							GlobalX.DeleteBtnMByBtn(temp);
							temp.Dispose();
						}
						LoadDll.DeletBlock(omrinfoid1);
					}
				}
				for (int i = 0; i < NTF.Length; i++)
				{
					if ((NTF[i].node != null) && (NTF[i].node.Text.IndexOf("关键字") >= 0))
					{
						GlobalX.DeleteNtfByNode(NTF[i].node);
					}
				}

				frm.KeyNode = null;
				frm.KeyPos = 0;
				foreach (TreeNode page_node in treeView1.Nodes[0].Nodes)
				{
					foreach (TreeNode last_node in page_node.Nodes)
					{
						int cnt = last_node.Nodes.Count;
						for (int i = 0; i < cnt; i++)
						{
							if (last_node.Nodes[i].Text.IndexOf("关键字") >= 0)
							{
								last_node.Nodes[i].Remove();
								i--;
								cnt--;
							}
						}
					}
				}
			}
			/* 删除全部客观题区 */
			else if (treeView1.SelectedNode.Text.IndexOf("客观题") >= 0)
			{
				for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
				{
					// Objective labels are those whose name contains "OMR" but neither "关键字" nor
					// "其他".
					if (BasePicFrm.btnmanage[i].BtnName.IndexOf("OMR") >= 0 && BasePicFrm.btnmanage[i].BtnName.IndexOf("关键字") < 0 && BasePicFrm.btnmanage[i].BtnName.IndexOf("其他") < 0)
					{
						int lastid = 0;
						int nextid;
						ushort blockid1 = BasePicFrm.btnmanage[i].blockid;
						ushort omrinfoid1 = (ushort)LoadDll.GetOmrinfoByOmrPoint(blockid1);
						while ((nextid = LoadDll.GetNextOmrPointId(omrinfoid1, lastid)) > 0)
						{
							Label temp = GlobalX.GetBtnByBlockid((ushort)nextid);
							LoadDll.DeletBlock((ushort)nextid);
							GlobalX.DeleteBtnMByBtn(temp);
							temp.Dispose();
						}
						LoadDll.DeletBlock(omrinfoid1);
					}
				}
				for (int i = 0; i < NTF.Length; i++)
				{
					if ((NTF[i].node != null) && (NTF[i].node.Text.IndexOf("客观题") >= 0))
					{
						GlobalX.DeleteNtfByNode(NTF[i].node);
					}
				}

				// The objective node and question count are reset on the selected node's window.
				frm.OmrNode = null;
				frm.OmrCnt = 0;
				foreach (TreeNode page_node in treeView1.Nodes[0].Nodes)
				{
					foreach (TreeNode last_node in page_node.Nodes)
					{
						int cnt = last_node.Nodes.Count;
						for (int i = 0; i < cnt; i++)
						{
							if (last_node.Nodes[i].Text.IndexOf("客观题") >= 0)
							{
								last_node.Nodes[i].Remove();
								i--;
								cnt--;
							}
						}
					}
				}
			}
		}

		/*
		 * 功能:   在图像窗口上创建一个OMR按钮,并加入按钮管理
		 * 参数:   blockid:块的id, x,y,width,height:位置和尺寸, text:显示文字, name:按钮名称, basefrm:图像窗口, iseltype:选择类型
		 * 返回值: 创建的按钮
		 */
		public Label CreateOmrBtnM(ushort blockid, int x, int y, int width, int height, string text, string name, BasePicFrm basefrm, int iseltype)
		{
			// Builds a bordered, centered Label as an OMR marker on the window's picture box,
			// wired to the window's click and key handlers.
			Label btn = new Label();
			btn.Location = new Point(x, y);
			btn.Width = width;
			btn.Height = height;
			btn.Text = text;
			btn.Name = name;
			/* 单选和多选用不同的颜色区分 */
			if (iseltype == 0)
			{
				// iseltype 0 is shown in yellow-green and every other value in teal.
				btn.BackColor = Color.YellowGreen;
			}
			else
			{
				btn.BackColor = Color.Teal;
			}
			btn.TextAlign = ContentAlignment.MiddleCenter;
			btn.BorderStyle = BorderStyle.FixedSingle;
			Font font = new Font("宋体", 6);
			btn.Font = font;
			basefrm.pictureBox1.Controls.Add(btn);
			btn.Click += new EventHandler(basefrm.btn_click);
			btn.PreviewKeyDown += new PreviewKeyDownEventHandler(basefrm.btn_PreviewKeyDown);
			/* 按原始图像尺寸记录按钮位置 */
			basefrm.addbtn(blockid, btn, btn.Name, (int)(btn.Location.X / basefrm.rate), (int)(btn.Location.Y / basefrm.rate),
				(int)(btn.Height / basefrm.rate), (int)(btn.Width / basefrm.rate), basefrm.g_srcH, basefrm, iseltype);
			// addbtn stores the position and size divided by the zoom rate, so they are in source
			// pixels; at rate 0.5, x 150 is recorded as 300. The window's omrcnt is then
			// incremented for each created label.
			basefrm.omrcnt++;
			return btn;
		}
	}
}
