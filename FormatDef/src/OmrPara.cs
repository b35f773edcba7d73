/*
 * Shows the eight OMR parameters read from LoadDll.GetOmrPara, one per spinner, and on OK writes
 * all eight back through SetOmrPara in the same order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //OMR识别参数(Ctrl+P): 格式中的八个参数
    public partial class OmrPara : Form
    {
        private NumericUpDown[] nums = new NumericUpDown[8];
        private Button btnOK, btnCancel;

        public OmrPara()
        {
            InitializeComponent();
            int[] v = new int[8];
            LoadDll.GetOmrPara(ref v[0], ref v[1], ref v[2], ref v[3], ref v[4], ref v[5], ref v[6], ref v[7]);
            // Each value must lie within the spinner range of −10000 to 10000, or assigning it
            // throws.
            for (int i = 0; i < 8; i++) nums[i].Value = v[i];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int[] v = new int[8];
            for (int i = 0; i < 8; i++) v[i] = (int)nums[i].Value;
            LoadDll.SetOmrPara(v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7]);
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "涂写面积(txmj)：", "识别条件(sxtj)：", "模糊条件(mxtj)：", "偏移X(tdx)：", "偏移Y(tdy)：", "底色灰度(dshd)：", "黑度灰度(hdhd)：", "识别灰度(sbhd)：" };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new Point(30, 24 + i * 32);
                lb.Text = caps[i];
                nums[i] = new NumericUpDown();
                nums[i].Name = "num" + i;
                nums[i].Location = new Point(170, 20 + i * 32);
                nums[i].Size = new Size(170, 21);
                nums[i].Minimum = -10000;
                nums[i].Maximum = 10000;
                this.Controls.Add(lb);
                this.Controls.Add(nums[i]);
            }
            this.btnOK.Location = new Point(90, 290);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(220, 290);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 340);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "OmrPara";
            this.Text = "OMR参数";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
