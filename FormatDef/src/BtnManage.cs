/*
 * A plain record that ties an on-screen Label to a format block id, its owning page form and its
 * rectangle in source-image pixels.
 */
using System.Windows.Forms;

namespace FormatDef
{
    //区域按钮管理, 坐标为原图像素(左上角为原点)
    public class BtnManage
    {
        public int x1;
        public int y1;
        public int width;
        public int height;
        /// <summary>
        /// Source image height, used by DragComponent.saveBtnPos to flip y1 into the format's
        /// bottom-left origin.
        /// </summary>
        public int ImgH;
        public int seltype;
        public string BtnName;
        /// <summary>
        /// Set by DragComponent.initProperty once mouse handlers are attached, so they are never
        /// attached twice.
        /// </summary>
        public bool mark;
        public bool bInitDrag;
        public Label btn;
        public ushort blockid;
        public BasePicFrm Frm;
    }
}
