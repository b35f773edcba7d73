/*
 * Makes region labels movable and resizable with the mouse. Mouse down records the screen position
 * and bounds and chooses move or resize, mouse move applies the delta, and mouse up converts the
 * label's bounds back to source pixels and writes every region's position into the format. The
 * drag state is held per instance, so one drag runs at a time per DragComponent.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //区域按钮拖动与改变大小, 保存新位置到格式
    public class DragComponent
    {
        private const int HANDLE = 6;     //右下角拖动手柄大小
        /// <summary>
        /// Screen coordinates are used because the label moves under the cursor, which would shift
        /// e.X and e.Y during a drag.
        /// </summary>
        private Point downPos;
        private Rectangle downRect;
        private bool bDrag = false;
        private bool bSize = false;

        //为图片框上尚未挂接的区域按钮加上拖动
        public void initProperty(PictureBox pic)
        {
            for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
            {
                BtnManage bm = BasePicFrm.btnmanage[i];
                // Only labels on this picture box that are not yet wired get handlers, so repeated
                // calls add no duplicate events.
                if (bm.btn != null && !bm.bInitDrag && bm.btn.Parent == pic)
                {
                    bm.btn.MouseDown += new MouseEventHandler(btn_MouseDown);
                    bm.btn.MouseMove += new MouseEventHandler(btn_MouseMove);
                    bm.btn.MouseUp += new MouseEventHandler(btn_MouseUp);
                    bm.bInitDrag = true;
                }
            }
        }

        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            Label btn = (Label)sender;
            downPos = Control.MousePosition;
            downRect = btn.Bounds;
            // Pressing within the bottom-right 6×6 pixels resizes; anywhere else moves.
            bSize = e.X >= btn.Width - HANDLE && e.Y >= btn.Height - HANDLE;
            bDrag = !bSize;
        }

        private void btn_MouseMove(object sender, MouseEventArgs e)
        {
            Label btn = (Label)sender;
            if (!bDrag && !bSize)
            {
                // With no button held, only the cursor changes to hint which action a press would
                // start.
                btn.Cursor = (e.X >= btn.Width - HANDLE && e.Y >= btn.Height - HANDLE) ? Cursors.SizeNWSE : Cursors.SizeAll;
                return;
            }
            int dx = Control.MousePosition.X - downPos.X;
            int dy = Control.MousePosition.Y - downPos.Y;
            if (bDrag)
                btn.Location = new Point(downRect.X + dx, downRect.Y + dy);
            else
                btn.Size = new Size(Math.Max(HANDLE, downRect.Width + dx), Math.Max(HANDLE, downRect.Height + dy));
        }

        private void btn_MouseUp(object sender, MouseEventArgs e)
        {
            if (!bDrag && !bSize) return;
            bDrag = bSize = false;
            Label btn = (Label)sender;
            // Unchanged bounds mean a plain click, so nothing is saved.
            if (btn.Bounds == downRect) return;
            int i = GlobalX.GetBtnManageIndexByButton(btn);
            if (i < 0) return;
            BtnManage bm = BasePicFrm.btnmanage[i];
            // Display pixels are divided by the form's scale: rate 0.5 and Left 100 give x1 200.
            float rate = bm.Frm != null ? bm.Frm.rate : 1f;
            bm.x1 = (int)(btn.Left / rate);
            bm.y1 = (int)(btn.Top / rate);
            bm.width = (int)(btn.Width / rate);
            bm.height = (int)(btn.Height / rate);
            // Rewrites all regions, not just the moved one.
            saveBtnPos();
        }

        //把所有区域按钮的位置写回格式(左下角为原点)
        public static void saveBtnPos()
        {
            for (int i = 0; i < BasePicFrm.btnmanage.Length; i++)
            {
                BtnManage bm = BasePicFrm.btnmanage[i];
                if (bm.btn != null && bm.blockid != 0)
                {
                    // Top-left y is flipped to bottom-left: ImgH 3000, y1 100 and height 50 give
                    // bottom 2850 and top 2900.
                    LoadDll.SetBlockPos(bm.blockid, bm.x1, bm.ImgH - (bm.y1 + bm.height), bm.x1 + bm.width, bm.ImgH - bm.y1);
                }
            }
        }
    }
}
