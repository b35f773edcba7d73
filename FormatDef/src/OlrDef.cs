/*
 * OLR score dialog that locates a 10-row grid of boxes, one column per score digit, in the
 * selected rectangle, then adds one score-type OMR group per column whose box values are the digit
 * times the column's place value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FormatDef
{
    //定义OLR分数: 每一位分数一列, 每列0-9十个框, 框的分值为数字乘位权
    public partial class OlrDef : Form
    {
        private BasePicFrm frm;
        private float x1, y1, x2, y2;
        private NumericUpDown numDigits, numFull;
        private Button btnOK, btnCancel;

        public OlrDef(BasePicFrm frm, float x1, float y1, float x2, float y2, float srcH, float srcW)
        {
            this.frm = frm;
            this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2;
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int cols = (int)numDigits.Value;
            // The result is read row-major below, so box r of column c sits at r*cols+c.
            Rectangle[] boxes = OmrDef.FindBoxes(frm, x1, y1, x2, y2, 10, cols);
            for (int c = 0; c < cols; c++)
            {
                // Place value: with 2 digits, column 0 weighs 10 and column 1 weighs 1, giving
                // texts 0,10,…,90 and 0,1,…,9.
                int w = (int)Math.Pow(10, cols - 1 - c);
                Rectangle[] rs = new Rectangle[10];
                string[] texts = new string[10];
                for (int r = 0; r < 10; r++)
                {
                    rs[r] = boxes[r * cols + c];
                    texts[r] = (r * w).ToString();
                }
                // Each column becomes its own group with the same full mark, and its scores are
                // the texts joined by '|'.
                OmrDef.AddGroup(frm, DefOmrType.TYPE_SCORE_ZGTDMZK, 0, rs, "0123456789", texts, string.Join("|", texts), (double)numFull.Value, 1);
                frm.OlrCnt++;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.numDigits = new NumericUpDown();
            this.numFull = new NumericUpDown();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            string[] caps = { "分数位数：", "满分：" };
            NumericUpDown[] edits = { numDigits, numFull };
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
            this.numDigits.Name = "numDigits";
            this.numDigits.Minimum = 1;
            this.numDigits.Maximum = 3;
            this.numDigits.Value = 2;
            this.numFull.Name = "numFull";
            this.numFull.Maximum = 255;
            this.numFull.Value = 20;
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
            this.Name = "OlrDef";
            this.Text = "定义OLR分数";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
