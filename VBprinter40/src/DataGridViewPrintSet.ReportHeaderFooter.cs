/*
 * Handles saving to the current scheme file and the report header and footer settings. Each
 * alignment, font or colour choice is stored in a field, such as myreportheaderalignment, and also
 * applied to the matching preview text box. savefangan_Click writes to s_schemefilename, which
 * DataGridViewPrintSet_Load copies from schemefilename. It runs GetAlign before SaveFa, as the
 * save-as handler does.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VBprinter40
{
    public partial class DataGridViewPrintSet : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// The button is enabled only when a scheme file name is set, so s_schemefilename is not
        /// empty here in normal use.
        /// </summary>
        private void savefangan_Click(object sender, global::System.EventArgs e)
        {
            // if file already exists, delete it first
            if (global::VBprinter40.My.MyProject.Computer.FileSystem.FileExists(s_schemefilename))
            {
                // The question box has Yes, No and Cancel. Only Yes deletes the file and
                // continues; No and Cancel both return without saving.
                if (global::Microsoft.VisualBasic.Interaction.MsgBox("您确定要将当前打印设置保存到当前使用的打印方案文件【" + s_schemefilename + "】中？" + global::System.Environment.NewLine + global::System.Environment.NewLine + "注意，这会将当前打印设置覆盖打印方案文件中原来的打印设置", global::Microsoft.VisualBasic.MsgBoxStyle.Question | global::Microsoft.VisualBasic.MsgBoxStyle.YesNoCancel, "提示信息") == global::Microsoft.VisualBasic.MsgBoxResult.Yes)
                {
                    global::VBprinter40.My.MyProject.Computer.FileSystem.DeleteFile(s_schemefilename);
                }
                else
                    return;
            }
            GetAlign();
            // Unlike the save-as handler, this always passes true as SaveFa's second argument
            // instead of CheckBox1's state.
            SaveFa(s_schemefilename, true);
            // this perform the actual saving of the scheme file
            global::Microsoft.VisualBasic.Interaction.MsgBox("打印方案保存成功", global::Microsoft.VisualBasic.MsgBoxStyle.OkOnly, "提示信息");
        }

        private void reportheaderalignment_SelectedIndexChanged(object sender, global::System.EventArgs e)
        {
            // update alignment of display textbox when requested
            global::System.Windows.Forms.HorizontalAlignment alignment = HorizontalAlignment.Left;
            // Each caption sets two things: the text box alignment for the on-screen preview, and
            // the StringAlignment field that Load converts back with AlignText. A caption matching
            // none of the three cases leaves the field unchanged and the text box left-aligned.
            switch (reportheaderalignment.Text)
            {
                case "居中对齐":
                    {
                        alignment = HorizontalAlignment.Center;
                        myreportheaderalignment = StringAlignment.Center;
                        break;
                    }

                case "左对齐":
                    {
                        alignment = HorizontalAlignment.Left;
                        myreportheaderalignment = StringAlignment.Near;
                        break;
                    }

                case "右对齐":
                    {
                        alignment = HorizontalAlignment.Right;
                        myreportheaderalignment = StringAlignment.Far;
                        break;
                    }
            }

            reportheadertext.TextAlign = alignment;
        }

        private void reportfooteralignment_SelectedIndexChanged(object sender, global::System.EventArgs e)
        {
            // update alignment of display textbox when requested
            global::System.Windows.Forms.HorizontalAlignment alignment = HorizontalAlignment.Left;
            // Same mapping as the report header, applied to the footer field and text box.
            switch (reportfooteralignment.Text)
            {
                case "居中对齐":
                    {
                        alignment = HorizontalAlignment.Center;
                        myreportfooteralignment = StringAlignment.Center;
                        break;
                    }

                case "左对齐":
                    {
                        alignment = HorizontalAlignment.Left;
                        myreportfooteralignment = StringAlignment.Near;
                        break;
                    }

                case "右对齐":
                    {
                        alignment = HorizontalAlignment.Right;
                        myreportfooteralignment = StringAlignment.Far;
                        break;
                    }
            }

            reportfootertext.TextAlign = alignment;
        }

        private void reportheaderfont_Click(object sender, global::System.EventArgs e)
        {
            // show font dialog
            FontDialog1.Font = reportheadertext.Font;
            if (FontDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                reportheadertext.Font = FontDialog1.Font;
                myreportheaderfont = FontDialog1.Font;
            }
        }

        private void reportfooterfont_Click(object sender, global::System.EventArgs e)
        {
            // show font dialog
            FontDialog1.Font = reportfootertext.Font;
            if (FontDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                reportfootertext.Font = FontDialog1.Font;
                myreportfooterfont = FontDialog1.Font;
            }
        }

        private void reportheadercolor_Click(object sender, global::System.EventArgs e)
        {
            // show color dialog
            ColorDialog1.Color = myreportheadercolor;
            if (ColorDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                myreportheadercolor = ColorDialog1.Color;
                reportheadertext.ForeColor = myreportheadercolor;
            }
        }

        private void reportfootercolor_Click(object sender, global::System.EventArgs e)
        {
            // show color dialog
            ColorDialog1.Color = myreportfootercolor;
            if (ColorDialog1.ShowDialog() == global::System.Windows.Forms.DialogResult.OK)
            {
                myreportfootercolor = ColorDialog1.Color;
                reportfootertext.ForeColor = myreportfootercolor;
            }
        }

        /// <summary>
        /// Values for myZDXtype. SetZDXRadios maps each value to one of four radio buttons, and
        /// GetZDXTypeAndLineType maps the radios back, falling back to LEFT when none is checked.
        /// </summary>
        public enum TheZDXTYPE
        {
            LEFT,
            TOP,
            RIGHT,
            BOTTOM
        }
    }

}
