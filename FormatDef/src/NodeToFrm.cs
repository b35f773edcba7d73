/*
 * A plain record linking a tree node to its page form, page id, node kind and region label.
 */
using System.Windows.Forms;

namespace FormatDef
{
    //树节点与页面窗体、区域按钮的对应关系
    public class NodeToFrm
    {
        public BasePicFrm frm;
        public string nodename;
        public byte pageid;
        public TreeNode node;
        public byte NodeType;
        public Label BlockBtn;
    }
}
