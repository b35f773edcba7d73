/*
 * Dialog that sets up a new answer-sheet format from an exam code, subject code, subject name,
 * sheet count and resolution. On OK it copies the inputs into the static fields and the getpara
 * classes, initializes LoadDll and registers the subject through AddSub, storing the returned id
 * in mainFrm.Subid. It then adds one tree node for the subject to the main form, with a child node
 * per sheet. The values are static, so other code can still read them after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace FormatDef
{
    //新建格式: 考试代码, 科目代码, 科目名称, 答题卡张数, 分辨率
    public partial class newFormat : Form
    {
        public static string ksdm = "";
        public static string kmdm = "";
        public static string kmmc = "";
        public static int PageNum;
        public static int dpi;

        private mainFrm mainform;
        private TextBox txtKsdm, txtKmdm, txtKmmc;
        private NumericUpDown numPage;
        private ComboBox cmbDpi;
        private Button btnOK, btnCancel;

        public newFormat(mainFrm mainform)
        {
            this.mainform = mainform;
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            ksdm = txtKsdm.Text.Trim();
            kmdm = txtKmdm.Text.Trim();
            kmmc = txtKmmc.Text.Trim();
            PageNum = (int)numPage.Value;
            // cmbDpi is a DropDownList that holds only numeric items, so its Text always parses;
            // the default selection is 150.
            dpi = int.Parse(cmbDpi.Text);
            // The chained assignment sets the current exam code in both getpara classes at once.
            getpara.scurksdm = HTTPScan.getpara.scurksdm = ksdm;
            getpara.scurkmdm = kmdm;
            getpara.scurkmmc = kmmc;

            // InitDll runs before AddSub, and numPage is limited to 1..9, so the page count always
            // fits the byte cast.
            LoadDll.InitDll();
            mainFrm.Subid = (byte)LoadDll.AddSub(kmdm, kmmc, (byte)PageNum, 0);
            TreeNode tn = mainform.treeView1.Nodes.Add(kmdm + "_" + kmmc);
            // With PageNum 2, the subject node gets the children "第1张" and "第2张", each tagged as
            // STYLE_KM.
            for (int i = 0; i < PageNum; i++)
            {
                string s = String.Format("第{0}张", i + 1);
                TreeNode nA = tn.Nodes.Add(s);
                GlobalX.AddNodeInfo(null, s, 0, nA, NODE_STYLE.STYLE_KM, null);
            }
            mainform.treeView1.ExpandAll();
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.txtKsdm = new TextBox();
            this.txtKmdm = new TextBox();
            this.txtKmmc = new TextBox();
            this.numPage = new NumericUpDown();
            this.cmbDpi = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.numPage)).BeginInit();
            this.SuspendLayout();
            string[] caps = { "考试代码：", "科目代码：", "科目名称：", "答题卡张数：", "分辨率(dpi)：" };
            Control[] edits = { txtKsdm, txtKmdm, txtKmmc, numPage, cmbDpi };
            for (int i = 0; i < caps.Length; i++)
            {
                Label lb = new Label();
                lb.AutoSize = true;
                lb.Location = new System.Drawing.Point(30, 28 + i * 36);
                lb.Text = caps[i];
                edits[i].Location = new System.Drawing.Point(140, 24 + i * 36);
                edits[i].Size = new System.Drawing.Size(200, 21);
                this.Controls.Add(lb);
                this.Controls.Add(edits[i]);
            }
            this.txtKsdm.Name = "txtKsdm";
            this.txtKmdm.Name = "txtKmdm";
            this.txtKmmc.Name = "txtKmmc";
            this.numPage.Name = "numPage";
            this.numPage.Minimum = 1;
            this.numPage.Maximum = 9;
            this.numPage.Value = 1;
            this.cmbDpi.Name = "cmbDpi";
            this.cmbDpi.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbDpi.Items.AddRange(new object[] { "100", "150", "200", "300" });
            this.cmbDpi.SelectedIndex = 1;
            this.btnOK.Location = new System.Drawing.Point(90, 215);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(90, 28);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(220, 215);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 28);
            this.btnCancel.Text = "取消";
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 265);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "newFormat";
            this.Text = "新建格式";
            ((System.ComponentModel.ISupportInitialize)(this.numPage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
