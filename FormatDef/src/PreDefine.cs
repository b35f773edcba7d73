/*
 * Edits the static BasePicFrm defaults that the OmrDef dialog starts from. The constructor loads
 * them into the controls and OK stores them back; Cancel leaves them unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //预定义: 定义客观题时的缺省用途、选择类型、方向、选项数和选项格式
    public partial class PreDefine : Form
    {
        private ComboBox cmbUsed, cmbSel, cmbDirect, cmbThDirect, cmbFormat;
        private NumericUpDown numXt;
        private Button btnOK, btnCancel;

        public PreDefine()
        {
            InitializeComponent();
            cmbUsed.SelectedIndex = BasePicFrm.UsedType;
            cmbSel.SelectedIndex = BasePicFrm.OptionType;
            cmbDirect.SelectedIndex = BasePicFrm.SelDirectIndex;
            cmbThDirect.SelectedIndex = BasePicFrm.ThDeirctinIndex;
            cmbFormat.SelectedIndex = BasePicFrm.SelFormatIndex;
            // An XtCnt of 0 or less shows 4.
            numXt.Value = BasePicFrm.XtCnt > 0 ? BasePicFrm.XtCnt : 4;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // cmbUsed lists OmrDef.usedText, so the stored index lines up with the list and codes
            // OmrDef uses outside scoring mode.
            BasePicFrm.UsedType = cmbUsed.SelectedIndex;
            BasePicFrm.OptionType = cmbSel.SelectedIndex;
            BasePicFrm.SelDirectIndex = cmbDirect.SelectedIndex;
            BasePicFrm.ThDeirctinIndex = cmbThDirect.SelectedIndex;
            BasePicFrm.SelFormatIndex = cmbFormat.SelectedIndex;
            BasePicFrm.XtCnt = (int)numXt.Value;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.cmbUsed = new ComboBox();
            this.cmbSel = new ComboBox();
            this.cmbDirect = new ComboBox();
            this.cmbThDirect = new ComboBox();
            this.cmbFormat = new ComboBox();
            this.numXt = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "用途：", "选择类型：", "选项方向：", "题号方向：", "选项格式：", "每题选项数：" };
            Control[] edits = { cmbUsed, cmbSel, cmbDirect, cmbThDirect, cmbFormat, numXt };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new Point(140, 24 + i * 36);
                edits[i].Size = new Size(200, 21);
                if (edits[i] is ComboBox) ((ComboBox)edits[i]).DropDownStyle = ComboBoxStyle.DropDownList;
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.cmbUsed.Name = "cmbUsed";
            this.cmbUsed.Items.AddRange(OmrDef.usedText);
            this.cmbSel.Name = "cmbSel";
            this.cmbSel.Items.AddRange(new object[] { "单选", "多选" });
            this.cmbDirect.Name = "cmbDirect";
            this.cmbDirect.Items.AddRange(new object[] { "横向", "纵向" });
            this.cmbThDirect.Name = "cmbThDirect";
            this.cmbThDirect.Items.AddRange(new object[] { "横向", "纵向" });
            this.cmbFormat.Name = "cmbFormat";
            this.cmbFormat.Items.AddRange(new object[] { "A B C D ...", "0 1 2 3 ...", "T F", "自定义" });
            this.numXt.Name = "numXt";
            this.numXt.Minimum = 1;
            this.numXt.Maximum = 26;
            this.btnOK.Location = new Point(90, 250);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 250);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 300);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "PreDefine";
            this.Text = "预定义";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
