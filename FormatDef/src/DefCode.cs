/*
 * Barcode definition dialog whose OK handler copies the combo and spinner values into static
 * fields and sets the page form's bDefine flag. The caller reads those statics after ShowDialog
 * returns OK; Cancel leaves them unchanged from the previous run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //定义条码: 类型, 用途(1关键字 2关键字+页码 3关键字+科目+页码), 取值起止位
    public partial class DefCode : Form
    {
        public static byte CodeType;
        public static byte CodeUse;
        public static byte BeginPos;
        public static byte EndPos;
        public static string strCodeUse = "";

        private BasePicFrm frm;
        private ComboBox cmbType, cmbUse;
        private NumericUpDown numBegin, numEnd;
        private Button btnOK, btnCancel;

        public DefCode(BasePicFrm frm)
        {
            this.frm = frm;
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Raw combo index, so 0 or 1; the dialog preselects 1.
            CodeType = (byte)cmbType.SelectedIndex;
            // Shifted by one so the first entry stores 1, matching the 1–3 usage codes.
            CodeUse = (byte)(cmbUse.SelectedIndex + 1);
            BeginPos = (byte)numBegin.Value;
            EndPos = (byte)numEnd.Value;
            strCodeUse = cmbUse.Text;
            frm.bDefine = true;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.cmbType = new ComboBox();
            this.cmbUse = new ComboBox();
            this.numBegin = new NumericUpDown();
            this.numEnd = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "条码类型：", "条码用途：", "起始位：", "结束位：" };
            Control[] edits = { cmbType, cmbUse, numBegin, numEnd };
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
            this.cmbType.Name = "cmbType";
            this.cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbType.Items.AddRange(new object[] { "标准型", "扩展型" });
            this.cmbType.SelectedIndex = 1;
            this.cmbUse.Name = "cmbUse";
            this.cmbUse.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbUse.Items.AddRange(new object[] { "关键字", "关键字+页码", "关键字+科目+页码" });
            this.cmbUse.SelectedIndex = 0;
            this.numBegin.Name = "numBegin";
            this.numBegin.Maximum = 255;
            this.numEnd.Name = "numEnd";
            this.numEnd.Maximum = 255;
            this.btnOK.Location = new Point(90, 175);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 175);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 225);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "DefCode";
            this.Text = "定义条码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
