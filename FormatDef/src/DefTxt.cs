/*
 * Subjective region dialog that proposes an output id, rejects ids already present in the format,
 * and in extension mode (getpara.bdykzyq) lists existing main regions for the user to attach to.
 * On OK the statics Outid, and in extension mode selectid and kzqytxt, are set along with the
 * form's bDefine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //定义主观题: 输出区域号; 定义扩展区域时另选其主区域
    public partial class DefTxt : Form
    {
        public static byte Outid;
        public static ushort selectid = 0;
        public static string kzqytxt = "";

        private BasePicFrm frm;
        private List<int> mainIdx = new List<int>();
        private NumericUpDown numOutid;
        private ComboBox cmbMain;
        private Button btnOK, btnCancel;

        public DefTxt(BasePicFrm frm)
        {
            this.frm = frm;
            InitializeComponent();
            // Suggested id from the current maximum selection text, capped at 255 to stay within
            // the control's range; the text must parse as an integer.
            numOutid.Value = Math.Min(255, int.Parse(GlobalX.GetMaxSelText()));
            cmbMain.Enabled = getpara.bdykzyq;
            if (getpara.bdykzyq)
            {
                this.Text = "定义主观题扩展区域";
                //主区域: 选项表中的主观题主区域(类型0)
                for (int i = 0; i < mainFrm.SelManage.Length; i++)
                {
                    byte outid = 0, type = 0;
                    ushort sid = 0;
                    // A slot qualifies when it holds a block, is not itself an extension, and the
                    // format reports type 0 for it.
                    if (mainFrm.SelManage[i].SelBlockId != 0 && mainFrm.SelManage[i].kzqy == 0
                        && LoadDll.GetTxtInfoById(mainFrm.SelManage[i].SelBlockId, ref outid, ref type, ref sid) > 0 && type == 0)
                    {
                        // Combo index maps to SelManage index through this list, because
                        // non-qualifying slots are skipped.
                        mainIdx.Add(i);
                        cmbMain.Items.Add("输出区域号" + mainFrm.SelManage[i].SelText);
                    }
                }
                if (cmbMain.Items.Count > 0) cmbMain.SelectedIndex = 0;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte outid = (byte)numOutid.Value;
            // Returns before any statics change, so a duplicate leaves previous values intact.
            if (LoadDll.bTxtOutIdExist(outid) == 1)
            {
                MessageBox.Show("输出区域号已存在！", "提示");
                return;
            }
            // Extension mode with no main region in the list cannot continue.
            if (getpara.bdykzyq && cmbMain.SelectedIndex < 0)
            {
                MessageBox.Show("请先定义主观题主区域！", "提示");
                return;
            }
            Outid = outid;
            if (getpara.bdykzyq)
            {
                selectid = mainFrm.SelManage[mainIdx[cmbMain.SelectedIndex]].SelBlockId;
                kzqytxt = mainFrm.SelManage[mainIdx[cmbMain.SelectedIndex]].SelText;
            }
            frm.bDefine = true;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numOutid = new NumericUpDown();
            this.cmbMain = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "输出区域号：", "主区域：" };
            Control[] edits = { numOutid, cmbMain };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new Point(140, 24 + i * 36);
                edits[i].Size = new Size(200, 21);
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.numOutid.Name = "numOutid";
            this.numOutid.Minimum = 1;
            this.numOutid.Maximum = 255;
            this.cmbMain.Name = "cmbMain";
            this.cmbMain.DropDownStyle = ComboBoxStyle.DropDownList;
            this.btnOK.Location = new Point(90, 105);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 105);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 155);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "DefTxt";
            this.Text = "定义主观题";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
